using Glimpse.Core.Extensibility;
using Glimpse.Melreza.WebStore.Client.Resource;

namespace Glimpse.Melreza.WebStore.Client.ClientScript
{
    /// <summary>
    /// Implements <see cref="IDynamicClientScript"/> interface to display 
    /// <see cref="Glimpse.Melreza.WebStore.Client.Message.ServiceClientMessage"/> information
    /// into the status bar view port.
    /// </summary>
    public class ServiceClientDynamicClientScript : IDynamicClientScript        
    {
        /// <summary>
        /// Gets the order of which the script should appear on the Glimpse HUD.
        /// </summary>
        /// <value>The controlled order.</value>
        public ScriptOrder Order
        {
            get { return ScriptOrder.IncludeAfterClientInterfaceScript; }
        }

        /// <summary>
        /// Gets the internal name of the resource to map it to it's implementation.
        /// </summary>
        /// <returns>The name of the resource.</returns>
        public string GetResourceName()
        {
            // This name must stay equal to the resource's Key, because Glimpse finds the script
            // body by this name. Both resolve to the same constant, "glimpse_melreza".
            return ServiceClientResource.InternalName;
        }
    }
}
