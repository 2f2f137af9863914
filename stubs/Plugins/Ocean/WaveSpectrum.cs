// Replacement for the ocean plug-in's WaveSpectrum (wave simulation for the ocean shader, renderer side, not available): keeps its settings, gives Map0..Map4 as textures of the grid size and the mip count, and records the simulated time; no waves are computed.
using UnityEngine;

public class WaveSpectrum
{
	int mSize;
	float mWindSpeed;
	float mAmplitude;
	float mInverseWaveAge;
	int mAnisoLevel;
	float mTime;
	bool mInitialized;

	public RenderTexture Map0 { get; private set; }
	public RenderTexture Map1 { get; private set; }
	public RenderTexture Map2 { get; private set; }
	public RenderTexture Map3 { get; private set; }
	public RenderTexture Map4 { get; private set; }

	/// <summary>
	/// The number of mip levels of a map of the grid size.
	/// </summary>
	public int MipMapLevels
	{
		get { return (int)System.Math.Round(System.Math.Log(mSize, 2)); }
	}

	public WaveSpectrum(int size, float windSpeed, float amplitude, float inverseWaveAge, int anisoLevel)
	{
		mSize = size;
		mWindSpeed = windSpeed;
		mAmplitude = amplitude;
		mInverseWaveAge = inverseWaveAge;
		mAnisoLevel = anisoLevel;

		Map0 = new RenderTexture(size, size, 0, RenderTextureFormat.ARGBHalf);
		Map1 = new RenderTexture(size, size, 0, RenderTextureFormat.ARGBHalf);
		Map2 = new RenderTexture(size, size, 0, RenderTextureFormat.ARGBHalf);
		Map3 = new RenderTexture(size, size, 0, RenderTextureFormat.ARGBHalf);
		Map4 = new RenderTexture(size, size, 0, RenderTextureFormat.ARGBHalf);
	}

	/// <summary>
	/// Builds the initial spectrum once, or again when reset is true.
	/// </summary>
	public void Initialize(bool reset)
	{
		if (mInitialized && !reset) return;
		mInitialized = true;
		mTime = 0f;
	}

	/// <summary>
	/// Uploads the spectrum to the simulation materials; there are none here.
	/// </summary>
	public void UpdateMaterials()
	{
	}

	/// <summary>
	/// Advances the waves to time t.
	/// </summary>
	public void SimulateWaves(float t)
	{
		mTime = t;
	}
}
