using Glimpse.Core.Extensibility;
using Glimpse.Melreza.WebStore.Client.Inspector.Core;

namespace Glimpse.Melreza.WebStore.Client.Inspector
{
    /// <summary>
    /// Define the inspector implementation for <see cref="IInspector"/>.
    /// </summary>
    public class ServiceClientInspector : IInspector
    {
        /// <summary>
        /// Performs the setup of the Inspector type.
        /// </summary>
        /// <param name="context">The <see cref="IInspectorContext"/> for runtime access.</param>
        public void Setup(IInspectorContext context)
        {
            // Execute the custom execution block
            ServiceClientExecutionBlock.Instance.Execute();
        }
    }
}
