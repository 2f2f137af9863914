using UnityEngine;
using System.Collections.Generic;
using Node = NodeGeneration.Node;

/// <summary>
/// Makes the height maps of neighbouring nodes meet. A height map is indexed [row, column]: row
/// along world z, column along world x, spanning `dimension` units from the node's centre
/// Position minus half a tile, so a node's last column is the first column of the node one tile
/// further along x. Every edge sample that two or more of the given nodes share gets one target
/// height: the height of a node already stitched in an earlier pass (once `calculated` is set,
/// such a node is marked by dominantStitch and is never changed again, because its neighbours may
/// already be built from it), otherwise the average of the nodes sharing it. Each other node then
/// moves its edges onto those targets, and the change fades out over `smoothness` rows inward.
/// Edges shared with no other node keep their heights, apart from the fade from a moved corner.
/// All given nodes are marked dominantStitch afterwards.
/// </summary>
public static class TerrainStitcherPluginCS
{
	private class SharedSample
	{
		public int count;
		public float sum;
		public bool fromStitched;
		public float stitchedHeight;
	}

	public static void StitchTerrainsStreamed(List<Node> nodes, int smoothness, int dimension, int heightmapResolution, bool calculated)
	{
		int last = heightmapResolution - 1;
		float step = dimension / (float)last;
		int band = Mathf.Clamp(smoothness, 1, last);

		List<Node> mapped = new List<Node>();
		foreach (Node node in nodes)
		{
			if (node.HeightMap != null)
				mapped.Add(node);
		}
		if (mapped.Count == 0)
			return;

		// Sample coordinates are counted from the first node, in height map steps.
		Vector3 origin = mapped[0].Position;
		Dictionary<long, SharedSample> samples = new Dictionary<long, SharedSample>();

		foreach (Node node in mapped)
		{
			bool stitched = calculated && node.dominantStitch;
			for (int r = 0; r <= last; r++)
			{
				for (int c = 0; c <= last; c++)
				{
					if (r != 0 && r != last && c != 0 && c != last)
						continue;

					long key = SampleKey(node, origin, step, r, c);
					SharedSample sample;
					if (!samples.TryGetValue(key, out sample))
					{
						sample = new SharedSample();
						samples[key] = sample;
					}
					float height = node.HeightMap[r, c];
					sample.count++;
					sample.sum += height;
					if (stitched && !sample.fromStitched)
					{
						sample.fromStitched = true;
						sample.stitchedHeight = height;
					}
				}
			}
		}

		foreach (Node node in mapped)
		{
			if (!(calculated && node.dominantStitch))
				Blend(node, samples, origin, step, last, band);
		}

		foreach (Node node in mapped)
			node.dominantStitch = true;
	}

	private static void Blend(Node node, Dictionary<long, SharedSample> samples, Vector3 origin, float step, int last, int band)
	{
		float[,] heights = node.HeightMap;

		float cornerTopLeft = EdgeDelta(node, samples, origin, step, 0, 0);
		float cornerTopRight = EdgeDelta(node, samples, origin, step, 0, last);
		float cornerBottomLeft = EdgeDelta(node, samples, origin, step, last, 0);
		float cornerBottomRight = EdgeDelta(node, samples, origin, step, last, last);

		// Change wanted along each edge: first row, last row, first column, last column. A sample
		// no other node shares takes the fade from the edge's corners instead.
		float[] top = new float[last + 1];
		float[] bottom = new float[last + 1];
		float[] left = new float[last + 1];
		float[] right = new float[last + 1];
		for (int i = 0; i <= last; i++)
		{
			top[i] = EdgeDelta(node, samples, origin, step, 0, i, cornerTopLeft * Fade(i, band) + cornerTopRight * Fade(last - i, band));
			bottom[i] = EdgeDelta(node, samples, origin, step, last, i, cornerBottomLeft * Fade(i, band) + cornerBottomRight * Fade(last - i, band));
			left[i] = EdgeDelta(node, samples, origin, step, i, 0, cornerTopLeft * Fade(i, band) + cornerBottomLeft * Fade(last - i, band));
			right[i] = EdgeDelta(node, samples, origin, step, i, last, cornerTopRight * Fade(i, band) + cornerBottomRight * Fade(last - i, band));
		}

		// Blended (Coons) patch of the four edge changes: exact on every edge, fading to nothing
		// `band` rows inside.
		for (int r = 0; r <= last; r++)
		{
			float fadeTop = Fade(r, band);
			float fadeBottom = Fade(last - r, band);
			for (int c = 0; c <= last; c++)
			{
				float fadeLeft = Fade(c, band);
				float fadeRight = Fade(last - c, band);
				if (fadeTop == 0f && fadeBottom == 0f && fadeLeft == 0f && fadeRight == 0f)
					continue;

				float delta = fadeTop * top[c] + fadeBottom * bottom[c] + fadeLeft * left[r] + fadeRight * right[r]
					- fadeTop * fadeLeft * cornerTopLeft - fadeTop * fadeRight * cornerTopRight
					- fadeBottom * fadeLeft * cornerBottomLeft - fadeBottom * fadeRight * cornerBottomRight;
				heights[r, c] += delta;
			}
		}

		// Shared edge samples are set to the target itself, so neighbours hold identical values.
		for (int i = 0; i <= last; i++)
		{
			SetShared(node, samples, origin, step, 0, i);
			SetShared(node, samples, origin, step, last, i);
			SetShared(node, samples, origin, step, i, 0);
			SetShared(node, samples, origin, step, i, last);
		}
	}

	private static void SetShared(Node node, Dictionary<long, SharedSample> samples, Vector3 origin, float step, int r, int c)
	{
		SharedSample sample = samples[SampleKey(node, origin, step, r, c)];
		if (sample.count >= 2)
			node.HeightMap[r, c] = Target(sample);
	}

	// Target minus current height of an edge sample that another node shares, else unshared.
	private static float EdgeDelta(Node node, Dictionary<long, SharedSample> samples, Vector3 origin, float step, int r, int c, float unshared = 0f)
	{
		SharedSample sample = samples[SampleKey(node, origin, step, r, c)];
		if (sample.count < 2)
			return unshared;
		return Target(sample) - node.HeightMap[r, c];
	}

	private static float Target(SharedSample sample)
	{
		return sample.fromStitched ? sample.stitchedHeight : sample.sum / sample.count;
	}

	private static float Fade(int distance, int band)
	{
		return Mathf.Max(0f, 1f - distance / (float)band);
	}

	private static long SampleKey(Node node, Vector3 origin, float step, int r, int c)
	{
		long z = Mathf.RoundToInt((node.Position.z - origin.z) / step) + r;
		long x = Mathf.RoundToInt((node.Position.x - origin.x) / step) + c;
		return (z << 32) + x;
	}
}
