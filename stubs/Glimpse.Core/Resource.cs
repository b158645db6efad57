// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): a resource served from an embedded file.
using System.IO;
using Glimpse.Core.Extensibility;

namespace Glimpse.Core.Resource
{
    /// <summary>
    /// A resource whose content is a file embedded in an assembly.
    /// </summary>
    public abstract class FileResource
    {
        /// <summary>
        /// Gets or sets the name the resource is requested by.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the embedded file to serve.
        /// </summary>
        protected abstract EmbeddedResourceInfo GetEmbeddedResourceInfo(IResourceContext context);

        /// <summary>
        /// Serves the resource: the content type and content of the embedded file.
        /// </summary>
        public FileResourceResult Execute(IResourceContext context)
        {
            var info = GetEmbeddedResourceInfo(context);
            using (var stream = info.Assembly.GetManifestResourceStream(info.ResourceName))
            using (var content = new MemoryStream())
            {
                stream.CopyTo(content);
                return new FileResourceResult(content.ToArray(), info.ContentType);
            }
        }
    }

    /// <summary>
    /// The content of a served file and its content type.
    /// </summary>
    public class FileResourceResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileResourceResult"/> class.
        /// </summary>
        public FileResourceResult(byte[] content, string contentType)
        {
            Content = content;
            ContentType = contentType;
        }

        /// <summary>
        /// Gets the file's content.
        /// </summary>
        public byte[] Content { get; private set; }

        /// <summary>
        /// Gets the content type.
        /// </summary>
        public string ContentType { get; private set; }
    }
}
