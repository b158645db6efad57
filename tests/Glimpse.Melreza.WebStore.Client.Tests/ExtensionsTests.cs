/*
 * Checks the extension helpers used by the inspector: finding the closed form of an open generic
 * interface or base type, detecting a ToString of a type's own, asking a Castle DynamicProxy proxy
 * which interceptors it carries, and the type and expression helpers under the Melreza alias. Each
 * test calls static helpers and builds its own proxy, so none depends on shared state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Castle.DynamicProxy;
using Glimpse.Melreza.WebStore.Client.Extensions;
using Glimpse.Melreza.WebStore.Client.Inspector.Core;
using Melreza.WebStore.Client;
using Xunit;
using MelrezaTypeExtensions = Melreza.TypeExtensions;

namespace Glimpse.Melreza.WebStore.Client.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void TypeExtensionsFindOpenGenericImplementationsAndCustomToString()
        {
            // List<int> yields IEnumerable<int> and ObservableCollection<int> yields
            // Collection<int>, so both implemented interfaces and base classes are searched.
            Assert.Equal(typeof(IEnumerable<int>), typeof(List<int>).GetOpenGenericTypeImplementation(typeof(IEnumerable<>)));
            Assert.Equal(typeof(Collection<int>), typeof(ObservableCollection<int>).GetOpenGenericTypeImplementation(typeof(Collection<>)));
            Assert.Null(((Type)null).GetOpenGenericTypeImplementation(typeof(IEnumerable<>)));
            // A null type, or a closed generic passed where an open one is expected, gives null
            // rather than an exception.
            Assert.Null(typeof(List<int>).GetOpenGenericTypeImplementation(typeof(IEnumerable<int>)));
            Assert.True(typeof(int).HasCustomToStringMethod());
            // The test class declares no ToString, so it is expected to report none of its own.
            Assert.False(typeof(ExtensionsTests).HasCustomToStringMethod());
        }

        [Fact]
        public void HasInterceptorTellsTheProxysInterceptors()
        {
            // The proxy wraps a real ServiceClientFactory behind its interface with one
            // interceptor; the cast holds because Castle interface proxies implement
            // IProxyTargetAccessor.
            var proxy = (IProxyTargetAccessor)new ProxyGenerator().CreateInterfaceProxyWithTargetInterface<IServiceClientFactory>(new ServiceClientFactory(), new ServiceClientFactoryInterceptor());

            Assert.True(proxy.HasInterceptor<ServiceClientFactoryInterceptor>());
            Assert.False(proxy.HasInterceptor<ServiceClientInterceptor>());
            Assert.Throws<ArgumentNullException>(() => ((IProxyTargetAccessor)null).HasInterceptor<ServiceClientInterceptor>());
        }

        [Fact]
        public void MelrezaTypeExtensionsReadTypesAndExpressions()
        {
            bool isNullable;
            // int? unwraps to int and sets isNullable; the overload without the out flag gives
            // null for a non-numeric type such as string.
            Assert.Equal(typeof(int), MelrezaTypeExtensions.GetNumericType(typeof(int?), out isNullable));
            Assert.True(isNullable);
            Assert.Null(MelrezaTypeExtensions.GetNumericType(typeof(string)));
            Assert.True(MelrezaTypeExtensions.IsFloatingType(typeof(decimal)));
            Assert.False(MelrezaTypeExtensions.IsFloatingType(typeof(int)));
            Assert.Equal(0, MelrezaTypeExtensions.GetDefaultValue(typeof(int)));
            Assert.Null(MelrezaTypeExtensions.GetDefaultValue(typeof(string)));
            // GetMethod and GetProperty read the member out of the lambda body, giving the same
            // MethodInfo and PropertyInfo as plain reflection.
            Assert.Equal(typeof(IServiceClientFactory).GetMethod("CreateStoreServiceClient"), MelrezaTypeExtensions.GetMethod(typeof(IServiceClientFactory), (IServiceClientFactory o) => o.CreateStoreServiceClient()));
            Assert.Equal(typeof(string).GetProperty("Length"), MelrezaTypeExtensions.GetProperty(typeof(string), (string o) => o.Length));
        }
    }
}
