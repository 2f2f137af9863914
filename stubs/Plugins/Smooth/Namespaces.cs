// Replacement for the Smooth Foundations plug-in (not available): the game imports these Smooth namespaces but uses nothing from them; each holds one internal marker so that the `using` compiles.
namespace Smooth.Collections
{
	internal static class NamespaceMarker
	{
	}
}

namespace Smooth.Pools
{
	internal static class NamespaceMarker
	{
	}
}

namespace Smooth.Pooling
{
	internal static class NamespaceMarker
	{
	}
}

namespace Smooth.Delegates
{
	internal static class NamespaceMarker
	{
	}
}
