using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using Smooth.Slinq;

namespace Prinelix.Reflection
{
	public static class TypeUtilities
	{
		/// <summary>
		/// Gets the description attributes.
		/// </summary>
		/// <param name="type">The type.</param>
		public static IEnumerable<string>  GetDescriptionAttributes( Type type )
		{
			// Every public static field must have a DescriptionAttribute, or the index into
			// attributes[0] throws.
			return type.GetFields( BindingFlags.Static | BindingFlags.Public )
				.Slinq()
				.Select( field => field.GetCustomAttributes( typeof ( DescriptionAttribute ), false ) )
				.Select( attributes => ( ( DescriptionAttribute ) attributes[0] ).Description )
				.ToList();
		}

		/// <summary>
		/// Gets the description attribute.
		/// </summary>
		/// <param name="enumeration">The enumeration.</param>
		public static string GetDescriptionAttribute( Enum enumeration )
        {
            Type				type				= enumeration.GetType();
            // Works only for defined single values; a combined flag value or undefined value gives
            // a name with no field and a null here.
            FieldInfo			field				= type.GetField( enumeration.ToString() );
            object[]			attributes			= field.GetCustomAttributes( typeof( DescriptionAttribute ), false );
            return ( ( DescriptionAttribute ) attributes[0] ).Description;
        }

		/// <summary>
		/// Gets the enum value from description attribute.
		/// </summary>
		/// <param name="description">The description.</param>
		public static T GetEnumValueFromDescriptionAttribute<T>( string description )
		{
			//If the description is null or empty, we should return the default value
			if(string.IsNullOrEmpty(description))
				return default(T);
			
			Type					type		= typeof( T );
			
			FieldInfo				match		=
					type.GetFields( BindingFlags.Public | BindingFlags.Static )
					.Slinq()
					.Where
					(
							field => 
							{
                                    DescriptionAttribute[] t = ( ( DescriptionAttribute[] )
                                    field.GetCustomAttributes( typeof( DescriptionAttribute ), false ) );
									// Every public static field of T must carry a description,
									// otherwise t[0] throws while searching.
									if ( t[0].Description == description ) { return true; } return false;
							}
					)
					.FirstOrDefault();
			
			if ( match == null )
				return default(T);
			
			// Static fields ignore the object passed to GetValue.
			return ( T ) match.GetValue( type );
		}
	}
}
