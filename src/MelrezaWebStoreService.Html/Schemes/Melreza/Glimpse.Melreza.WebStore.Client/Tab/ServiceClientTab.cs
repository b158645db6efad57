/*
 * Defines a Glimpse tab that lists recorded service client calls in a table and shows each call's
 * share of the request's timeline. Setup keeps timeline and service client messages so that
 * GetData can read them later. GetData turns each service client message into one row, and
 * GetLayout returns a fixed layout whose cell keys match the property names of those rows.
 */
using System.Collections.Generic;
using System.Linq;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Extensions;
using Glimpse.Core.Message;
using Glimpse.Core.Tab.Assist;
using Glimpse.Melreza.WebStore.Client.Message;

namespace Glimpse.Melreza.WebStore.Client.Tab
{
	public class ServiceClientTab : TabBase, ITabSetup, IKey, IDocumentation, ITabLayout, ILayoutControl
	{
		/// <summary>
		/// This one value is returned by both Name and Key.
		/// </summary>
		public const string TabName = "Melreza";

		public string DocumentationUri
		{
			get { return string.Empty; }
		}

        public override string Name
        {
			get { return TabName; }
        }

        public bool KeysHeadings
        {
            get { return true; }
        }

        public string Key
        {
            get { return TabName; }
        }

        public void Setup(ITabSetupContext context)
        {
            context.PersistMessages<ITimelineMessage>();
            context.PersistMessages<ServiceClientMessage>();
        }

        /// <summary>
        /// Built once and shared by every request. Each cell key must match a property name of the
        /// anonymous rows in GetData. parameterValues is drawn as a nested table with key and value
        /// cells.
        /// </summary>
        private static readonly object _Layout = TabLayout.Create()
            .Cell("Service calls", TabLayout.Create()
                .Row(r =>
                {
                    r.Cell("id").WithTitle("Id");
                    r.Cell("offset").Suffix(" ms").WithTitle("Offset");
                    r.Cell("duration").Suffix(" ms").WithTitle("Web service");
                    r.Cell("durationPercentage").Suffix(" %").WithTitle("% of total duration");
                    r.Cell("serviceClientTypeName").WithTitle("Service");
                    r.Cell("serviceMethodName").WithTitle("Method");
                    r.Cell("parameterValues").WithTitle("Parameters").SetLayout(TabLayout.Create()
                        .Row(x =>
                        {
                            x.Cell("key").WithTitle("Name");
                            x.Cell("value").WithTitle("Value");
                        }));
                    r.Cell("result").WithTitle("Result");
                })).Build();

        public override object GetData(ITabContext context)
        {
            // The latest end point, Offset plus Duration, across all timeline messages. OrderBy
            // does not change the Max. With no timeline messages, DefaultIfEmpty makes this a zero
            // TimeSpan.
            var maxEndPoint = context.GetMessages<ITimelineMessage>().OrderBy(x => x.Offset)
                .Select(o => o.Offset + o.Duration).DefaultIfEmpty().Max();
            return new Dictionary<string, object>
            {
                {"Service calls",  context.GetMessages<ServiceClientMessage>().Select(o => new
                    {
                        id = o.MessageId,
                        offset = o.Offset,
                        duration = o.Duration,
                        durationPercentage = ((float)o.Duration.TotalMilliseconds / (float)maxEndPoint.TotalMilliseconds * 100f).ToString("#0.##"),
                        serviceClientTypeName = o.ServiceClientTypeName,
                        serviceMethodName = o.ServiceMethodName,
                        parameterValues = o.ParameterValues,
                        result = o.Result
                    }).ToList()}
            };
        }

        public object GetLayout()
        {
            return _Layout;
        }
    }
}
