using System;

namespace Prinelix.Reflection
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// Determines whether [is j native] [the specified type].
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns><c>true</c> if [is j native] [the specified type]; otherwise, <c>false</c>.</returns>
		public static bool IsJNative(this Type type)
		{
		    // Strings and decimals count together with primitives and enums, even though neither
		    // is a primitive type.
		    return
		        type.IsPrimitive ||
		        type.IsEnum || 
		        type == typeof(String) ||
		        type == typeof(Decimal);
		}
		
		/// <summary>
		/// Determines whether [is nullable] [the specified type].
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns><c>true</c> if [is nullable] [the specified type]; otherwise, <c>false</c>.</returns>
		public static bool IsNullable(this Type type)
		{
		    return
		        type.IsGenericType &&
		        type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}
		
		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <param name="type">The type.</param>
		public static Object GetDefaultValue(this Type type)
		{
		    // Value types get their zeroed instance, such as 0 or false; reference types and
		    // strings get null.
		    return
		        type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}
}
