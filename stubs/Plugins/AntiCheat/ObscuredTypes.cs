// Replacement for the Anti-Cheat Toolkit plug-in (not available): the game only imports CodeStage.AntiCheat.ObscuredTypes, so the namespace holds one internal marker so that the `using` compiles.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	internal static class NamespaceMarker
	{
	}
}
