/*
 * Checks that the service client inspector, once set up, makes the store's service clients publish
 * a timed ServiceClientMessage for each call. The constructor runs before each test: it subscribes
 * a list to a fresh broker, sets the request timer, calls Setup and then registers the client
 * factories on DependencyResolver.Instance. Clients resolved from there or from a child resolver
 * are then used, and the tests read what was published: method, parameter values, result and
 * timeline fields, plus the cases where nothing is recorded or proxied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;
using Glimpse.Core.Framework;
using Glimpse.Melreza.WebStore.Client.Inspector;
using Glimpse.Melreza.WebStore.Client.Message;
using Melreza.WebStore.Client;
using Melreza.WebStore.Services.Contract.Data.Expressions.Models;
using Melreza.WebStore.Services.Contract.Parameters.Catalog;
using Xunit;

// The tests share DependencyResolver.Instance, the host's configuration and the execution block that runs once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Glimpse.Melreza.WebStore.Client.Tests
{
    public class ServiceClientInspectorTests
    {
        /// <summary>
        /// Filled by the broker subscription in publish order, so a test can index the second call
        /// as element 1.
        /// </summary>
        private readonly List<ServiceClientMessage> _published = new List<ServiceClientMessage>();

        public ServiceClientInspectorTests()
        {
            var messageBroker = new MessageBroker();
            messageBroker.Subscribe<ServiceClientMessage>(_published.Add);
            GlimpseConfiguration.MessageBroker = messageBroker;
            GlimpseConfiguration.RequestTimer = new ExecutionTimer();
            // Setup runs in every test's constructor; SecondSetupWrapsNothingAgain checks that a
            // repeated call keeps the same resolver and does not double the messages.
            new ServiceClientInspector().Setup(null);
            DependencyResolver.Instance.RegisterFactory<IServiceClientFactory>(r => new ServiceClientFactory());
            DependencyResolver.Instance.RegisterFactory<ITestClientFactory>(r => new TestClientFactory());
        }

        private static IStoreServiceClient StoreServiceClient(IDependencyResolver resolver)
        {
            // Taking the resolver as an argument lets a test compare clients made through the root
            // resolver and through child resolvers.
            return resolver.Resolve<IServiceClientFactory>(true).CreateStoreServiceClient();
        }

        [Fact]
        public void MakeQueryIsPublishedAsATimedMelrezaTimelineMessage()
        {
            // The call goes to the store client's MakeQuery, yet the message is expected to name
            // CatalogServiceClient and ExcecuteQuery; the filter is recorded as its string, and
            // the JSON result as a dictionary with the serialized keys.
            StoreServiceClient(DependencyResolver.Instance).MakeQuery(new CatalogContext { CatalogName = "Tea" }, "Products", "Name", new ExpressionMetaModel("Price gt 10"));

            var message = Assert.Single(_published);
            Assert.Equal("CatalogServiceClient", message.ServiceClientTypeName);
            Assert.Equal("ExcecuteQuery", message.ServiceMethodName);
            Assert.Equal("Price gt 10", message.ParameterValues["filter"]);
            Assert.Equal("Products", ((IDictionary<string, object>)message.Result)["entitySet"]);
            Assert.NotEqual(default(DateTime), message.StartTime);
            Assert.Same(ServiceClientMessage.TimelineCategory, message.EventCategory);
            // The sub text joins the method name and the message id, so an id of 7 gives
            // "ExcecuteQuery #7".
            Assert.Equal("ExcecuteQuery #" + message.MessageId, message.EventSubText);
        }

        [Fact]
        public void SecondSetupWrapsNothingAgain()
        {
            var resolver = DependencyResolver.Instance;
            new ServiceClientInspector().Setup(null);
            StoreServiceClient(DependencyResolver.Instance).MakeQuery(null, "Products", null, null);

            Assert.Same(resolver, DependencyResolver.Instance);
            // One call gives exactly one message, which shows the clients were not wrapped twice.
            Assert.Single(_published);
        }

        [Fact]
        public void ChildResolverOfATypedOwnerIsWrappedAndProxyTypesAreReused()
        {
            // A child resolver is wrapped as well, so a client made through it publishes too.
            var first = DependencyResolver.Instance.CreateChildResolver("request", false);
            StoreServiceClient(first).MakeQuery(null, "Products", null, null);

            Assert.Single(_published);
            var second = DependencyResolver.Instance.CreateChildResolver("request", false);
            // Generated proxy types are reused: the two child resolvers, their factories and their
            // clients each share one type.
            Assert.Same(first.GetType(), second.GetType());
            Assert.Same(first.Resolve<IServiceClientFactory>(true).GetType(), second.Resolve<IServiceClientFactory>(true).GetType());
            Assert.Same(StoreServiceClient(first).GetType(), StoreServiceClient(second).GetType());
        }

        [Fact]
        public void CatalogClientsAreLeftAloneAndLazySequencesAreRecordedAsLists()
        {
            var factory = DependencyResolver.Instance.Resolve<ITestClientFactory>(true);
            // A client whose interface derives from ICatalogServiceClientBase is expected to come
            // back unproxied.
            Assert.False(factory.CreateCatalogClient() is IProxyTargetAccessor);

            // Select gives a lazy sequence, which is expected to be recorded as a List<int> of 2,
            // 4 and 6; the Create calls publish nothing, so this is the only message.
            factory.CreateSumClient().Sum(Enumerable.Range(1, 3).Select(o => o * 2));

            Assert.Equal(new[] { 2, 4, 6 }, Assert.IsType<List<int>>(Assert.Single(_published).ParameterValues["values"]));
            // A null sequence is recorded as null, and the call still runs and returns 0.
            Assert.Equal(0, factory.CreateSumClient().Sum(null));
            Assert.Null(_published[1].ParameterValues["values"]);
        }

        [Fact]
        public void NullFilterIsRecordedAsNullAndNoTimerPublishesNothing()
        {
            var client = StoreServiceClient(DependencyResolver.Instance);
            client.MakeQuery(null, "Products", null, null);
            Assert.Null(Assert.Single(_published).ParameterValues["filter"]);

            // With no request timer the call still goes through and returns its JSON, but nothing
            // more is published.
            GlimpseConfiguration.RequestTimer = null;
            Assert.Contains("Products", client.MakeQuery(null, "Products", null, null));
            Assert.Single(_published);
        }

        public interface ITestClientFactory : IServiceClientFactory
        {
            ICatalogClient CreateCatalogClient();

            ISumClient CreateSumClient();
        }

        public interface ICatalogClient : ICatalogServiceClientBase
        {
        }

        public interface ISumClient
        {
            int Sum(IEnumerable<int> values);
        }

        /// <summary>
        /// One object acts as factory, catalog client and sum client, so each Create method returns
        /// this.
        /// </summary>
        private class TestClientFactory : ServiceClientFactory, ITestClientFactory, ICatalogClient, ISumClient
        {
            public ICatalogClient CreateCatalogClient()
            {
                return this;
            }

            public ISumClient CreateSumClient()
            {
                return this;
            }

            public int Sum(IEnumerable<int> values)
            {
                return values == null ? 0 : values.Sum();
            }
        }
    }
}
