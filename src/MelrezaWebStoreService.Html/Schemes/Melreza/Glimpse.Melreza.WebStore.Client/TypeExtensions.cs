using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace Melreza
{
    /// <summary>
    /// Provides extensions methods and helper methods for <see cref="System.Type"/> class.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets the numeric type of the specified <see cref="System.Type"/>.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Numeric type, otherwise <c>null</c>.</returns>
        public static Type GetNumericType(Type type)
        {
            bool isNullable;
            // The nullability flag is discarded, so int? and int both return int.
            return GetNumericType(type, out isNullable);
        }

        /// <summary>
        /// Gets the numeric type and returns if it is considered as Nullable (Ex: <c>typeof(Nullable&lt;int&gt;)</c>.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="isNullable">Whether the class is nullable or not.</param>
        /// <returns>Numeric type, otherwise <c>null</c>.</returns>
        public static Type GetNumericType(Type type, out bool isNullable)
        {
            isNullable = false;
            // Nullable<int> returns int with isNullable true. Nullable<bool> returns null, but
            // isNullable stays true. A null type throws NullReferenceException.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
            {
                isNullable = true;
                type = type.GetGenericArguments()[0];
            }
            // Matching is exact, so bool, char and enums are not numeric even when they have a
            // numeric underlying type.
            if (!_numericTypes.Contains(type))
            {
                return null;
            }
            return type;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Type" /> is a floating nummeric type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Type" /> is a floating numeric type; otherwise, <c>false</c>.</returns>
        public static bool IsFloatingType(Type type)
        {
            // Nullable<double> returns false here. Unwrap it with GetNumericType first.
            if (_floatingNumericTypes.Contains(type))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static field initializers run before first use of the type, so the methods above can
        /// rely on these arrays even though they are declared later.
        /// </summary>
        private static readonly Type[] _numericTypes = new Type[]
            {
                typeof(byte),
                typeof(sbyte),
                typeof(short),
                typeof(ushort),
                typeof(int),
                typeof(uint),
                typeof(long),
                typeof(ulong),
                typeof(float),
                typeof(double),
                typeof(decimal)
            };

        private static readonly Type[] _floatingNumericTypes = new Type[]
            {
                typeof(float),
                typeof(double),
                typeof(decimal)
            };

        /// <summary>
        /// Gets the default value of the specified <see cref="Type"/>.
        /// </summary>
        /// <param name="type">Type to get default value of.</param>
        /// <returns>Default value of the specified Type.</returns>
        public static object GetDefaultValue(this Type type)
        {
            if (type.IsValueType == true)
            {
                // This gives the zeroed value, for example 0 for int. For a Nullable<T>, the boxed
                // result is null.
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Gets the generic method from an expression tree of the specified delegate type.
        /// </summary>
        /// <typeparam name="T">The type of original expression.</typeparam>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="action">The action expression with the method name and parameters.</param>
        /// <returns>The method info.</returns>
        public static MethodInfo GetMethod<T>(this Type type, Expression<Action<T>> action)
        {
            // The method comes from the expression body alone. The type argument only selects this
            // extension, so the result may be declared on another type.
            return type.GetMethod(action as LambdaExpression);
        }

        /// <summary>
        /// Gets the generic method from an expression tree of the specified delegate type.
        /// </summary>
        /// <typeparam name="TReturn">The generic type returned by func.</typeparam>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="func">The func expression with the method name and parameters.</param>
        /// <returns>The method info.</returns>
        public static MethodInfo GetMethod<TReturn>(this Type type, Expression<Func<TReturn>> func)
        {
            return type.GetMethod(func as LambdaExpression);
        }

        /// <summary>
        /// Gets the generic method from an expression tree of the specified delegate type.
        /// </summary>
        /// <typeparam name="T">The type of original expression.</typeparam>
        /// <typeparam name="TReturn">The generic type returned by func.</typeparam>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="func">The func expression with the method name and parameters.</param>
        /// <returns>The method info.</returns>
        public static MethodInfo GetMethod<T, TReturn>(this Type type, Expression<Func<T, TReturn>> func)
        {
            return type.GetMethod(func as LambdaExpression);
        }

        /// <summary>
        /// Gets the method from an expression tree of the specified delegate type.
        /// </summary>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="lambda">A lambda expression containing a method call.</param>
        /// <returns>The method info.</returns>
        public static MethodInfo GetMethod(this Type type, LambdaExpression lambda)
        {
            // The body must be a method call such as o => o.Resolve<Object>(false), or the cast
            // throws InvalidCastException. For a generic call the closed method is returned, which
            // is why callers take GetGenericMethodDefinition. The expression is never compiled or
            // run.
            return ((MethodCallExpression)lambda.Body).Method;
        }

        /// <summary>
        /// Gets the generic property from an expression tree of the specified delegate type.
        /// </summary>
        /// <typeparam name="T">The type of original expression.</typeparam>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="func">The func expression with the property name and type.</param>
        /// <returns>The property info.</returns>
        public static PropertyInfo GetProperty<T, TProperty>(this Type type, Expression<Func<T, TProperty>> func)
        {
            return type.GetProperty(func as LambdaExpression);
        }

        /// <summary>
        /// Gets the property from an expression tree of the specified delegate type.
        /// </summary>
        /// <param name="type">The type to get the method on.</param>
        /// <param name="lambda">A lambda expression containing a method call.</param>
        /// <returns>The property info.</returns>
        public static PropertyInfo GetProperty(this Type type, LambdaExpression lambda)
        {
            // The body must be a property access such as x => x.Name. A field access fails the
            // PropertyInfo cast. A value-type property returned as object is wrapped in a Convert
            // node and fails the MemberExpression cast.
            return ((PropertyInfo)((MemberExpression)lambda.Body).Member);
        }
    }
}
