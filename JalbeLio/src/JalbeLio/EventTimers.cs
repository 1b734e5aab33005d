using System;
using System.Windows.Forms;

namespace JalbeLio
{
    /// <summary>
    /// Each Pause call replaces timer and suppressedControl, so one instance tracks only its latest
    /// pause; a pause that has not ticked yet is ended first, so its handlers come back.
    /// </summary>
    public class EventTimers
    {
        private System.Windows.Forms.Timer timer;

        private cEventSuppressor suppressedControl { get; set; }

        /// <summary>
        /// A tick restores the name passed to this instance's latest PauseEvent.
        /// </summary>
        private string eventName { get; set; }

        public void PauseEvent(Control control, string eventName, int forTime)
        {
            this.EndPendingPause();
            this.eventName = eventName;
            this.suppressedControl = new cEventSuppressor(control);
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Enabled = false;
            this.timer.Interval = forTime;
            this.timer.Tick += this.OnPauseEventTick;
            this.suppressedControl.SuppressEvent(eventName);
            this.timer.Enabled = true;
        }

        private void OnPauseEventTick(object sender, EventArgs e)
        {
            this.suppressedControl.RestoreEvents(this.eventName);
            // Stopping here keeps the restore from repeating on later ticks.
            this.timer.Enabled = false;
        }

        public void PauseAll(Control control, int forTime)
        {
            this.EndPendingPause();
            this.suppressedControl = new cEventSuppressor(control);
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Enabled = false;
            this.timer.Interval = forTime;
            this.timer.Tick += this.OnPauseAllTick;
            this.suppressedControl.SuppressAll();
            this.timer.Enabled = true;
        }

        private void OnPauseAllTick(object sender, EventArgs e)
        {
            this.suppressedControl.RestoreAll();
            this.timer.Enabled = false;
        }

        /// <summary>
        /// The suppressor holds only what its pause detached, so RestoreAll ends either kind.
        /// </summary>
        private void EndPendingPause()
        {
            if (this.timer != null && this.timer.Enabled)
            {
                this.timer.Enabled = false;
                this.suppressedControl.RestoreAll();
            }
        }
    }
}
