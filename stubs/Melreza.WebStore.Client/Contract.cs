// Small working replacement of the Melreza web store's client library (the maker's own, not to be had here):
// the service contract's query parameters.
namespace Melreza.WebStore.Services.Contract.Data.Expressions.Models
{
    /// <summary>
    /// A filter expression of a catalog query.
    /// </summary>
    public class ExpressionMetaModel
    {
        private readonly string _text;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionMetaModel"/> class from its text.
        /// </summary>
        public ExpressionMetaModel(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Gets the expression's text.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}

namespace Melreza.WebStore.Services.Contract.Parameters.Catalog
{
    /// <summary>
    /// The catalog a query runs in.
    /// </summary>
    public class CatalogContext
    {
        /// <summary>
        /// Gets or sets the catalog's name.
        /// </summary>
        public string CatalogName { get; set; }
    }
}
