using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// One JSON value: null, a string, a number, a bool, an object (named fields in the order they
	/// were added) or an array. Parsed from text with new JObject(json) and written back with
	/// ToString(), which the parser reads again.
	/// </summary>
	public class JObject
	{
		public enum FieldType
		{
			NULL,
			STRING,
			NUMBER,
			BOOL,
			OBJECT,
			ARRAY
		}

		FieldType _type = FieldType.NULL;

		// A string's text, or a number's text in invariant culture.
		string _value;

		bool _bool;

		// Field names of an object; null for an array.
		List<string> _keys;

		// Field values of an object, or the elements of an array.
		List<JObject> _children;

		/// <summary>
		/// An empty value of type NULL. Adding a field makes it an object.
		/// </summary>
		public JObject()
		{
		}

		/// <summary>
		/// Parses JSON text. Text that is not well-formed JSON gives a value of type NULL.
		/// </summary>
		public JObject(string json)
		{
			JObject parsed;

			try
			{
				parsed = JParser.Parse(json);
			}
			catch (JSerializerException exception)
			{
				Debug.LogWarning("JObject: " + exception.Message);
				return;
			}

			_type = parsed._type;
			_value = parsed._value;
			_bool = parsed._bool;
			_keys = parsed._keys;
			_children = parsed._children;
		}

		public FieldType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// The field values of an object, or the elements of an array, in order; null for any other
		/// type.
		/// </summary>
		public List<JObject> Children
		{
			get { return (_type == FieldType.OBJECT || _type == FieldType.ARRAY) ? _children : null; }
		}

		public bool IsNull()
		{
			return _type == FieldType.NULL;
		}

		/// <summary>
		/// Appends a named field. A NULL value becomes an empty object first; a null argument is
		/// stored as a NULL value.
		/// </summary>
		public void AddField(string name, JObject value)
		{
			if (_type == FieldType.NULL)
			{
				_type = FieldType.OBJECT;
				_keys = new List<string>();
				_children = new List<JObject>();
			}

			_keys.Add(name);
			_children.Add(value ?? new JObject());
		}

		/// <summary>
		/// The first field of that name, or null when there is none (or this is not an object).
		/// </summary>
		public JObject GetField(string name)
		{
			if (_type != FieldType.OBJECT)
				return null;

			int index = _keys.IndexOf(name);
			return index < 0 ? null : _children[index];
		}

		/// <summary>
		/// Reads the value as string, bool, int or float. A value of another JSON type throws
		/// JSerializerException; NULL reads as a null string.
		/// </summary>
		public T GetValue<T>()
		{
			Type type = typeof(T);
			object value;

			if (type == typeof(string))
			{
				if (_type == FieldType.STRING)
					value = _value;
				else if (_type == FieldType.NULL)
					value = null;
				else
					throw Mismatch(type);
			}
			else if (type == typeof(bool))
			{
				if (_type != FieldType.BOOL)
					throw Mismatch(type);
				value = _bool;
			}
			else if (type == typeof(int))
			{
				if (_type != FieldType.NUMBER)
					throw Mismatch(type);
				double number = double.Parse(_value, NumberStyles.Float, CultureInfo.InvariantCulture);
				if (number != Math.Floor(number) || number < int.MinValue || number > int.MaxValue)
					throw Mismatch(type);
				value = (int)number;
			}
			else if (type == typeof(float))
			{
				if (_type != FieldType.NUMBER)
					throw Mismatch(type);
				value = float.Parse(_value, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			else
			{
				throw new JSerializerException("JObject.GetValue: " + type.Name + " is not read by GetValue.");
			}

			return (T)value;
		}

		JSerializerException Mismatch(Type type)
		{
			return new JSerializerException("JObject.GetValue: a " + _type + " value (" + ToString() + ") can't be read as " + type.Name + ".");
		}

		/// <summary>
		/// Presence test: true for any JObject, false for a null reference.
		/// </summary>
		public static implicit operator bool(JObject jObject)
		{
			return (object)jObject != null;
		}

		#region Values
		internal static JObject CreateString(string value)
		{
			if (value == null)
				return new JObject();
			return new JObject { _type = FieldType.STRING, _value = value };
		}

		internal static JObject CreateNumber(string text)
		{
			return new JObject { _type = FieldType.NUMBER, _value = text };
		}

		internal static JObject CreateNumber(int value)
		{
			return CreateNumber(value.ToString(CultureInfo.InvariantCulture));
		}

		internal static JObject CreateNumber(float value)
		{
			return CreateNumber(value.ToString("R", CultureInfo.InvariantCulture));
		}

		internal static JObject CreateBool(bool value)
		{
			return new JObject { _type = FieldType.BOOL, _bool = value };
		}

		internal static JObject CreateObject()
		{
			return new JObject { _type = FieldType.OBJECT, _keys = new List<string>(), _children = new List<JObject>() };
		}

		internal static JObject CreateArray()
		{
			return new JObject { _type = FieldType.ARRAY, _children = new List<JObject>() };
		}

		internal void AddElement(JObject value)
		{
			_children.Add(value);
		}
		#endregion

		#region Writing
		/// <summary>
		/// Compact JSON text of this value.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Write(builder);
			return builder.ToString();
		}

		void Write(StringBuilder builder)
		{
			switch (_type)
			{
				case FieldType.NULL:
					builder.Append("null");
					break;

				case FieldType.STRING:
					WriteString(builder, _value);
					break;

				case FieldType.NUMBER:
					builder.Append(_value);
					break;

				case FieldType.BOOL:
					builder.Append(_bool ? "true" : "false");
					break;

				case FieldType.OBJECT:
					builder.Append('{');
					for (int i = 0; i < _children.Count; i++)
					{
						if (i > 0)
							builder.Append(',');
						WriteString(builder, _keys[i]);
						builder.Append(':');
						_children[i].Write(builder);
					}
					builder.Append('}');
					break;

				case FieldType.ARRAY:
					builder.Append('[');
					for (int i = 0; i < _children.Count; i++)
					{
						if (i > 0)
							builder.Append(',');
						_children[i].Write(builder);
					}
					builder.Append(']');
					break;
			}
		}

		static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
							builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						else
							builder.Append(c);
						break;
				}
			}
			builder.Append('"');
		}
		#endregion
	}
}
