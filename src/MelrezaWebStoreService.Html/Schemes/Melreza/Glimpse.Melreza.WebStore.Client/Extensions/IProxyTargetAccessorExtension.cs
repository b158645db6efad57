using System;
using System.Linq;
using Castle.DynamicProxy;

namespace Glimpse.Melreza.WebStore.Client.Extensions
{
    /// <summary>
    /// Defines extension methods defined for <see cref="IProxyTargetAccessor"/>.
    /// </summary>
    public static class IProxyTargetAccessorExtension
    {
        /// <summary>
        /// Determines whether the interceptor is registered in current <paramref name="target"/>.
        /// </summary>
        /// <typeparam name="TInterceptor">The type of the interceptor.</typeparam>
        /// <param name="target">The target which is accessible by this chain.</param>
        /// <returns><c>true</c> if contains the specified interceptor; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException"/>
        public static bool HasInterceptor<TInterceptor>(this IProxyTargetAccessor target) where TInterceptor : IInterceptor
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // This matches by assignability, so a subclass of TInterceptor also counts. Callers
            // rely on it to avoid wrapping an already intercepted proxy a second time.
            return target.GetInterceptors().Any(o => typeof(TInterceptor).IsAssignableFrom(o.GetType()));
        }
    }
}
