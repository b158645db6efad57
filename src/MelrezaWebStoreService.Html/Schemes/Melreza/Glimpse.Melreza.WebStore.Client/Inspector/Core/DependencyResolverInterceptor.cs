/*
 * Wraps a dependency resolver so that resolving a service client factory, or creating a child
 * resolver, hands back a Castle proxy that carries an inspection interceptor. Intercept lets the
 * real call run first, then checks which method was invoked and may replace the invocation's
 * return value with a proxy around it. A resolved IServiceClientFactory gets a
 * ServiceClientFactoryInterceptor. A child resolver gets another DependencyResolverInterceptor, so
 * the wrapping carries on to resolvers derived from a proxied one. Either replacement is skipped
 * when the returned object already carries the matching interceptor, which stops proxies from
 * stacking.
 */
using System;
using System.Reflection;
using Castle.DynamicProxy;
using Glimpse.Melreza.WebStore.Client.Extensions;
using Melreza;
using Melreza.WebStore.Client;

namespace Glimpse.Melreza.WebStore.Client.Inspector.Core
{
    /// <summary>
    /// Intercept <see cref="IDependencyResolver"/> method calls.
    /// </summary>
    public class DependencyResolverInterceptor : IInterceptor
    {
        /// <summary>
        /// These are open generic definitions taken from expression trees. The Object type argument
        /// and the literal arguments only pick the method, and comparing definitions matches
        /// Resolve and CreateChildResolver for any type argument.
        /// </summary>
        private static readonly MethodInfo _resolveMethodInfo = typeof(IDependencyResolver).GetMethod((IDependencyResolver o) => o.Resolve<Object>(false)).GetGenericMethodDefinition();
        private static readonly MethodInfo _createChildResolver = typeof(IDependencyResolver).GetMethod((IDependencyResolver o) => o.CreateChildResolver<Object>(o, false)).GetGenericMethodDefinition();
        /// <summary>
        /// A single shared generator lets Castle cache and reuse the proxy types it builds for each
        /// interface.
        /// </summary>
        private static readonly ProxyGenerator _proxyGenerator = new ProxyGenerator();

        /// <summary>
        /// Intercepts any invocation to load the intercept methods.
        /// </summary>
        /// <param name="invocation">Invocation instance to collect informations about intercepted methods.</param>
        public void Intercept(IInvocation invocation)
        {
            // The real call has to run first, because both handlers inspect and replace the
            // ReturnValue it produces.
            invocation.Proceed();
            // At most one handler changes ReturnValue, since each accepts a different method
            // definition.
            InterceptResolveMethod(invocation);
            InterceptCreateChildResolverMethod(invocation);
        }

        private void InterceptResolveMethod(IInvocation invocation)
        {
            // This check must come first, because GetGenericMethodDefinition throws on a
            // non-generic method.
            if (!invocation.Method.IsGenericMethod)
            {
                return;
            }
            if (invocation.Method.GetGenericMethodDefinition() != _resolveMethodInfo)
            {
                return;
            }
            // IDependencyResolver provides access to IServiceClientFactory interface
            if (!typeof(IServiceClientFactory).IsAssignableFrom(invocation.Method.ReturnType))
            {
                return;
            }
            var target = invocation.ReturnValue as IProxyTargetAccessor;
            if ((target != null) && (target.HasInterceptor<ServiceClientFactoryInterceptor>()))
            {
                // Interceptor already intercepted, do not recreate proxy.
                return;
            }
            // The proxy implements the declared return type and forwards to the real factory, so
            // callers receive an object of the type they asked for.
            invocation.ReturnValue = _proxyGenerator.CreateInterfaceProxyWithTargetInterface(invocation.Method.ReturnType, invocation.ReturnValue, new ServiceClientFactoryInterceptor());
        }

        private void InterceptCreateChildResolverMethod(IInvocation invocation)
        {
            if (!invocation.Method.IsGenericMethod || (invocation.Method.GetGenericMethodDefinition() != _createChildResolver))
            {
                return;
            }
            if (!typeof(IDependencyResolver).IsAssignableFrom(invocation.Method.ReturnType))
            {
                return;
            }
            var target = invocation.ReturnValue as IProxyTargetAccessor;
            if ((target != null) && (target.HasInterceptor<DependencyResolverInterceptor>()))
            {
                // Interceptor already intercepted, do not recreate proxy.
                return;
            }
            var dependencyResolverProxy = (IDependencyResolver)_proxyGenerator.CreateInterfaceProxyWithTargetInterface(invocation.Method.ReturnType, invocation.ReturnValue, new DependencyResolverInterceptor());
            // The factory returns the proxy itself, so a request served by it yields the wrapped
            // child resolver. This call also passes through the proxy, but neither handler matches
            // RegisterFactory, so it only proceeds.
            dependencyResolverProxy.RegisterFactory(c => dependencyResolverProxy);
            invocation.ReturnValue = dependencyResolverProxy;
        }
    }
}
