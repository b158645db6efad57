// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): the message types and their helpers.
using System;
using Glimpse.Core.Extensibility;

namespace Glimpse.Core.Message
{
    /// <summary>
    /// A message published to the broker.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Gets the message's unique id.
        /// </summary>
        Guid Id { get; }
    }

    /// <summary>
    /// A message about something timed within the request.
    /// </summary>
    public interface ITimedMessage : IMessage
    {
        /// <summary>
        /// Gets or sets the offset from the request's start.
        /// </summary>
        TimeSpan Offset { get; set; }

        /// <summary>
        /// Gets or sets how long it took.
        /// </summary>
        TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets when it started.
        /// </summary>
        DateTime StartTime { get; set; }
    }

    /// <summary>
    /// A timed message shown on the Glimpse timeline.
    /// </summary>
    public interface ITimelineMessage : ITimedMessage
    {
        /// <summary>
        /// Gets or sets the timeline category.
        /// </summary>
        TimelineCategoryItem EventCategory { get; set; }

        /// <summary>
        /// Gets or sets the event's name.
        /// </summary>
        string EventName { get; set; }

        /// <summary>
        /// Gets or sets the event's sub text.
        /// </summary>
        string EventSubText { get; set; }
    }

    /// <summary>
    /// Fills the timing and timeline members of messages.
    /// </summary>
    public static class MessageExtensions
    {
        /// <summary>
        /// Copies the offset, duration and start time of <paramref name="timerResult"/> onto <paramref name="message"/>.
        /// </summary>
        public static T AsTimedMessage<T>(this T message, TimerResult timerResult) where T : ITimedMessage
        {
            message.Offset = timerResult.Offset;
            message.Duration = timerResult.Duration;
            message.StartTime = timerResult.StartTime;
            return message;
        }

        /// <summary>
        /// Sets the timeline event name, category and sub text of <paramref name="message"/>.
        /// </summary>
        public static T AsTimelineMessage<T>(this T message, string eventName, TimelineCategoryItem eventCategory, string eventSubText) where T : ITimelineMessage
        {
            message.EventName = eventName;
            message.EventCategory = eventCategory;
            message.EventSubText = eventSubText;
            return message;
        }
    }
}
