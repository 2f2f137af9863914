// Stand-in for Unity's Material and Shader (engine, not rebuilt): plain, they keep the properties, keywords and globals set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		static readonly HashSet<string> keywords = new HashSet<string>();

		/// <summary>
		/// Any name gives a shader in this stub: it is made on the first request and the same
		/// object comes back after that. Unity's Find returns null for a shader it does not have.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}

		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { globals[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { globals[propertyName] = value; }
		public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public static void WarmupAllShaders() { }

		public static float GetGlobalFloat(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public static Vector4 GetGlobalVector(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public static Color GetGlobalColor(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
		public static Texture GetGlobalTexture(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) ? v as Texture : null; }
		public static bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> keywords = new HashSet<string>();
		public Shader shader;

		Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
			keywords = new HashSet<string>(source.keywords);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public string[] shaderKeywords { get { return new List<string>(keywords).ToArray(); } set { keywords.Clear(); foreach (string k in value) keywords.Add(k); } }

		public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { values[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { values[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { values[propertyName] = value; }
		public void SetMatrix(string propertyName, Matrix4x4 value) { values[propertyName] = value; }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		/// <summary>
		/// Always true in this stub, while Unity's SetPass returns false when the given pass can't
		/// be used.
		/// </summary>
		public bool SetPass(int pass) { return true; }

		public float GetFloat(string propertyName) { object v; return values.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public Vector4 GetVector(string propertyName) { object v; return values.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public Color GetColor(string propertyName) { object v; return values.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
		public Texture GetTexture(string propertyName) { object v; return values.TryGetValue(propertyName, out v) ? v as Texture : null; }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
	}
}
