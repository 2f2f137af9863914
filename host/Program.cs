// The start: plays the part of the Unity player. It sets the data folder, registers the scene builders,
// loads scene 0 and steps frames, reading the commands of the README from standard input.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public const float FrameTime = 1f / 30f;

		public static int Main(string[] args)
		{
			Scenes.Start(AppContext.BaseDirectory);
			bool anyCommand = false;
			string line;
			while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				anyCommand = true;
				Console.WriteLine("> " + line);
				if (!Commands.Run(line)) break;
			}
			while (!anyCommand && !EngineHost.QuitRequested) EngineHost.Step(FrameTime);
			return 0;
		}
	}
}
