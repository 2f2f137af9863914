// Stand-in for Unity's Renderer family, Mesh, MeshFilter and LODGroup (engine, not rebuilt): renderers keep their materials and flags and draw nothing; Mesh keeps real geometry.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material[] sharedMaterials = new Material[0];
		bool _instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}

		// Like Unity, the first read of material(s) replaces the shared materials with copies owned by this renderer.
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					Material[] copies = new Material[sharedMaterials.Length];
					for (int i = 0; i < copies.Length; i++) copies[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
					sharedMaterials = copies;
					_instanced = true;
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = (Material[])value.Clone(); _instanced = true; }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; _instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class LODGroup : Component
	{
		public bool enabled = true;
		internal int forcedLOD = -1;
		/// <summary>
		/// ForceLOD only stores the index in this stub. Unity shows only that level's renderers,
		/// and -1 returns it to choosing by distance.
		/// </summary>
		public void ForceLOD(int index) { forcedLOD = index; }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Vector4[] _tangents = new Vector4[0];
		List<int[]> _subMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = (Vector4[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public int subMeshCount { get { return _subMeshes.Count; } }

		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] s in _subMeshes) all.AddRange(s); return all.ToArray(); }
			// No range check in this stub. Unity refuses triangles whose indices point beyond the
			// vertices, but here they are kept, and RecalculateNormals later indexes past the
			// vertex array.
			set { _subMeshes = new List<int[]> { (int[])value.Clone() }; }
		}

		public int[] GetTriangles(int submesh) { return (int[])_subMeshes[submesh].Clone(); }
		public void SetTriangles(int[] triangles, int submesh)
		{
			while (_subMeshes.Count <= submesh) _subMeshes.Add(new int[0]);
			_subMeshes[submesh] = (int[])triangles.Clone();
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
				n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		public void Optimize() { }
	}
}
