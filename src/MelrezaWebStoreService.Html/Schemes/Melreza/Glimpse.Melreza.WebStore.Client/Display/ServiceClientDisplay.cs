using System;
using System.Linq;
using System.Collections.Generic;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Extensions;
using Glimpse.Core.Message;
using Glimpse.Melreza.WebStore.Client.Message;

namespace Glimpse.Melreza.WebStore.Client.Display
{
    /// <summary>
    /// Implements <see cref="IDisplay"/> interface to provide specific <see cref="IDisplay"/> object
    /// from the collected <see cref="ServiceClientMessage"/>.
    /// </summary>
    public class ServiceClientDisplay : IDisplay, ITabSetup, IKey
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        public const string DisplayName = "glimpse_melreza";

        /// <summary>
        /// Gets the unique key for IDisplay tab.
        /// </summary>
        public string Key
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Gets the IDisplay tab name.
        /// </summary>
        public string Name
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Initializes the request for the tab by enabling message persistent.
        /// </summary>
        /// <param name="context">The internal runtime context for the current framework execution.</param>
        public void Setup(ITabSetupContext context)
        {
            // persist previous requests
            context.PersistMessages<ITimelineMessage>();
            // Both message types are persisted so that GetData can read them back when the tab
            // asks for an earlier request.
            context.PersistMessages<ServiceClientMessage>();
        }

        /// <summary>
        /// Gets the data associated with the <see cref="ServiceClientMessage"/> messages in the content
        /// for this specific request.
        /// </summary>
        /// <param name="context">The contextual access given to the implementation.</param>
        /// <returns>The data which will be serialized and sent to the client and also returned from the
        /// corresponding ajax end point.</returns>
        public object GetData(ITabContext context)
        {
            var orderedItems = context.GetMessages<ITimelineMessage>().OrderBy(x => x.Offset);
            // This is the end of the latest timeline message, and it is the denominator for
            // Percent. For example, messages at 0ms lasting 40ms and at 10ms lasting 100ms give
            // 110ms. With no timeline messages, DefaultIfEmpty yields TimeSpan.Zero.
            var maxEndPoint = orderedItems.Select(o => o.Offset + o.Duration).DefaultIfEmpty().Max();
            var serviceClientWebServiceCalls = context.GetMessages<ServiceClientMessage>().ToList();
            var totSc = TimeSpan.Zero;
            if (serviceClientWebServiceCalls.Any())
            {
                // Aggregate without a seed throws on an empty sequence, which is why the Any check
                // guards it.
                totSc = serviceClientWebServiceCalls.Select(o => o.Duration).Aggregate((o1, o2) => o1 + o2);
            }
            // Percent is each call's duration against maxEndPoint, with at most two decimals. For
            // example, 22ms of 110ms gives "20" and 1ms of 3ms gives "33.33".
            var data = new Dictionary<string, object>() { { 
                "Service calls", 
                new { Count = serviceClientWebServiceCalls.Count(), Duration = (int)totSc.TotalMilliseconds, 
                      List = serviceClientWebServiceCalls.Select(o => new {
                          ID = o.MessageId,
                          Offset = o.Offset,
                          Length = o.Duration,
                          Percent = ((float)o.Duration.TotalMilliseconds / (float)maxEndPoint.TotalMilliseconds * 100).ToString("#0.##"),
                          Type = o.ServiceClientTypeName,
                          Method = o.ServiceMethodName,
                          Parameters = o.ParameterValues,
                          Result = o.Result
                      }).ToList() }
                }
            };
            return data;
        }
    }
}
