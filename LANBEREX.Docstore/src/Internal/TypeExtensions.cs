using System;
using System.Reflection;

namespace LANBEREX.Docstore.Internal
{
    /// <summary>
    /// Type utilities
    /// </summary>
    internal static class TypeExtensions
    {
        /// <summary>
        /// Determines whether this instance is assignable to generic type.
        /// </summary>
        /// <param name="givenType">Type of the given type.</param>
        /// <param name="genericType">Type of the generic.</param>
        /// <returns>
        ///   <c>true</c> if the specified given type is generic type; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAssignableToGenericType(this Type givenType, Type genericType)
        {
            // Generic interfaces are checked first, then the type itself, then its base classes,
            // one at a time through the recursion.
            var interfaceTypes = givenType.GetTypeInfo().ImplementedInterfaces;

            foreach (var it in interfaceTypes)
            {
                if (it.GetTypeInfo().IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.GetTypeInfo().IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            var baseType = givenType.GetTypeInfo().BaseType;
            if (baseType == null) 
                return false;

            return IsAssignableToGenericType(baseType, genericType);
        }



        /// <summary>
        /// Determines whether [is sub class or same type as] [the specified parent class].
        /// </summary>
        /// <param name="givenType">Type of the given type.</param>
        /// <param name="parentClass">The parent class.</param>
        /// <returns>
        ///   <c>true</c> if [is sub class or same type as] [the specified parent class]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSubClassOrSameTypeAs(this Type givenType, Type parentClass)
        {
            return (givenType == parentClass || givenType.GetTypeInfo().IsSubclassOf(parentClass));
        }

       public static bool IsNullableType(this Type type)
        {
            // Example: int? gives true, while int and string give false.
            return type.GetTypeInfo().IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }
    }
}
