using UnityEngine;

/// <summary>
/// Turns a mesh inside out: every normal is negated and every triangle's winding is reversed, so
/// the faces show from the other side. Applying it twice restores the mesh.
/// </summary>
public static class ReverseNormals
{
	public static void Reverse(Mesh mesh)
	{
		Vector3[] normals = mesh.normals;
		for (int i = 0; i < normals.Length; i++)
			normals[i] = -normals[i];
		mesh.normals = normals;

		for (int m = 0; m < mesh.subMeshCount; m++)
		{
			int[] triangles = mesh.GetTriangles(m);
			for (int i = 0; i < triangles.Length; i += 3)
			{
				int first = triangles[i];
				triangles[i] = triangles[i + 1];
				triangles[i + 1] = first;
			}
			mesh.SetTriangles(triangles, m);
		}
	}
}
