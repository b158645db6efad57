using Castle.DynamicProxy;
using Glimpse.Melreza.WebStore.Client.Extensions;
using Melreza.WebStore.Client;

namespace Glimpse.Melreza.WebStore.Client.Inspector.Core
{
    /// <summary>
    /// Intercepts <see cref="IServiceClientFactory"/> method calls.
    /// </summary>
    public class ServiceClientFactoryInterceptor : IInterceptor
    {
        private static readonly ProxyGenerator _proxyGenerator = new ProxyGenerator();

        /// <summary>
        /// Intercepts any invocation to load the intercept methods.
        /// </summary>
        /// <param name="invocation">Invocation instance to collect informations about intercepted methods.</param>
        public void Intercept(IInvocation invocation)
        {
            // The real call runs first, so the created client is available to wrap.
            invocation.Proceed();
            // ICatalogServiceClientBase is a internal interface which is not going to be used at all.
            if (typeof(ICatalogServiceClientBase).IsAssignableFrom(invocation.Method.ReturnType))
            {
                return;
            }
            // Accept only interfaces or subclasses since we need to implement proxy over this
            if (invocation.Method.ReturnType.IsClass != true && invocation.Method.ReturnType.IsInterface != true)
            {
                // Value-type returns are passed through unchanged, because DynamicProxy can proxy
                // only classes and interfaces.
                return;
            }
            // If previous call intercepted, do not proxy again.
            var target = invocation.ReturnValue as IProxyTargetAccessor;
            if ((target != null) && (target.HasInterceptor<ServiceClientInterceptor>()))
            {
                // Interceptor already intercepted, do not recreate proxy.
                return;
            }
            if (invocation.Method.ReturnType.IsClass)
            {
                // A class proxy intercepts only virtual members of the returned client.
                // Non-virtual calls reach the target unrecorded.
                invocation.ReturnValue = _proxyGenerator.CreateClassProxyWithTarget(invocation.Method.ReturnType, invocation.ReturnValue, new ServiceClientInterceptor());
                return;
            }
            if (invocation.Method.ReturnType.IsInterface)
            {
                // An interface proxy forwards every interface member to the original client
                // through ServiceClientInterceptor.
                invocation.ReturnValue = _proxyGenerator.CreateInterfaceProxyWithTargetInterface(invocation.Method.ReturnType, invocation.ReturnValue, new ServiceClientInterceptor());
            }
        }
    }
}
