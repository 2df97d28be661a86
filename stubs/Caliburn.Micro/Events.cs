// Stand-in for Caliburn.Micro (not served here): the event aggregator, its handlers, and IoC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
	public interface IHandle<TMessage>
	{
		Task HandleAsync(TMessage message, CancellationToken cancellationToken);
	}

	public interface IEventAggregator
	{
		/// <summary>Subscribes the IHandle&lt;T&gt; implementations of the subscriber; they run on the UI thread.</summary>
		void SubscribeOnUIThread(object subscriber);

		Task PublishOnUIThreadAsync(object message);

		Task PublishOnBackgroundThreadAsync(object message);
	}

	/// <summary>Holds its subscribers weakly, as Caliburn.Micro does.</summary>
	public class EventAggregator : IEventAggregator
	{
		private readonly List<WeakReference> _subscribers = new List<WeakReference>();

		/// <summary>
		/// A null subscriber is accepted here, and a subscriber subscribed twice is held twice, so
		/// it handles each message twice; Caliburn.Micro throws ArgumentNullException for null and
		/// ignores a repeated subscription.
		/// </summary>
		public void SubscribeOnUIThread(object subscriber)
		{
			lock (_subscribers)
				_subscribers.Add(new WeakReference(subscriber));
		}

		public Task PublishOnUIThreadAsync(object message) => PublishAsync(message);

		public Task PublishOnBackgroundThreadAsync(object message) => Task.Run(() => PublishAsync(message));

		private Task PublishAsync(object message)
		{
			List<object> subscribers;
			lock (_subscribers)
			{
				_subscribers.RemoveAll(s => !s.IsAlive);
				subscribers = _subscribers.Select(s => s.Target).Where(s => s != null).ToList();
			}

			var handlers = from subscriber in subscribers
						   from type in subscriber.GetType().GetInterfaces()
						   where type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IHandle<>) && type.GetGenericArguments()[0].IsInstanceOfType(message)
						   select (Subscriber: subscriber, Method: type.GetMethod(nameof(IHandle<object>.HandleAsync)));

			var tasks = new List<Task>();
			foreach (var handler in handlers.ToList())
				Execute.OnUIThread(() => tasks.Add((Task)handler.Method.Invoke(handler.Subscriber, new[] { message, CancellationToken.None })));
			return Task.WhenAll(tasks);
		}
	}

	public static class IoC
	{
		/// <summary>Resolves an instance; set by the application's start.</summary>
		public static Func<Type, object> GetInstance { get; set; } = type => throw new InvalidOperationException("IoC is not initialized.");

		public static T Get<T>() => (T)GetInstance(typeof(T));
	}
}
