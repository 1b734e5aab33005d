/*
 * Detaches a control's event handlers and later reattaches them by reaching into the non-public
 * EventHandlerList behind Control.Events. SuppressEvent and SuppressAll read the list's current
 * entries, remove each delegate from it and keep the removed ones in handlers, keyed by the event
 * key object. RestoreEvents and RestoreAll add those delegates back to the list that was read last
 * and drop them from handlers. A suppress call must come before any restore: until then handlers
 * and handlerList are null and the restore methods return at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace JalbeLio
{
    public class cEventSuppressor
    {
        private Control control;

        private EventHandlerList handlerList;

        private FieldInfo fldEvents;

        private Dictionary<object, Delegate[]> handlers;

        private PropertyInfo propControlEvents;

        private Type typControl;

        private Type typEventHandlerList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public cEventSuppressor(Control ctl)
        {
            // Only reflection lookups happen here; the control's handlers are read later, at each
            // suppress call.
            this.control = ctl;
            this.typControl = typeof(Control);
            this.typEventHandlerList = typeof(EventHandlerList);
            this.fldEvents = this.typControl.GetField("events", BindingFlags.Instance | BindingFlags.NonPublic);
            this.propControlEvents = this.typControl.GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<object, Delegate[]> CollectHandlers()
        {
            // The list is read again on every collect, and the restore methods add back to
            // whichever list was read last.
            this.handlerList = (EventHandlerList)this.propControlEvents.GetValue(this.control, null);
            Dictionary<object, Delegate[]> dictionary = new Dictionary<object, Delegate[]>();
            // head, key, next and handler are private fields of EventHandlerList and its entry
            // type, not public API.
            // Mono names these fields with a leading underscore (_head, _key, _next, _handler).
            FieldInfo fieldHead = this.typEventHandlerList.GetField("head", BindingFlags.Instance | BindingFlags.NonPublic) ?? this.typEventHandlerList.GetField("_head", BindingFlags.Instance | BindingFlags.NonPublic);
            object head = fieldHead.GetValue(this.handlerList);
            if (head == null)
            {
                // An empty list gives an empty map, so the callers remove and store nothing.
                return dictionary;
            }
            Type typEntry = head.GetType();
            FieldInfo fieldKey = typEntry.GetField("key", BindingFlags.Instance | BindingFlags.NonPublic) ?? typEntry.GetField("_key", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo fieldNext = typEntry.GetField("next", BindingFlags.Instance | BindingFlags.NonPublic) ?? typEntry.GetField("_next", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo fieldHandler = typEntry.GetField("handler", BindingFlags.Instance | BindingFlags.NonPublic) ?? typEntry.GetField("_handler", BindingFlags.Instance | BindingFlags.NonPublic);
            return this.CollectEntries(dictionary, head, fieldKey, fieldNext, fieldHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<object, Delegate[]> CollectEntries(Dictionary<object, Delegate[]> activeHandlers, object entry, FieldInfo fieldKey, FieldInfo fieldNext, FieldInfo fieldHandler)
        {
            while (entry != null)
            {
                object key = fieldKey.GetValue(entry);
                Delegate @delegate = (Delegate)fieldHandler.GetValue(entry);
                // Entries with no handler are skipped, and only the first entry for each key is
                // kept. GetInvocationList splits a multicast delegate into single handlers: a
                // Click holding A and B becomes [A, B], so callers can remove each one and later
                // add them back in the same order.
                if (@delegate != null && !activeHandlers.ContainsKey(key))
                {
                    activeHandlers.Add(key, @delegate.GetInvocationList());
                }
                entry = fieldNext.GetValue(entry);
            }
            return activeHandlers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestoreAll()
        {
            if (this.handlers == null)
            {
                return;
            }
            foreach (KeyValuePair<object, Delegate[]> pair in this.handlers)
            {
                foreach (Delegate @delegate in pair.Value)
                {
                    // AddHandler combines with whatever is attached now, so a handler added during
                    // the pause fires before the restored ones.
                    this.handlerList.AddHandler(pair.Key, @delegate);
                }
            }
            // Clearing makes a second RestoreAll add nothing, so handlers are never attached
            // twice.
            this.handlers.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestoreEvents(string eventName)
        {
            if (this.handlers == null)
            {
                return;
            }
            object key = null;
            // Event keys are private static fields named "Event" plus the name (Mono: the name
            // plus "Event"). The walk climbs
            // base types because the field may be declared higher up. An unknown name leaves key
            // null.
            for (Type type = this.control.GetType(); type != null && key == null; type = type.BaseType)
            {
                FieldInfo field = type.GetField("Event" + eventName, BindingFlags.Static | BindingFlags.NonPublic) ?? type.GetField(eventName + "Event", BindingFlags.Static | BindingFlags.NonPublic);
                if (field != null)
                {
                    key = field.GetValue(null);
                }
            }
            Delegate[] delegates;
            if (key == null || !this.handlers.TryGetValue(key, out delegates))
            {
                return;
            }
            foreach (Delegate @delegate in delegates)
            {
                this.handlerList.AddHandler(key, @delegate);
            }
            // Only this key is dropped; other suppressed events stay stored for a later
            // RestoreEvents or RestoreAll.
            this.handlers.Remove(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SuppressAll()
        {
            Dictionary<object, Delegate[]> active = this.CollectHandlers();
            if (this.handlers == null)
            {
                this.handlers = new Dictionary<object, Delegate[]>();
            }
            foreach (KeyValuePair<object, Delegate[]> pair in active)
            {
                foreach (Delegate @delegate in pair.Value)
                {
                    this.handlerList.RemoveHandler(pair.Key, @delegate);
                }
                // Assigning by index replaces any array already stored for that key.
                this.handlers[pair.Key] = pair.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SuppressEvent(string eventName)
        {
            object key = null;
            // A name such as Click is tried as the static field EventClick, then ClickEvent, on
            // the control's own type and then on each base type until one is found.
            for (Type type = this.control.GetType(); type != null && key == null; type = type.BaseType)
            {
                FieldInfo field = type.GetField("Event" + eventName, BindingFlags.Static | BindingFlags.NonPublic) ?? type.GetField(eventName + "Event", BindingFlags.Static | BindingFlags.NonPublic);
                if (field != null)
                {
                    key = field.GetValue(null);
                }
            }
            if (key == null)
            {
                // An unknown name returns before the handler list is read, leaving handlers and
                // handlerList unchanged.
                return;
            }
            Dictionary<object, Delegate[]> active = this.CollectHandlers();
            Delegate[] delegates;
            if (!active.TryGetValue(key, out delegates))
            {
                // An event with no handlers attached is left alone, and nothing is stored for it.
                return;
            }
            foreach (Delegate @delegate in delegates)
            {
                this.handlerList.RemoveHandler(key, @delegate);
            }
            if (this.handlers == null)
            {
                this.handlers = new Dictionary<object, Delegate[]>();
            }
            // Storing after the removal means a later RestoreEvents with the same name finds these
            // delegates under the same key object.
            this.handlers[key] = delegates;
        }
    }
}
