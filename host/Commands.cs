// The host's commands, one a line: press/hold/release KEY, type TEXT, click PATH, hover PATH, mouse DX DY, wait SECONDS, show PATH, quit.
// In a PATH, NAME#N is the Nth child of that name (a menu's second option is .../Option(Clone)#2).
using System;
using System.Globalization;
using System.Text;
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
				case "mouse":
					string[] delta = arg.Split(' ');
					EngineHost.MoveMouse(float.Parse(delta[0], CultureInfo.InvariantCulture), float.Parse(delta[1], CultureInfo.InvariantCulture));
					break;
				case "hover":
					UICamera.Hover(arg.Length == 0 ? null : Find(arg));
					break;
				case "click":
					var target = Find(arg);
					if (target == null) { Console.WriteLine(arg + ": not found"); return true; }
					UICamera.Click(target);
					break;
				default: Console.WriteLine("unknown command: " + parts[0]); return true;
			}
			EngineHost.Step(Program.FrameTime);
			return true;
		}

		// The object at a path; NAME#N in it is the Nth child of that name.
		static GameObject Find(string path)
		{
			int hash = path.IndexOf('#');
			if (hash < 0) return EngineHost.Find(path);
			int slash = path.LastIndexOf('/', hash), end = path.IndexOf('/', hash);
			string name = path.Substring(slash + 1, hash - slash - 1), rest = end < 0 ? null : path.Substring(end + 1);
			int n = int.Parse(path.Substring(hash + 1, (end < 0 ? path.Length : end) - hash - 1), CultureInfo.InvariantCulture);
			var parent = slash < 0 ? null : EngineHost.Find(path.Substring(0, slash));
			if (parent == null) return null;
			foreach (Transform child in parent.transform)
				if (child.name == name && --n == 0)
				{
					var found = rest == null ? child : child.Find(rest);
					return found != null ? found.gameObject : null;
				}
			return null;
		}

		public static KeyCode Key(string name)
		{
			KeyCode key;
			if (Enum.TryParse(name, true, out key)) return key;
			// A cInput action name: its primary key.
			string bound = CInput.GetText(name, 1);
			if (!string.IsNullOrEmpty(bound) && Enum.TryParse(bound.Replace(" ", ""), true, out key)) return key;
			Console.WriteLine("no key or action " + name);
			return KeyCode.None;
		}

		public static string Show(string path)
		{
			var go = Find(path);
			if (go == null) return path + ": not found";
			var text = new StringBuilder(path + ": " + (go.activeInHierarchy ? "active" : "inactive"));
			foreach (var c in go.GetComponents<Component>())
			{
				if (c is UILabel) text.Append(" label=\"" + ((UILabel)c).text + "\"");
				else if (c is UIInput) text.Append(" input=\"" + ((UIInput)c).value + "\"");
				else if (c is UIProgressBar) text.Append(" slider=" + ((UIProgressBar)c).value.ToString(CultureInfo.InvariantCulture));
				else if (c is UIToggle) text.Append(" toggle=" + ((UIToggle)c).value);
				else if (c is UIPopupList) text.Append(" popup=\"" + ((UIPopupList)c).value + "\"");
				else if (c is UIButton) text.Append(" button=" + (((UIButton)c).isEnabled ? "enabled" : "disabled"));
			}
			return text.ToString();
		}
	}
}
