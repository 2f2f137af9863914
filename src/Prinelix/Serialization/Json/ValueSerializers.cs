/*
 * Converts bool, int, float, string, enum, Vector3 and Quaternion values to and from JObjects.
 * Each class takes and returns object, so JSerializer can keep them in one type-keyed table.
 * Serialize casts the instance to its type and builds the JSON value; Deserialize reads it back
 * through JObject.GetValue, which throws JSerializerException on a JSON type mismatch. Vectors and
 * quaternions become objects with one number field per component.
 */
using System;

using UnityEngine;

namespace Prinelix.Serialization.Json
{
	public class BoolSerializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			return JObject.CreateBool((bool)instance);
		}

		public object Deserialize(JObject data)
		{
			return data.GetValue<bool>();
		}
	}

	public class IntSerializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			return JObject.CreateNumber((int)instance);
		}

		public object Deserialize(JObject data)
		{
			return data.GetValue<int>();
		}
	}

	public class FloatSerializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			// CreateNumber writes the float with the "R" format, so parsing the text back gives
			// the same float.
			return JObject.CreateNumber((float)instance);
		}

		public object Deserialize(JObject data)
		{
			return data.GetValue<float>();
		}
	}

	public class StringSerializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			// A null string becomes a NULL value, which GetValue<string> reads back as null.
			return JObject.CreateString((string)instance);
		}

		public object Deserialize(JObject data)
		{
			return data.GetValue<string>();
		}
	}

	/// <summary>
	/// An enum is written as its name, so saved data survives reordering of the members.
	/// </summary>
	public class EnumSerializer : ISerializer
	{
		readonly Type _type;

		public EnumSerializer(Type type)
		{
			_type = type;
		}

		public JObject Serialize(object instance)
		{
			// ToString on an enum gives the member name; a value with no named member gives its
			// number, which Enum.Parse also accepts.
			return JObject.CreateString(instance.ToString());
		}

		public object Deserialize(JObject data)
		{
			string name = data.GetValue<string>();

			try
			{
				// This overload of Enum.Parse is case-sensitive, so a name in different letter
				// case is rejected.
				return Enum.Parse(_type, name);
			}
			catch (ArgumentException)
			{
				throw new JSerializerException("JSerializer: '" + name + "' is not a " + _type.Name + ".");
			}
		}
	}

	public class Vector3Serializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			Vector3 vector = (Vector3)instance;
			JObject data = new JObject();
			data.AddField("x", JObject.CreateNumber(vector.x));
			data.AddField("y", JObject.CreateNumber(vector.y));
			data.AddField("z", JObject.CreateNumber(vector.z));
			return data;
		}

		public object Deserialize(JObject data)
		{
			// An integer-looking number such as 1 still reads as the float 1.
			return new Vector3(
				data.GetField("x").GetValue<float>(),
				data.GetField("y").GetValue<float>(),
				data.GetField("z").GetValue<float>());
		}
	}

	public class QuaternionSerializer : ISerializer
	{
		public JObject Serialize(object instance)
		{
			Quaternion quaternion = (Quaternion)instance;
			JObject data = new JObject();
			data.AddField("x", JObject.CreateNumber(quaternion.x));
			data.AddField("y", JObject.CreateNumber(quaternion.y));
			data.AddField("z", JObject.CreateNumber(quaternion.z));
			data.AddField("w", JObject.CreateNumber(quaternion.w));
			return data;
		}

		public object Deserialize(JObject data)
		{
			// The four components are used as stored, with no normalization.
			return new Quaternion(
				data.GetField("x").GetValue<float>(),
				data.GetField("y").GetValue<float>(),
				data.GetField("z").GetValue<float>(),
				data.GetField("w").GetValue<float>());
		}
	}
}
