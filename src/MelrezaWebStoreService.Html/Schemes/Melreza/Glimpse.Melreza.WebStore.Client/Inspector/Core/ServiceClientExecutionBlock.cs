using Glimpse.Core.Framework;
using Glimpse.Core.Framework.Support;
using Castle.DynamicProxy;
using Melreza.WebStore.Client;

namespace Glimpse.Melreza.WebStore.Client.Inspector.Core
{
    /// <summary>
    /// Custom execution block used to build collection of execution tasks.
    /// This is performed only once when the instance has been loaded in memory.
    /// </summary>
    public class ServiceClientExecutionBlock : ExecutionBlockBase
    {
        /// <summary>
        /// This is an eagerly created single instance. The private constructor ensures the task is
        /// registered on this one block only.
        /// </summary>
        private static readonly ServiceClientExecutionBlock _instance = new ServiceClientExecutionBlock();

        public static ServiceClientExecutionBlock Instance
        {
            get { return _instance; }
        }

        private ServiceClientExecutionBlock()
        {
            RegisterProvider(new ServiceClientExecutionTask());
        }
    }
}
