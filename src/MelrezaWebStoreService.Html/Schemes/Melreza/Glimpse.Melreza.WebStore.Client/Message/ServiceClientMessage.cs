using System;
using System.Collections.Generic;
using System.Threading;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Message;

namespace Glimpse.Melreza.WebStore.Client.Message
{
    /// <summary>
    /// Implements <see cref="ITimedMessage"/> and <see cref="ITimelineMessage"/> to define a message
    /// on the Glimpse Timeline view.
    /// </summary>
    public class ServiceClientMessage : ITimelineMessage
    {
        /// <summary>
        /// This counter is shared by all messages. Increment runs before the value is returned, so
        /// the first message gets 2, and concurrent constructors still receive distinct ids. Past
        /// int.MaxValue it wraps to int.MinValue.
        /// </summary>
        private static int _MessageId = 1;
        public static readonly TimelineCategoryItem TimelineCategory = new TimelineCategoryItem("Melreza", "#8E3793", "#8E3793");

        private readonly Guid _id;
        /// <summary>
        /// This short number appears in the timeline event name as "#n" and as ID in the tab data.
        /// Id is the Guid that distinguishes instances.
        /// </summary>
        private readonly int _messageId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClientMessage"/> class with the given informations.
        /// </summary>
        public ServiceClientMessage()
        {
            _id = Guid.NewGuid();
            _messageId = GetNextId();
        }

        private static int GetNextId()
        {
            return Interlocked.Increment(ref _MessageId);
        }

        /// <summary>
        /// Gets the unique instance identifier of this message.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        public int MessageId
        {
            get { return _messageId; }
        }

        /// <summary>
        /// Gets and sets the Offset of the message.
        /// Offset is the point in time which a message began executing.
        /// </summary>
        public TimeSpan Offset { get; set; }

        /// <summary>
        /// Gets and sets the point in time which the message took to complete execution.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets and sets the point in time which the message has started executing. 
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets and sets the Timeline category to which this message belongs. 
        /// </summary>
        public TimelineCategoryItem EventCategory { get; set; }
        
        /// <summary>
        /// Gets and sets the timeline event name.
        /// </summary>
        public String EventName { get; set; }

        /// <summary>
        /// Gets and sets the timeline event sub text.
        /// </summary>
        public String EventSubText { get; set; }

        public String ServiceClientTypeName { get; set; }

        public String ServiceMethodName { get; set; }

        public Dictionary<String, Object> ParameterValues { get; set; }

        public Object Result { get; set; }
    }
}
