// The host's commands, one a line: press/hold/release KEY, type TEXT, click PATH, wait SECONDS, show PATH, quit.
using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		// Runs one command; false on quit.
		public static bool Run(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0].ToLowerInvariant())
			{
				case "quit": return false;
				case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture), Program.FrameTime); return true;
				case "press": EngineHost.Press(Key(arg)); break;
				case "hold": EngineHost.Hold(Key(arg)); break;
				case "release": EngineHost.Release(Key(arg)); break;
				case "type": EngineHost.Type(arg.Replace("\\n", "\n")); break;
				case "show": Console.WriteLine(Show(arg)); return true;
				default: Console.WriteLine("unknown command: " + parts[0]); return true;
			}
			EngineHost.Step(Program.FrameTime);
			return true;
		}

		public static KeyCode Key(string name)
		{
			KeyCode key;
			if (Enum.TryParse(name, true, out key)) return key;
			throw new ArgumentException("no key " + name);
		}

		public static string Show(string path)
		{
			var go = EngineHost.Find(path);
			if (go == null) return path + ": not found";
			return path + ": " + (go.activeInHierarchy ? "active" : "inactive");
		}
	}
}
