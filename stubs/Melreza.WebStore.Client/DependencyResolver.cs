// Small working replacement of the Melreza web store's client library (the maker's own, not to be had here):
// the dependency resolver that hands out the store's service client factories.
using System;
using System.Collections.Generic;

namespace Melreza.WebStore.Client
{
    /// <summary>
    /// Resolves the client library's dependencies from the factories registered for them.
    /// </summary>
    public interface IDependencyResolver
    {
        /// <summary>
        /// Resolves a <typeparamref name="T"/>: this resolver's factory, else its parent's.
        /// </summary>
        /// <param name="throwIfMissing">Whether to throw, rather than give <c>default(T)</c>, when no factory is registered.</param>
        T Resolve<T>(bool throwIfMissing);

        /// <summary>
        /// Creates a resolver for <paramref name="owner"/> that falls back to this one.
        /// </summary>
        /// <param name="owner">What the child resolver is made for, such as a request.</param>
        /// <param name="isolated">Whether the child resolver ignores this one's factories.</param>
        IDependencyResolver CreateChildResolver<T>(T owner, bool isolated);

        /// <summary>
        /// Registers the factory of <typeparamref name="T"/>, replacing any before it.
        /// </summary>
        void RegisterFactory<T>(Func<IDependencyResolver, T> factory);
    }

    /// <summary>
    /// Resolves dependencies from registered factories, asking its parent for those it has none of.
    /// </summary>
    public class DependencyResolver : IDependencyResolver
    {
        private readonly Dictionary<Type, Func<IDependencyResolver, object>> _factories = new Dictionary<Type, Func<IDependencyResolver, object>>();
        private readonly IDependencyResolver _parent;

        static DependencyResolver()
        {
            Instance = new DependencyResolver(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyResolver"/> class.
        /// </summary>
        /// <param name="parent">The resolver to fall back to; <c>null</c> for a root resolver.</param>
        public DependencyResolver(IDependencyResolver parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Gets or sets the application's resolver.
        /// </summary>
        public static IDependencyResolver Instance { get; set; }

        /// <summary>
        /// Resolves a <typeparamref name="T"/>: this resolver's factory, else its parent's.
        /// </summary>
        public T Resolve<T>(bool throwIfMissing)
        {
            Func<IDependencyResolver, object> factory;
            if (_factories.TryGetValue(typeof(T), out factory))
            {
                return (T)factory(this);
            }
            if (_parent != null)
            {
                return _parent.Resolve<T>(throwIfMissing);
            }
            if (throwIfMissing)
            {
                throw new InvalidOperationException("No factory is registered for " + typeof(T).FullName + ".");
            }
            return default(T);
        }

        /// <summary>
        /// Creates a resolver for <paramref name="owner"/> that falls back to this one.
        /// </summary>
        public IDependencyResolver CreateChildResolver<T>(T owner, bool isolated)
        {
            return new DependencyResolver(isolated ? null : this);
        }

        /// <summary>
        /// Registers the factory of <typeparamref name="T"/>, replacing any before it.
        /// </summary>
        public void RegisterFactory<T>(Func<IDependencyResolver, T> factory)
        {
            _factories[typeof(T)] = resolver => factory(resolver);
        }
    }
}
