/*
 * Checks that the service client resource takes its name from the client script's resource name
 * and serves the embedded script as JavaScript.
 */
using System.Text;
using Glimpse.Melreza.WebStore.Client.ClientScript;
using Glimpse.Melreza.WebStore.Client.Resource;
using Xunit;

namespace Glimpse.Melreza.WebStore.Client.Tests
{
    public class ServiceClientResourceTests
    {
        [Fact]
        public void ResourceNamedByTheClientScriptServesTheEmbeddedScript()
        {
            var resource = new ServiceClientResource();
            Assert.Equal(new ServiceClientDynamicClientScript().GetResourceName(), resource.Name);

            var served = resource.Execute(null);

            Assert.Equal("application/x-javascript", served.ContentType);
            // The content is decoded as UTF-8 and must hold the 'Service calls' entry.
            Assert.Contains("glimpse_melreza['Service calls']", Encoding.UTF8.GetString(served.Content));
        }
    }
}
