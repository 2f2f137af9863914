// Stand-in for Unity's UnityEngine.UI namespace (engine, not rebuilt): imported by the game's files, nothing of it is used.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
