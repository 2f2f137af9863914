/*
 * A recursive-descent reader over one string. Parse makes a parser, reads one value, skips
 * trailing whitespace and rejects any leftover text. ParseValue dispatches on the first non-space
 * character to ParseObject, ParseArray or ParseString, or else to literal words and numbers;
 * objects and arrays call ParseValue again for each member. Every step shares the cursor _position
 * and leaves it just past what it consumed. Error reports that cursor, so several paths step back
 * one character first to point at the offending one.
 */
using System.Globalization;
using System.Text;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// Reads JSON text into a JObject: objects, arrays, strings with escapes, numbers in invariant
	/// culture (and the NaN, Infinity and -Infinity that float.ToString writes), true, false and
	/// null. Anything else throws JSerializerException with the position.
	/// </summary>
	internal class JParser
	{
		readonly string _text;
		/// <summary>
		/// Index of the next unread character.
		/// </summary>
		int _position;

		JParser(string text)
		{
			_text = text;
		}

		public static JObject Parse(string text)
		{
			if (text == null)
				throw new JSerializerException("JSON text is null.");

			JParser parser = new JParser(text);
			JObject value = parser.ParseValue();
			parser.SkipWhitespace();

			// Only whitespace may follow the value: for "1 2", ParseValue stops at 1, whitespace
			// moves the cursor to 2, and 2 < 3 throws.
			if (parser._position < text.Length)
				throw parser.Error("unexpected text after the value");

			return value;
		}

		JObject ParseValue()
		{
			SkipWhitespace();

			if (_position >= _text.Length)
				throw Error("unexpected end of text");

			char c = _text[_position];

			switch (c)
			{
				case '{':
					return ParseObject();
				case '[':
					return ParseArray();
				case '"':
					return JObject.CreateString(ParseString());
			}

			// Words are matched by prefix only, so in "nullx" "null" matches and the caller
			// rejects the 'x'. They are tried before numbers, so "-Infinity" is a word while "-1"
			// falls through to ParseNumber.
			if (TryWord("true"))
				return JObject.CreateBool(true);
			if (TryWord("false"))
				return JObject.CreateBool(false);
			if (TryWord("null"))
				return new JObject();
			if (TryWord("NaN") || TryWord("Infinity") || TryWord("-Infinity"))
				return JObject.CreateNumber(_text.Substring(_start, _position - _start));

			if (c == '-' || (c >= '0' && c <= '9'))
				return ParseNumber();

			throw Error("unexpected character '" + c + "'");
		}

		JObject ParseObject()
		{
			JObject result = JObject.CreateObject();
			// Steps over the '{' that ParseValue saw. A comma before '}' is rejected because the
			// loop then expects a field name.
			_position++;
			SkipWhitespace();

			if (Peek() == '}')
			{
				_position++;
				return result;
			}

			while (true)
			{
				SkipWhitespace();
				if (Peek() != '"')
					throw Error("expected a field name");

				string name = ParseString();

				SkipWhitespace();
				if (Peek() != ':')
					throw Error("expected ':'");
				_position++;

				// Duplicate names are all kept in order; GetField later returns the first.
				result.AddField(name, ParseValue());

				SkipWhitespace();
				char c = Peek();
				// The separator is consumed before it is checked; on anything else the cursor
				// steps back so the error points at that character. At end of text Peek gives
				// '\0', which also ends up here.
				_position++;

				if (c == ',')
					continue;
				if (c == '}')
					return result;

				_position--;
				throw Error("expected ',' or '}'");
			}
		}

		JObject ParseArray()
		{
			JObject result = JObject.CreateArray();
			_position++;
			SkipWhitespace();

			if (Peek() == ']')
			{
				_position++;
				return result;
			}

			while (true)
			{
				result.AddElement(ParseValue());

				SkipWhitespace();
				char c = Peek();
				_position++;

				if (c == ',')
					continue;
				if (c == ']')
					return result;

				_position--;
				throw Error("expected ',' or ']'");
			}
		}

		/// <summary>
		/// Called with the cursor on the opening quote; returns the decoded text with the cursor
		/// just past the closing quote.
		/// </summary>
		string ParseString()
		{
			// Opening quote.
			_position++;
			StringBuilder builder = new StringBuilder();

			while (true)
			{
				if (_position >= _text.Length)
					throw Error("unterminated string");

				char c = _text[_position++];

				if (c == '"')
					return builder.ToString();

				// Raw characters below space must arrive escaped; stepping back makes the error
				// give the character's own position.
				if (c < ' ')
				{
					_position--;
					throw Error("control character in string");
				}

				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}

				if (_position >= _text.Length)
					throw Error("unterminated string");

				char escape = _text[_position++];

				switch (escape)
				{
					case '"': builder.Append('"'); break;
					case '\\': builder.Append('\\'); break;
					case '/': builder.Append('/'); break;
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u':
						int code;
						if (_position + 4 > _text.Length ||
							!int.TryParse(_text.Substring(_position, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Error("bad \\u escape");
						builder.Append((char)code);
						_position += 4;
						break;
					default:
						_position--;
						throw Error("bad escape '\\" + escape + "'");
				}
			}
		}

		// -?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?
		JObject ParseNumber()
		{
			int start = _position;

			if (Peek() == '-')
				_position++;

			// A leading zero takes no more digits, so in "01" only "0" is read and the caller
			// rejects the '1'.
			if (Peek() == '0')
				_position++;
			else if (!SkipDigits())
				throw Error("bad number");

			if (Peek() == '.')
			{
				_position++;
				if (!SkipDigits())
					throw Error("bad number");
			}

			// The exponent sign is optional, but at least one digit must follow: "1e" and "1e+"
			// throw.
			if (Peek() == 'e' || Peek() == 'E')
			{
				_position++;
				if (Peek() == '+' || Peek() == '-')
					_position++;
				if (!SkipDigits())
					throw Error("bad number");
			}

			return JObject.CreateNumber(_text.Substring(start, _position - start));
		}

		bool SkipDigits()
		{
			int start = _position;
			while (_position < _text.Length && _text[_position] >= '0' && _text[_position] <= '9')
				_position++;
			// True only when at least one digit was consumed.
			return _position > start;
		}

		// Start of the last word matched by TryWord.
		int _start;

		bool TryWord(string word)
		{
			if (string.CompareOrdinal(_text, _position, word, 0, word.Length) != 0)
				return false;

			_start = _position;
			_position += word.Length;
			return true;
		}

		char Peek()
		{
			// Lets callers compare without a bounds check; '\0' matches no expected character, so
			// "{" ends with "expected a field name".
			return _position < _text.Length ? _text[_position] : '\0';
		}

		void SkipWhitespace()
		{
			while (_position < _text.Length)
			{
				char c = _text[_position];
				// Only these four characters count as whitespace.
				if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
					break;
				_position++;
			}
		}

		JSerializerException Error(string message)
		{
			return new JSerializerException("Malformed JSON at character " + _position + ": " + message + ".");
		}
	}
}
