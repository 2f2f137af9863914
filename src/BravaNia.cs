using UnityEngine;

public static class BravaNia
{
	#region Destroys
	/// <summary>
	/// Destroys the specified component.
	/// </summary>
	/// <param name="component">The component.</param>
	public static void Destroy<T>( T component ) where T : Object
	{
		if ( component )
		{
			Object.Destroy( component );
			// Only the local parameter is cleared; the caller's reference still points at the
			// destroyed object.
			component 		= null;
		}
		else
		{
			Debug.LogWarning("BravaNia::Destroy(): Object was marked to destroy but was null." );
		}
	}

	/// <summary>
	/// Destroys all components in the specified type.
	/// </summary>
	/// <param name="components">The components.</param>
	public static void DestroyAll<T>( T[] components ) where T : Object
	{
		for ( int i = 0; i < components.Length; ++i )
		{
			// A null or already destroyed entry logs a warning and the loop carries on.
			Destroy<T>( components[i] );
		}
	}

	/// <summary>
	/// Destroys the immediate.
	/// </summary>
	/// <param name="component">The component.</param>
	/// <param name="sceneObjects">if set to <c>true</c> [scene objects].</param>
	public static void DestroyImmediate<T>( T component, bool sceneObjects = false ) where T : Object
	{
		if ( component )
		{
			// Passing true allows permanent asset deletion, not only scene objects.
			Object.DestroyImmediate( component, sceneObjects );
			component		= null;
		}
		else
		{
			Debug.LogWarning( "BravaNia::DestroyImmediate(): Object was marked to destroy but was null." );
		}
	}

	/// <summary>
	/// Destroys all immediate.
	/// </summary>
	/// <param name="components">The components.</param>
	/// <param name="sceneObjects">if set to <c>true</c> [scene objects].</param>
	public static void DestroyAllImmediate<T>( T[] components, bool sceneObjects = false ) where T : Object
	{
		for ( int i = 0; i < components.Length; ++i )
		{
			DestroyImmediate<T>( components[i], sceneObjects );
		}
	}
	#endregion
}
