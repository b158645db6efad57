using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Glimpse.Core.Framework;
using Glimpse.Melreza.WebStore.Client.ClientScript;
using Glimpse.Melreza.WebStore.Client.Display;
using Glimpse.Melreza.WebStore.Client.Inspector;
using Glimpse.Melreza.WebStore.Client.Resource;
using Glimpse.Melreza.WebStore.Client.Tab;
using Melreza.WebStore.Client;
using Melreza.WebStore.Services.Contract.Data.Expressions.Models;
using Melreza.WebStore.Services.Contract.Parameters.Catalog;
using Newtonsoft.Json;

namespace Glimpse.Melreza.WebStore.Client.Example
{
    /// <summary>
    /// Plays Glimpse's part in one request of the web store, which queries an entity set once per filter,
    /// and prints what the Glimpse client receives.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the request: the first argument is the entity set, each further one a filter (empty for none).
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono Glimpse.Melreza.WebStore.Client.Example.exe <entity set> <filter> [<filter> ...]   (\"\" queries with no filter)");
                return 2;
            }
            // Glimpse's part: the request's timer, the inspector, then the tab and the display, each with its own context.
            GlimpseConfiguration.RequestTimer = new ExecutionTimer();
            new ServiceClientInspector().Setup(null);
            var tab = new ServiceClientTab();
            var tabContext = new TabContext(GlimpseConfiguration.GetConfiguredMessageBroker());
            tab.Setup(tabContext);
            var display = new ServiceClientDisplay();
            var displayContext = new TabContext(GlimpseConfiguration.GetConfiguredMessageBroker());
            display.Setup(displayContext);

            // The web store's part: a child resolver for the request, and one query per filter.
            DependencyResolver.Instance.RegisterFactory<IServiceClientFactory>(r => new ServiceClientFactory());
            var requestResolver = DependencyResolver.Instance.CreateChildResolver(Guid.NewGuid(), false);
            var client = requestResolver.Resolve<IServiceClientFactory>(true).CreateStoreServiceClient();
            foreach (var filter in args.Skip(1))
            {
                client.MakeQuery(new CatalogContext { CatalogName = "WebStore" }, args[0], null, filter.Length == 0 ? null : new ExpressionMetaModel(filter));
            }

            var tabData = new Dictionary<string, object>
            {
                { "name", tab.Name },
                { "documentationUri", tab.DocumentationUri },
                { "keysHeadings", tab.KeysHeadings },
                { "layout", tab.GetLayout() },
                { "data", tab.GetData(tabContext) }
            };
            var glimpse = new Dictionary<string, object>
            {
                { "data", new Dictionary<string, object> { { tab.Key, tabData } } },
                { "hud", new Dictionary<string, object> { { display.Name, display.GetData(displayContext) } } }
            };
            Console.WriteLine(JsonConvert.SerializeObject(glimpse, Formatting.Indented, new MillisecondsConverter()));

            var script = new ServiceClientDynamicClientScript();
            var served = new[] { new ServiceClientResource() }.Single(o => o.Name == script.GetResourceName()).Execute(null);
            Console.WriteLine(served.ContentType);
            Console.WriteLine(Encoding.UTF8.GetString(served.Content));
            return 0;
        }
    }

    /// <summary>
    /// Writes a <see cref="TimeSpan"/> as its milliseconds, as the Glimpse client reads it.
    /// </summary>
    public class MillisecondsConverter : JsonConverter<TimeSpan>
    {
        /// <summary>
        /// Writes the milliseconds of <paramref name="value"/>.
        /// </summary>
        public override void WriteJson(JsonWriter writer, TimeSpan value, JsonSerializer serializer)
        {
            writer.WriteValue(value.TotalMilliseconds);
        }

        /// <summary>
        /// Not supported: the example only writes.
        /// </summary>
        public override TimeSpan ReadJson(JsonReader reader, Type objectType, TimeSpan existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
