// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): the host's configuration, message broker,
// request timer, tab context and execution blocks, as the host would set them up for a request.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Glimpse.Core.Extensibility;

namespace Glimpse.Core.Framework
{
    /// <summary>
    /// What the host is configured with. The host sets both members.
    /// </summary>
    public static class GlimpseConfiguration
    {
        static GlimpseConfiguration()
        {
            MessageBroker = new MessageBroker();
        }

        /// <summary>
        /// Gets or sets the host's message broker.
        /// </summary>
        public static IMessageBroker MessageBroker { get; set; }

        /// <summary>
        /// Gets or sets the timer of the request under way; <c>null</c> when there is none.
        /// </summary>
        public static IExecutionTimer RequestTimer { get; set; }

        /// <summary>
        /// Gets the host's message broker.
        /// </summary>
        public static IMessageBroker GetConfiguredMessageBroker()
        {
            return MessageBroker;
        }

        /// <summary>
        /// Gets the strategy that gives the timer of the request under way, or <c>null</c> when there is none.
        /// </summary>
        public static Func<IExecutionTimer> GetConfiguredTimerStrategy()
        {
            return () => RequestTimer;
        }
    }

    /// <summary>
    /// Hands each published message to the subscribers of every type it is assignable to.
    /// </summary>
    public class MessageBroker : IMessageBroker
    {
        private readonly List<KeyValuePair<Type, Action<object>>> _subscribers = new List<KeyValuePair<Type, Action<object>>>();

        /// <summary>
        /// Hands <paramref name="message"/> to every subscriber of a type it is assignable to.
        /// </summary>
        public void Publish<T>(T message)
        {
            foreach (var subscriber in _subscribers)
            {
                if (subscriber.Key.IsInstanceOfType(message))
                {
                    subscriber.Value(message);
                }
            }
        }

        /// <summary>
        /// Subscribes <paramref name="action"/> to the messages assignable to <typeparamref name="T"/>.
        /// </summary>
        public void Subscribe<T>(Action<T> action)
        {
            _subscribers.Add(new KeyValuePair<Type, Action<object>>(typeof(T), message => action((T)message)));
        }
    }

    /// <summary>
    /// Times what happens within one request, from the request's start.
    /// </summary>
    public class ExecutionTimer : IExecutionTimer
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly DateTime _requestStart = DateTime.Now;

        /// <summary>
        /// Starts timing: gives the offset from the request's start.
        /// </summary>
        public TimeSpan Start()
        {
            return _stopwatch.Elapsed;
        }

        /// <summary>
        /// Stops timing what started at <paramref name="offset"/>.
        /// </summary>
        public TimerResult Stop(TimeSpan offset)
        {
            return new TimerResult
            {
                Offset = offset,
                Duration = _stopwatch.Elapsed - offset,
                StartTime = _requestStart + offset
            };
        }
    }

    /// <summary>
    /// The context the host makes for one tab or display, with that tab's own store.
    /// </summary>
    public class TabContext : ITabSetupContext, ITabContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabContext"/> class over <paramref name="messageBroker"/>.
        /// </summary>
        public TabContext(IMessageBroker messageBroker)
        {
            MessageBroker = messageBroker;
            TabStore = new Dictionary<Type, List<object>>();
        }

        /// <summary>
        /// Gets the broker the request's messages are published to.
        /// </summary>
        public IMessageBroker MessageBroker { get; private set; }

        /// <summary>
        /// Gets the tab's store: the messages kept, under the type they were kept as.
        /// </summary>
        public IDictionary<Type, List<object>> TabStore { get; private set; }
    }
}

namespace Glimpse.Core.Framework.Support
{
    /// <summary>
    /// A task run by an execution block.
    /// </summary>
    public interface IExecutionTask
    {
        /// <summary>
        /// Runs the task.
        /// </summary>
        void Execute();
    }

    /// <summary>
    /// A block of tasks that runs once, however often it is executed.
    /// </summary>
    public abstract class ExecutionBlockBase
    {
        private readonly List<IExecutionTask> _tasks = new List<IExecutionTask>();
        private bool _executed;

        /// <summary>
        /// Adds <paramref name="task"/> to the block.
        /// </summary>
        protected void RegisterProvider(IExecutionTask task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Runs the block's tasks, the first time only.
        /// </summary>
        public void Execute()
        {
            if (_executed)
            {
                return;
            }
            _executed = true;
            foreach (var task in _tasks)
            {
                task.Execute();
            }
        }
    }
}
