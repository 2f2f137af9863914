/*
 * Lets bool, int and float values and Transform, Rigidbody and Collider components call
 * Serialize() directly, each forwarding to JSerializer.Serialize. It also lets a JObject fill an
 * existing component through DeserializeInto.
 */
using UnityEngine;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// The .Serialize() shorthand for JSerializer.Serialize, and DeserializeInto on the data.
	/// </summary>
	public static class ExtensionMethods
	{
		public static JObject Serialize(this bool value)
		{
			return JSerializer.Serialize(value);
		}

		public static JObject Serialize(this int value)
		{
			return JSerializer.Serialize(value);
		}

		public static JObject Serialize(this float value)
		{
			return JSerializer.Serialize(value);
		}

		public static JObject Serialize(this Transform transform)
		{
			return JSerializer.Serialize(transform);
		}

		public static JObject Serialize(this Rigidbody rigidbody)
		{
			return JSerializer.Serialize(rigidbody);
		}

		/// <summary>
		/// JSerializer picks the serializer by the instance's runtime type, so a BoxCollider passed
		/// here still gets BoxColliderSerializer.
		/// </summary>
		public static JObject Serialize(this Collider collider)
		{
			return JSerializer.Serialize(collider);
		}

		public static void DeserializeInto(this JObject data, object instance)
		{
			JSerializer.DeserializeInto(data, instance);
		}
	}
}
