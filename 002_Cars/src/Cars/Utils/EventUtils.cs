/*
 * Lets code listen to any event found by name through reflection. CreateEventRegistration looks up
 * the event, and EventRegistration compiles a handler that matches the event's delegate type and
 * forwards to OnEvent, which raises ReceivedEvent. Unregister removes that same compiled delegate.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Cars.Utils
{
	public static class EventUtils
	{
		/// <summary>
		/// Listens to the named event of the target, whatever its delegate type, and raises
		/// ReceivedEvent with the original sender and arguments each time it fires.
		/// </summary>
		public static IEventRegistration CreateEventRegistration(string eventName, object target, BindingFlags flags)
		{
			var eventInfo = target.GetType().GetEvent(eventName, flags);
			if (eventInfo == null)
			{
				// Thrown when the name, searched with the given flags, matches no event on the
				// target's runtime type.
				throw new ArgumentException("No event " + eventName + " on " + target.GetType().Name);
			}
			return new EventRegistration(eventInfo, target);
		}

		private sealed class EventRegistration : IEventRegistration
		{
			private readonly EventInfo _eventInfo;
			private readonly object _target;
			private readonly Delegate _handler;

			public event EventHandler<EventArgs> ReceivedEvent;

			public EventRegistration(EventInfo eventInfo, object target)
			{
				_eventInfo = eventInfo;
				_target = target;
				var parameters = eventInfo.EventHandlerType.GetMethod(ReflectionUtils.INVOKE_METHOD).GetParameters();
				var arguments = Array.ConvertAll(parameters, p => Expression.Parameter(p.ParameterType, p.Name));
				// A delegate with no parameters reports the target as sender, and one with fewer
				// than two reports EventArgs.Empty. The second parameter must convert to
				// EventArgs, or building the expression throws.
				var sender = arguments.Length > 0 ? (Expression)Expression.Convert(arguments[0], typeof(object)) : Expression.Constant(target);
				var args = arguments.Length > 1 ? (Expression)Expression.Convert(arguments[1], typeof(EventArgs)) : Expression.Constant(EventArgs.Empty);
				var call = Expression.Call(Expression.Constant(this), typeof(EventRegistration).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance), sender, args);
				// Kept in _handler so Unregister passes the very same delegate instance to the
				// remove accessor.
				_handler = Expression.Lambda(eventInfo.EventHandlerType, call, arguments).Compile();
				var add = eventInfo.GetAddMethod(true);
				// Non-public add accessors are accepted, and a static event is added with a null
				// instance.
				add.Invoke(add.IsStatic ? null : target, new object[] { _handler });
			}

			private void OnEvent(object sender, EventArgs e)
			{
				ReceivedEvent.Raise(sender, e);
			}

			public void Unregister()
			{
				var remove = _eventInfo.GetRemoveMethod(true);
				remove.Invoke(remove.IsStatic ? null : _target, new object[] { _handler });
			}
		}
	}
}
