// Stand-in for Unity's ImageEffectOpaque attribute (engine, not rebuilt): marks an image effect that runs before transparent geometry; nothing renders here.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class ImageEffectOpaque : System.Attribute { }
}
