// Stand-in for Unity's TerrainData (engine, not rebuilt): a real heightmap (normalised heights[y, x] scaled by size.y) with sampling, interpolation, normals and steepness.
namespace UnityEngine
{
	public class TerrainData : Object
	{
		int _resolution = 33;
		float[,] _heights = new float[33, 33];
		public Vector3 size = new Vector3(1000f, 600f, 1000f);

		public int heightmapResolution
		{
			get { return _resolution; }
			// Unity rounds this to a power of two plus one between 33 and 4097; this stub keeps
			// any value of at least 2.
			set { _resolution = Mathf.Max(value, 2); _heights = new float[_resolution, _resolution]; }
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			int h = Mathf.Min(heights.GetLength(0), _resolution - yBase), w = Mathf.Min(heights.GetLength(1), _resolution - xBase);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					_heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float GetHeight(int x, int y)
		{
			x = Mathf.Clamp(x, 0, _resolution - 1);
			y = Mathf.Clamp(y, 0, _resolution - 1);
			return _heights[y, x] * size.y;
		}

		public float GetInterpolatedHeight(float x, float y)
		{
			float fx = Mathf.Clamp01(x) * (_resolution - 1), fy = Mathf.Clamp01(y) * (_resolution - 1);
			int x0 = Mathf.Min((int)fx, _resolution - 2), y0 = Mathf.Min((int)fy, _resolution - 2);
			float tx = fx - x0, ty = fy - y0;
			float a = Mathf.Lerp(_heights[y0, x0], _heights[y0, x0 + 1], tx);
			float b = Mathf.Lerp(_heights[y0 + 1, x0], _heights[y0 + 1, x0 + 1], tx);
			return Mathf.Lerp(a, b, ty) * size.y;
		}

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float dx = 1f / (_resolution - 1), dy = 1f / (_resolution - 1);
			float hl = GetInterpolatedHeight(x - dx, y), hr = GetInterpolatedHeight(x + dx, y);
			float hd = GetInterpolatedHeight(x, y - dy), hu = GetInterpolatedHeight(x, y + dy);
			float sx = 2f * dx * size.x, sz = 2f * dy * size.z;
			return new Vector3(-(hr - hl) / sx, 1f, -(hu - hd) / sz).normalized;
		}

		public float GetSteepness(float x, float y)
		{
			return Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up);
		}
	}
}
