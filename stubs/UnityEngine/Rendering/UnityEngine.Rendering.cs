// Stand-in for Unity's UnityEngine.Rendering namespace (engine, not rebuilt): the callers only import it; ShadowCastingMode gives the namespace a member.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
