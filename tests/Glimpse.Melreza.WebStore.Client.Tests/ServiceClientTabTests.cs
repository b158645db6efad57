/*
 * Checks the service calls tab and display against a real message broker. The helpers set a tab up
 * on a TabContext over the shared broker, optionally publishing another timeline message that ends
 * at 200 ms, and PublishCall sends ServiceClientMessages after that. GetData gives objects whose
 * properties are read by name through reflection, so the tests check each row's percentage against
 * the latest end of the timeline, and the display's count, summed duration and ids. The layout
 * test checks column keys, titles, suffixes and the nested parameter layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Framework;
using Glimpse.Core.Message;
using Glimpse.Melreza.WebStore.Client.Display;
using Glimpse.Melreza.WebStore.Client.Message;
using Glimpse.Melreza.WebStore.Client.Tab;
using Xunit;

namespace Glimpse.Melreza.WebStore.Client.Tests
{
    public class ServiceClientTabTests
    {
        private readonly MessageBroker _messageBroker = new MessageBroker();

        private TabContext SetUp(ITabSetup tab)
        {
            var context = SetUpWithNoTimelineMessage(tab);
            // Another timeline message of the request, which ends last, at 200 ms.
            _messageBroker.Publish(new RequestMessage { Offset = TimeSpan.FromMilliseconds(150), Duration = TimeSpan.FromMilliseconds(50) });
            return context;
        }

        private TabContext SetUpWithNoTimelineMessage(ITabSetup tab)
        {
            var context = new TabContext(_messageBroker);
            tab.Setup(context);
            return context;
        }

        private ServiceClientMessage PublishCall(int offset, int duration)
        {
            var message = new ServiceClientMessage { Offset = TimeSpan.FromMilliseconds(offset), Duration = TimeSpan.FromMilliseconds(duration), ServiceMethodName = "ExcecuteQuery" };
            _messageBroker.Publish(message);
            return message;
        }

        /// <summary>
        /// A missing property makes GetProperty return null, and the call then throws
        /// NullReferenceException.
        /// </summary>
        private static T Value<T>(object row, string name)
        {
            return (T)row.GetType().GetProperty(name).GetValue(row);
        }

        [Fact]
        public void TabGivesARowPerCallAgainstTheLatestEndOfTheTimelineAndNoneWithoutIt()
        {
            var tab = new ServiceClientTab();
            var empty = SetUpWithNoTimelineMessage(tab);
            // Nothing has been published yet, so the list of rows is empty.
            Assert.Empty((IEnumerable<object>)((IDictionary<string, object>)tab.GetData(empty))["Service calls"]);
            var context = SetUp(tab);
            // The calls end at 50 and 150 ms, before the other message's end at 200 ms.
            var calls = new[] { PublishCall(0, 50), PublishCall(50, 100) };

            var rows = ((IEnumerable<object>)((IDictionary<string, object>)tab.GetData(context))["Service calls"]).ToList();

            Assert.Equal(calls.Select(o => o.MessageId), rows.Select(o => Value<int>(o, "id")));
            // Each percentage is the call's duration over the latest end, as a string: 50 / 200
            // gives 25 and 100 / 200 gives 50.
            Assert.Equal(new[] { "25", "50" }, rows.Select(o => Value<string>(o, "durationPercentage")));
            Assert.Equal(calls.Select(o => o.Offset), rows.Select(o => Value<TimeSpan>(o, "offset")));
            Assert.Equal("ExcecuteQuery", Value<string>(rows[0], "serviceMethodName"));
        }

        [Fact]
        public void TabLayoutKeepsTheEightColumnsAndTheParameterLayout()
        {
            var layout = (IDictionary<string, object>)new ServiceClientTab().GetLayout();
            // The layout holds a single row of cells.
            var cells = ((IEnumerable<IEnumerable<IDictionary<string, object>>>)layout["Service calls"]).Single().ToList();

            Assert.Equal(new[] { "id", "offset", "duration", "durationPercentage", "serviceClientTypeName", "serviceMethodName", "parameterValues", "result" }, cells.Select(o => o["data"]));
            Assert.Equal(new[] { "Id", "Offset", "Web service", "% of total duration", "Service", "Method", "Parameters", "Result" }, cells.Select(o => o["title"]));
            // Only the offset, duration and percentage columns carry a suffix.
            Assert.Equal(new[] { null, " ms", " ms", " %", null, null, null, null }, cells.Select(o => o.ContainsKey("suffix") ? o["suffix"] : null));
            // The seventh cell, parameterValues, nests its own one-row layout of key and value.
            var parameterCells = ((IEnumerable<IEnumerable<IDictionary<string, object>>>)cells[6]["layout"]).Single();
            Assert.Equal(new[] { "key:Name", "value:Value" }, parameterCells.Select(o => o["data"] + ":" + o["title"]));
        }

        [Fact]
        public void DisplaySumsTheCallsAndGivesZeroWithoutAnyOrWithoutATimeline()
        {
            var display = new ServiceClientDisplay();
            var empty = SetUpWithNoTimelineMessage(display);
            Assert.Equal(0, Value<int>(((IDictionary<string, object>)display.GetData(empty))["Service calls"], "Count"));
            var context = SetUp(display);

            var none = ((IDictionary<string, object>)display.GetData(context))["Service calls"];
            // With a timeline message but no calls, count and duration are zero and the list is
            // empty.
            Assert.Equal(0, Value<int>(none, "Count"));
            Assert.Equal(0, Value<int>(none, "Duration"));
            Assert.Empty(Value<IEnumerable<object>>(none, "List"));

            var calls = new[] { PublishCall(0, 50), PublishCall(50, 100) };
            var data = ((IDictionary<string, object>)display.GetData(context))["Service calls"];
            Assert.Equal(2, Value<int>(data, "Count"));
            // Duration adds the calls' durations, 50 + 100 = 150.
            Assert.Equal(150, Value<int>(data, "Duration"));
            // Each list entry carries its message id under ID, in publish order.
            Assert.Equal(calls.Select(o => o.MessageId), Value<IEnumerable<object>>(data, "List").Select(o => Value<int>(o, "ID")));
        }

        /// <summary>
        /// A bare ITimelineMessage with settable members, used only to give the timeline an end;
        /// its other fields stay default.
        /// </summary>
        private class RequestMessage : ITimelineMessage
        {
            public Guid Id { get; set; }

            public TimeSpan Offset { get; set; }

            public TimeSpan Duration { get; set; }

            public DateTime StartTime { get; set; }

            public TimelineCategoryItem EventCategory { get; set; }

            public string EventName { get; set; }

            public string EventSubText { get; set; }
        }
    }
}
