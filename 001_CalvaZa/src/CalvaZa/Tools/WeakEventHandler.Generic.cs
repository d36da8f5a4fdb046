/*
 * Subscribes a callback to an event source while holding the listener only through a
 * WeakReference, so the subscription alone does not keep the listener alive. Each constructor
 * hands OnEvent to the supplied register delegate. Each raised event looks up the listener and
 * forwards to onEvent. Once the listener has been collected, the next event removes the
 * subscription through the deregister delegate. The three-parameter class does the same for
 * EventHandler<TEventArg>, with a second constructor for events whose handler object must be built
 * by a factory.
 */
using System;

namespace CalvaZa.Tools
{
	#region Event

	internal class WeakEventHandler<Tlistener, Tsource> : IWeakEventHandler
	{
		private readonly Tsource _event_source;
		private readonly WeakReference _weak_reference;
		private readonly Action<Tsource, System.EventHandler> _deregister;
		private readonly Action<Tlistener, object, System.EventArgs> _on_event;

		internal WeakEventHandler(Tsource source, Action<Tsource, System.EventHandler> register, Action<Tsource, System.EventHandler> deregister, Tlistener listener, Action<Tlistener, object, System.EventArgs> onEvent)
		{
			if (source == null || register == null || deregister == null || listener == null || onEvent == null) throw new ArgumentNullException("Входной параметр функции null");

			_event_source = source;
			// Only the listener is held weakly; the source and the delegates stay strongly
			// referenced, and the handler registered on the source keeps this object alive.
			_weak_reference = new WeakReference(listener);
			_deregister = deregister;
			_on_event = onEvent;
			register(_event_source, OnEvent);

		}

		public void Deregister()
		{
			// Passing OnEvent creates a new delegate, but delegates with the same target and
			// method compare equal, so removal matches the one added in the constructor.
			_deregister(_event_source, OnEvent);
		}

		private void OnEvent(object sender, System.EventArgs e)
		{
			Tlistener _listener = (Tlistener)_weak_reference.Target;

			if (_listener != null)
				_on_event(_listener, sender, e);
			else
				Deregister();
		}
	}
	#endregion

	#region Event
	internal class WeakEventHandler<TListener, TSource, TEventArg> : IWeakEventHandler
		where TEventArg : System.EventArgs
	{
		private readonly TSource _event_source;
		private readonly WeakReference _weak_reference;
		private readonly Action<TSource, EventHandler<TEventArg>> _deregister;
		private readonly Action<TSource, object> _deregister_object;
		private readonly Action<TListener, object, TEventArg> _on_event;
		private readonly object _event_handler = null;
		internal WeakEventHandler(TSource source, Action<TSource, EventHandler<TEventArg>> register, Action<TSource, EventHandler<TEventArg>> deregister, TListener listener, Action<TListener, object, TEventArg> onEvent)
		{
			if (source == null || register == null || deregister == null || listener == null || onEvent == null) throw new ArgumentNullException("Входной параметр функции null");

			_event_source = source;
			_weak_reference = new WeakReference(listener);
			_deregister = deregister;
			_on_event = onEvent;
			_event_handler = null;
			register(_event_source, OnEvent);
		}

		internal WeakEventHandler(TSource source, Func<TSource, EventHandler<TEventArg>, object> eventHendler, Action<TSource, object> register, Action<TSource, object> deregister, TListener listener, Action<TListener, object, TEventArg> onEvent)
		{
			if (source == null || eventHendler == null || register == null || deregister == null || listener == null || onEvent == null) throw new ArgumentNullException("Входной параметр функции null");

			_event_source = source;
			_weak_reference = new WeakReference(listener);
			_deregister_object = deregister;
			_on_event = onEvent;
			// The factory result is stored so that Deregister removes exactly the object that was
			// registered, and a non-null value is what makes Deregister take that path.
			_event_handler = eventHendler(_event_source, OnEvent);
			register(_event_source, _event_handler);
		}

		public void Deregister()
		{
			if (_event_handler != null)
				_deregister_object(_event_source, _event_handler);
			else
				_deregister(_event_source, OnEvent);
		}

		private void OnEvent(object sender, TEventArg e)
		{
			TListener _listener = (TListener)_weak_reference.Target;

			if (_listener != null)
				_on_event(_listener, sender, e);
			else
				Deregister();
		}
	}
	#endregion
}
