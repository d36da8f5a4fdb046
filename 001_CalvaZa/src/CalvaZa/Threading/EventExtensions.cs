/*
 * Extension methods raise an EventHandler<T> by walking its invocation list by hand, either from
 * the newest subscriber back or in subscription order. A handler that sets Handled on
 * EventArgsHandled stops the ones after it.
 */
using System;
using System.Linq;

namespace CalvaZa.Threading
{
    public class EventArgsHandled :EventArgs
    {
        public bool Handled { get; set; }
    }

    public static class EventHandlerExtension
    {
        public static void InvokeAsFiFo<TEventArgs>(this EventHandler<TEventArgs> parent, object sender, TEventArgs arg)
               where TEventArgs : EventArgs
        {
            if (parent == null)
                return;
            var delegates = parent.GetInvocationList();
            // This counts down from the last-added delegate, so with A then B attached, B runs
            // first and A runs only if B leaves Handled false.
            for (int i = delegates.Count() - 1; i >= 0; i--)
            {
                if(delegates[i] is EventHandler<TEventArgs>)
                ((EventHandler<TEventArgs>)delegates[i])(sender, arg);
                // The flag is checked after each entry, so a flag already true before the call
                // still lets the first handler run.
                if (arg is EventArgsHandled && ((EventArgsHandled)(object)arg).Handled)
                    return;
            }
        }
        public static void HandlerInvoke<TEventArgs>(this EventHandler<TEventArgs> parent, object sender, TEventArgs arg)
               where TEventArgs : EventArgs
        {
            if (parent == null)
                return;
            var delegates = parent.GetInvocationList();
            for (int i = 0; i < delegates.Count(); i++)
            {
                if (delegates[i] is EventHandler<TEventArgs>)
                    ((EventHandler<TEventArgs>)delegates[i])(sender, arg);
                if (arg is EventArgsHandled && ((EventArgsHandled)(object)arg).Handled)
                    return;
            }
        }
    }
}
