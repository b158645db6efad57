using System.Web;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Resource;

namespace Glimpse.Melreza.WebStore.Client.Resource
{
    /// <summary>
    /// Define a <see cref="IResource"/> which will be handled by the Glimpse web server requests extension.
    /// </summary>
    public class ServiceClientResource : FileResource, IKey
    {
        /// <summary>
        /// This must equal the name returned by the dynamic client script's GetResourceName, which
        /// is how Glimpse pairs the script with this resource.
        /// </summary>
        internal const string InternalName = "glimpse_melreza";
        private EmbeddedResourceInfo _resourceInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClientResource"/> class.
        /// </summary>
        public ServiceClientResource()
        {
            Name = InternalName;
            // The manifest name is the assembly's default namespace plus the file name, and the
            // file must be built as an embedded resource. The same info object is returned for
            // every request.
            _resourceInfo = new EmbeddedResourceInfo(typeof(ServiceClientResource).Assembly, "Glimpse.Melreza.WebStore.Client.ServiceClientHUD.js", "application/x-javascript");
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Gets the <see cref="EmbeddedResourceInfo"/> of the resource.
        /// </summary>
        /// <param name="context">The <see cref="IResourceContext"/> for the current request.</param>
        /// <returns>
        /// The <see cref="EmbeddedResourceInfo"/> that represents the information about the resource.
        /// </returns>
        protected override EmbeddedResourceInfo GetEmbeddedResourceInfo(IResourceContext context)
        {
            return _resourceInfo;
        }
    }
}
