/*
 * Extension methods on Control that detach event handlers. The Pause methods detach them for a
 * given number of milliseconds and use a Windows Forms timer that reattaches them on its first
 * tick. SuppressEvents and SuppressAllEvents detach them indefinitely and hand back the
 * cEventSuppressor, whose RestoreEvents or RestoreAll the caller must call later. Every call
 * builds its own suppressor, so overlapping pauses do not share stored handlers.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace JalbeLio
{
    public static class EventsPause
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Pause(this Control control, string eventName, int forTime)
        {
            cEventSuppressor cEventSuppressor = new cEventSuppressor(control);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Enabled = false;
            timer.Interval = forTime;
            timer.Tick += delegate(object sender, EventArgs e)
            {
                cEventSuppressor.RestoreEvents(eventName);
                timer.Enabled = false;
            };
            // Suppression runs before the timer is enabled, and the tick disables the timer, so
            // the handlers are restored only once. An unknown name suppresses nothing, and the
            // tick's restore then does nothing.
            cEventSuppressor.SuppressEvent(eventName);
            timer.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Pause(this Control control, int forTime)
        {
            cEventSuppressor cEventSuppressor = new cEventSuppressor(control);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Enabled = false;
            timer.Interval = forTime;
            timer.Tick += delegate(object sender, EventArgs e)
            {
                cEventSuppressor.RestoreAll();
                timer.Enabled = false;
            };
            cEventSuppressor.SuppressAll();
            timer.Enabled = true;
        }

        public static cEventSuppressor SuppressEvents(this Control control, string eventName)
        {
            cEventSuppressor cEventSuppressor = new cEventSuppressor(control);
            cEventSuppressor.SuppressEvent(eventName);
            return cEventSuppressor;
        }

        public static cEventSuppressor SuppressAllEvents(this Control control)
        {
            cEventSuppressor cEventSuppressor = new cEventSuppressor(control);
            cEventSuppressor.SuppressAll();
            return cEventSuppressor;
        }
    }
}
