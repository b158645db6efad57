/*
 * Replaces the global DependencyResolver.Instance with a Castle interface proxy around the current
 * instance, carrying a DependencyResolverInterceptor, so later resolutions through the global
 * resolver pass through the inspection chain.
 */
using Glimpse.Core.Framework.Support;
using Castle.DynamicProxy;
using Melreza.WebStore.Client;

namespace Glimpse.Melreza.WebStore.Client.Inspector.Core
{
    /// <summary>
    /// Define the interceptor implementation.
    /// </summary>
    public class ServiceClientExecutionTask : IExecutionTask
    {
        public void Execute()
        {
            var generator = new ProxyGenerator();

            var dependencyResolverProxy = (IDependencyResolver)generator.CreateInterfaceProxyWithTargetInterface(typeof(IDependencyResolver),
                                            DependencyResolver.Instance, new DependencyResolverInterceptor());
            // Registering before the swap makes the proxy answer requests served by this factory
            // with itself.
            dependencyResolverProxy.RegisterFactory(c => dependencyResolverProxy);
            DependencyResolver.Instance = dependencyResolverProxy;
        }
    }
}
