using System;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// Thrown on malformed JSON text, on a value read as a type it doesn't hold, and on a type that
	/// has no serializer.
	/// </summary>
	public class JSerializerException : Exception
	{
		public JSerializerException(string message) : base(message)
		{
		}
	}
}
