// Stand-in for Unity's Light, RenderSettings and QualitySettings (engine, not rebuilt): plain, they keep the values set on them.
namespace UnityEngine
{
	public enum ShadowProjection { CloseFit, StableFit }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
		public static int masterTextureLimit;
		public static int pixelLightCount = 4;
		public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
		public static int shadowCascades = 4;
		public static float shadowDistance = 150f;
	}
}
