// Small working replacement of the Melreza web store's client library (the maker's own, not to be had here):
// the factory of the store's service clients, and the client that encodes catalog queries.
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Melreza.WebStore.Services.Contract.Data.Expressions.Models;
using Melreza.WebStore.Services.Contract.Parameters.Catalog;

namespace Melreza.WebStore.Client
{
    /// <summary>
    /// Hands out the store's service clients.
    /// </summary>
    public interface IServiceClientFactory
    {
        /// <summary>
        /// Creates a client of the store service.
        /// </summary>
        IStoreServiceClient CreateStoreServiceClient();
    }

    /// <summary>
    /// Hands out the store's service clients.
    /// </summary>
    public class ServiceClientFactory : IServiceClientFactory
    {
        /// <summary>
        /// Creates a client of the store service.
        /// </summary>
        public IStoreServiceClient CreateStoreServiceClient()
        {
            return new StoreServiceClient();
        }
    }

    /// <summary>
    /// A client of the store service.
    /// </summary>
    public interface IStoreServiceClient
    {
        /// <summary>
        /// Makes the query of <paramref name="entitySetName"/> in <paramref name="context"/>, encoded as JSON.
        /// </summary>
        string MakeQuery(CatalogContext context, string entitySetName, string orderBy, ExpressionMetaModel filter);
    }

    /// <summary>
    /// A client of the store service.
    /// </summary>
    public class StoreServiceClient : IStoreServiceClient
    {
        /// <summary>
        /// Makes the query of <paramref name="entitySetName"/> in <paramref name="context"/>, encoded as JSON.
        /// </summary>
        public string MakeQuery(CatalogContext context, string entitySetName, string orderBy, ExpressionMetaModel filter)
        {
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "catalog", context == null ? null : context.CatalogName },
                { "entitySet", entitySetName },
                { "orderBy", orderBy },
                { "filter", filter == null ? null : filter.ToString() }
            });
        }
    }

    /// <summary>
    /// The base of the catalog service clients, which are not recorded.
    /// </summary>
    public interface ICatalogServiceClientBase
    {
    }
}
