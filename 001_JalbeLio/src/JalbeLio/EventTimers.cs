using System;
using System.Windows.Forms;

namespace JalbeLio
{
    /// <summary>
    /// Each Pause call replaces timer and suppressedControl, so one instance tracks only its latest
    /// pause.
    /// </summary>
    public class EventTimers
    {
        private System.Windows.Forms.Timer timer;

        private cEventSuppressor suppressedControl { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance. A tick restores the name passed to the most
        /// recent PauseEvent on any instance.
        /// </summary>
        private static string eventName { get; set; }

        public void PauseEvent(Control control, string eventName, int forTime)
        {
            EventTimers.eventName = eventName;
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
            this.suppressedControl.RestoreEvents(EventTimers.eventName);
            // Stopping here keeps the restore from repeating on later ticks.
            this.timer.Enabled = false;
        }

        public void PauseAll(Control control, int forTime)
        {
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
    }
}
