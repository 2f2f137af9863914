// Namespaces that files import but that hold nothing those files use.
namespace Prinelix.Logging { }
namespace Prinelix.Scene { }
namespace Prinelix.Utilities { }
namespace Prinelix.Utility { }
namespace TerrainManagement.Data { }
