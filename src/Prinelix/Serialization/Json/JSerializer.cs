using System;
using System.Collections.Generic;

using UnityEngine;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// Turns values and components into JObjects and back. Values go through an ISerializer chosen
	/// by their exact type (enums share one per enum type); components go through the
	/// IComponentSerializer of their type or of the nearest base type that has one, so a
	/// MeshCollider is written as a Collider.
	/// </summary>
	public static class JSerializer
	{
		static readonly Dictionary<Type, ISerializer> _serializers = new Dictionary<Type, ISerializer>
		{
			{ typeof(bool), new BoolSerializer() },
			{ typeof(int), new IntSerializer() },
			{ typeof(float), new FloatSerializer() },
			{ typeof(string), new StringSerializer() },
			{ typeof(Vector3), new Vector3Serializer() },
			{ typeof(Quaternion), new QuaternionSerializer() }
		};

		static readonly Dictionary<Type, IComponentSerializer> _componentSerializers = new Dictionary<Type, IComponentSerializer>
		{
			{ typeof(Transform), new TransformSerializer() },
			{ typeof(Rigidbody), new RigidbodySerializer() },
			{ typeof(Collider), new ColliderSerializer() },
			{ typeof(BoxCollider), new BoxColliderSerializer() },
			{ typeof(SphereCollider), new SphereColliderSerializer() },
			{ typeof(CapsuleCollider), new CapsuleColliderSerializer() }
		};

		/// <summary>
		/// A null instance gives a NULL JObject.
		/// </summary>
		public static JObject Serialize(object instance)
		{
			if (instance == null)
				return new JObject();

			if (instance is Component)
				return GetComponentSerializer(instance.GetType()).Serialize((Component)instance);

			return GetSerializer(instance.GetType()).Serialize(instance);
		}

		public static T Deserialize<T>(JObject data)
		{
			return (T)GetSerializer(typeof(T)).Deserialize(data);
		}

		/// <summary>
		/// Fills an existing component from its data.
		/// </summary>
		public static void DeserializeInto(JObject data, object instance)
		{
			if (!(instance is Component))
				throw new JSerializerException("JSerializer.DeserializeInto: no serializer fills a " + instance.GetType().Name + ".");

			GetComponentSerializer(instance.GetType()).Deserialize(data, (Component)instance);
		}

		static ISerializer GetSerializer(Type type)
		{
			ISerializer serializer;

			if (_serializers.TryGetValue(type, out serializer))
				return serializer;

			if (type.IsEnum)
			{
				serializer = new EnumSerializer(type);
				_serializers.Add(type, serializer);
				return serializer;
			}

			throw new JSerializerException("JSerializer: no serializer for " + type.Name + ".");
		}

		static IComponentSerializer GetComponentSerializer(Type type)
		{
			IComponentSerializer serializer;

			for (Type current = type; current != null; current = current.BaseType)
			{
				if (_componentSerializers.TryGetValue(current, out serializer))
					return serializer;
			}

			throw new JSerializerException("JSerializer: no serializer for " + type.Name + ".");
		}
	}
}
