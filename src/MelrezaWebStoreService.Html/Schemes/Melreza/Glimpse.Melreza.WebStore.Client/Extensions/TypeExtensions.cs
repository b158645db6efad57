using System;
using System.Linq;
using System.Reflection;

namespace Glimpse.Melreza.WebStore.Client.Extensions
{
    /// <summary>
    /// Define extensions methods for <see cref="Type"/>.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets the open generic type implementation of the specified open generic interface.
        /// </summary>
        /// <param name="type">The source type to inspect for open generic type implementation.</param>
        /// <param name="openGenericType">Open generic type.</param>
        public static Type GetOpenGenericTypeImplementation(this Type type, Type openGenericType)
        {
            // Null verification.
            if (type == null || openGenericType == null)
            {
                return null;
            }
            // Value verification: Only handle type definition.
            if (openGenericType.IsGenericTypeDefinition != true)
            {
                // Only open definitions such as IEnumerable<> are accepted. A closed type like
                // IEnumerable<int> returns null.
                return null;
            }
            // Interface verification
            if (openGenericType.IsInterface == true)
            {
                // Handle if the type is the generic interface im expecting.
                if (type.IsInterface && (type.IsGenericType == true))
                {
                    // The inspected type may itself be the interface. For example,
                    // IEnumerable<string> searched for IEnumerable<> returns IEnumerable<string>.
                    if ((type.IsGenericTypeDefinition && (type == openGenericType))
                        || ((type.IsGenericTypeDefinition != true) && (type.GetGenericTypeDefinition() == openGenericType)))
                    {
                        return type;
                    }
                }

                // Browse all interfaces.
                foreach (var interfaceType in type.GetInterfaces())
                {
                    // The first generic match wins. A type implementing the same open interface
                    // twice returns whichever one GetInterfaces lists first.
                    if (interfaceType.IsGenericType == true)
                    {
                        if ((interfaceType.IsGenericTypeDefinition && (interfaceType == openGenericType))
                            || (interfaceType.IsGenericTypeDefinition != true && (interfaceType.GetGenericTypeDefinition() == openGenericType)))
                        {
                            return interfaceType;
                        }
                        else
                        {
                            // A non-matching generic interface is searched through its own
                            // interfaces. For example, from IList<int> this finds
                            // IEnumerable<int>.
                            var result = interfaceType.GetOpenGenericTypeImplementation(openGenericType);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }
                }
                // Base classes are not walked on the interface path, because GetInterfaces already
                // includes interfaces that base types implement.
                return null;
            }
            // Handle if the type is the generic interface im expecting.
            if ((type.IsGenericType == true) && (type.IsGenericTypeDefinition != true))
            {
                var typeDefinition = type.GetGenericTypeDefinition();
                if (typeDefinition == openGenericType)
                {
                    return type;
                }
                else
                {
                    // A closed generic class that is not the wanted definition continues the
                    // search in its base class.
                    type = type.BaseType;
                }
            }
            else
            {
                type = type.BaseType;
            }
            // Base type has not the wanted type, must go deeper in inheritance.
            if (type == openGenericType)
            {
                return type;
            }
            // The recursion ends when BaseType becomes null above object, which returns null
            // through the first check. For example, class Foo : Bar<int> searched for Bar<>
            // returns Bar<int>.
            return type.GetOpenGenericTypeImplementation(openGenericType);
        }

        /// <summary>
        /// This returns true for any public instance method named ToString that is declared below
        /// object, including overloads that take parameters.
        /// </summary>
        public static bool HasCustomToStringMethod(this Type type)
        {
            return type.GetMethods().Where(
                o =>
                    (o.Name == "ToString")
                    && (o.IsStatic != true)
                    && o.IsPublic
                    && (o.DeclaringType != typeof(Object))
                ).Any();
        }
    }
}
