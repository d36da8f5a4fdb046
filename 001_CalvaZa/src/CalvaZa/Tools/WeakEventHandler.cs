/*
 * Static entry points for weak event subscriptions. Each Register overload passes its arguments to
 * the matching WeakEventHandler generic constructor, which subscribes at once and throws
 * ArgumentNullException if any argument is null.
 */
using System;

namespace CalvaZa.Tools
{
	public class WeakEventHandler
	{
		#region Event
		public static IWeakEventHandler Register<Tlistener, Tsource>(Tsource source, Action<Tsource, EventHandler> register, Action<Tsource, EventHandler> deregister, Tlistener listener, Action<Tlistener, object, EventArgs> onEvent)
		{
			return new WeakEventHandler<Tlistener, Tsource>(source, register, deregister, listener, onEvent);
		}
		#endregion

		#region Event
		public static IWeakEventHandler Register<Tlistener, Tsource, TEventArg>(Tsource source, Action<Tsource, EventHandler<TEventArg>> register, Action<Tsource, EventHandler<TEventArg>> deregister, Tlistener listener, Action<Tlistener, object, TEventArg> onEvent)where TEventArg : System.EventArgs
		{
			return new WeakEventHandler<Tlistener, Tsource, TEventArg>(source, register, deregister, listener, onEvent);
		}
		#endregion


		/// <summary>
		/// Use this overload when the event's delegate type is not EventHandler&lt;TEventArg&gt;:
		/// eventHendler wraps the handler into the object that register and deregister receive.
		/// </summary>
		public static IWeakEventHandler Register<Tlistener, Tsource, TEventArg>(Tsource source, Func<Tsource, EventHandler<TEventArg>, object> eventHendler, Action<Tsource, object> register, Action<Tsource, object> deregister, Tlistener listener, Action<Tlistener, object, TEventArg> onEvent) where TEventArg: System.EventArgs
		{
			return new WeakEventHandler<Tlistener, Tsource, TEventArg>(source, eventHendler, register, deregister, listener, onEvent);
		}
	}
}
