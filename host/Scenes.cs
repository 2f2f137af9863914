// The scenes the game loads, built in code as the scene files would hold them (there are no scene files):
// 0 title, 1 intro (new game), 2 island. Tests reuse these builders.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// Sets the engine up on a data folder (Data/ is copied there from the build output when it isn't there) and loads the title.
		public static void Start(string dataPath)
		{
			string shipped = Path.Combine(AppContext.BaseDirectory, "Data");
			string data = Path.Combine(dataPath, "Data");
			if (Path.GetFullPath(shipped) != Path.GetFullPath(data) && Directory.Exists(shipped)) CopyFolder(shipped, data);
			Directory.CreateDirectory(data);
			EngineHost.Reset(dataPath);
			FilePath.SAVE_FILE = Application.dataPath + "/Data/Save.json";
			EngineHost.RegisterScene(0, Title);
			EngineHost.RegisterScene(1, Intro);
			EngineHost.RegisterScene(2, Island);
			EngineHost.LoadScene(0);
		}

		static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
			foreach (var d in Directory.GetDirectories(from)) CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
		}

	}
}
