/*
 * Holds the console command handlers. Each takes the text typed after the command name and returns
 * the reply to print. Most handlers first check that the DeveloperConsole scriptable singleton
 * exists and return null if it does not. Screenshot instead returns null in the main menu, and
 * SetWeather has no check. Parameters are either ignored, matched exactly, or parsed with
 * bool.TryParse or float.TryParse. Failures come back as "Invalid parameter" or "Failed." text,
 * not as exceptions, except where a called method throws.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

public static class DeveloperConsoleCommands
{
    /// <summary>
    /// Matches are exact and case-sensitive: "list true" asks for the long help list, "list" or
    /// "list false" asks for the short one, and any other text is looked up as a command name.
    /// </summary>
    public static string Help(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (string.IsNullOrEmpty(param))
        {
            return string.Format("Invalid parameter. Use {0} for a list of possible commands, or {1} for a description of a certain command.", NGUITools.FormatColor("list", "33EE33"), NGUITools.FormatColor("<command>", "33EE33"));
        }
        DeveloperConsole instance = ScriptableObjectSingleton<DeveloperConsole>.Instance;
        if (param == "list true")
        {
            return instance.GetHelpList(true);
        }
        if (param == "list" || param == "list false")
        {
            return instance.GetHelpList(false);
        }
        if (instance.Commands.ContainsKey(param))
        {
            DeveloperConsoleCommand developerConsoleCommand = instance.Commands[param];
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(NGUITools.FormatColor(param, "2B99E7"));
            stringBuilder.Append(" ");
            // A null Parameters or Help string adds nothing. The two spaces are still appended, so
            // a command without parameters shows a double space before its description.
            stringBuilder.Append((developerConsoleCommand.Parameters != null) ? NGUITools.FormatColor(developerConsoleCommand.Parameters, "33EE33") : string.Empty);
            stringBuilder.Append(" ");
            stringBuilder.Append(developerConsoleCommand.Description);
            stringBuilder.Append((developerConsoleCommand.Help != null) ? NGUITools.FormatColor(developerConsoleCommand.Help, "FFFFFF") : string.Empty);
            return stringBuilder.ToString();
        }
        return "Failed. Help not found for " + NGUITools.FormatColor(param, "33EE33");
    }

    /// <summary>
    /// Ignores its parameter and builds a multi-line report of the OS, CPU, system memory and
    /// graphics device from Unity's SystemInfo.
    /// </summary>
    public static string System(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("Operating System:\n");
        stringBuilder.AppendFormat("Version:         {0}\n", SystemInfo.operatingSystem);
        stringBuilder.AppendFormat("Processor Count: {0}\n", SystemInfo.processorCount);
        stringBuilder.AppendFormat("Processor Type:  {0}\n", SystemInfo.processorType);
        stringBuilder.AppendFormat("Memory:          {0} MB\n", SystemInfo.systemMemorySize);
        stringBuilder.Append("\n");
        stringBuilder.Append("Graphics Device:\n");
        stringBuilder.AppendFormat("Device:       {0}\n", SystemInfo.graphicsDeviceName);
        stringBuilder.AppendFormat("Vendor:       {0}\n", SystemInfo.graphicsDeviceVendor);
        stringBuilder.AppendFormat("Vendor Id:    {0}\n", SystemInfo.graphicsDeviceVendorID);
        stringBuilder.AppendFormat("Memory:       {0} MB\n", SystemInfo.graphicsMemorySize);
        stringBuilder.AppendFormat("Shader Level: {0}\n", SystemInfo.graphicsShaderLevel);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Any non-empty parameter is accepted, and its value is not used. The General and Audio
    /// sections are printed as headers with no entries under them.
    /// </summary>
    public static string DebugOptions(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (string.IsNullOrEmpty(param))
        {
            return string.Format("Invalid parameter. Use {0}.", NGUITools.FormatColor("list", "33EE33"));
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("\n");
        stringBuilder.Append("General Settings:\n");
        stringBuilder.Append("\n");
        stringBuilder.Append("Graphics Settings:\n");
        stringBuilder.AppendFormat("Preset:                 [{0}]\n", Options.GraphicsSettings.Preset);
        stringBuilder.AppendFormat("Resolution:             [{0}]\n", Options.GraphicsSettings.Resolution);
        stringBuilder.AppendFormat("Fixed Frame Rate:       [{0}]\n", Options.GraphicsSettings.FixedFrameRate);
        stringBuilder.AppendFormat("Vertical Sync:          [{0}]\n", Options.GraphicsSettings.VerticalSync);
        stringBuilder.AppendFormat("Full Screen:            [{0}]\n", Options.GraphicsSettings.FullScreen);
        stringBuilder.AppendFormat("Field Of View:          [{0}]\n", Options.GraphicsSettings.FieldOfView);
        stringBuilder.AppendFormat("Draw Distance:          [{0}]\n", Options.GraphicsSettings.DrawDistance);
        stringBuilder.AppendFormat("Texture Quality:        [{0}]\n", Options.GraphicsSettings.TextureQuality);
        stringBuilder.AppendFormat("Shadow Quality:         [{0}]\n", Options.GraphicsSettings.ShadowQuality);
        stringBuilder.AppendFormat("Shader Quality:         [{0}]\n", Options.GraphicsSettings.ShaderQuality);
        stringBuilder.AppendFormat("Parallax Occlusion:     [{0}]\n", Options.GraphicsSettings.ParallaxOcclusion);
        stringBuilder.AppendFormat("Antialiasing:           [{0}]\n", Options.GraphicsSettings.Antialiasing);
        stringBuilder.AppendFormat("Ambient Occlusion:      [{0}]\n", Options.GraphicsSettings.AmbientOcclusion);
        stringBuilder.AppendFormat("Motion Blur:            [{0}]\n", Options.GraphicsSettings.MotionBlur);
        stringBuilder.AppendFormat("Bloom:                  [{0}]\n", Options.GraphicsSettings.Bloom);
        stringBuilder.AppendFormat("Lens Effects:           [{0}]\n", Options.GraphicsSettings.LensEffects);
        stringBuilder.AppendFormat("Reflections:            [{0}]\n", Options.GraphicsSettings.Reflections);
        stringBuilder.AppendFormat("Refractions:            [{0}]\n", Options.GraphicsSettings.Refractions);
        stringBuilder.AppendFormat("Caustics:               [{0}]\n", Options.GraphicsSettings.Caustics);
        stringBuilder.Append("\n");
        stringBuilder.Append("Audio Settings:\n");
        stringBuilder.Append("\n");
        return stringBuilder.ToString();
    }


    /// <summary>
    /// The reply reports InFlyMode as read after SwitchModes, so it shows the new state.
    /// </summary>
    public static string ToggleGodMode(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (Singleton<PlayerDevmode>.Instance)
        {
            Singleton<PlayerDevmode>.Instance.SwitchModes();
            return "Success. God mode toggled [" + Singleton<PlayerDevmode>.Instance.InFlyMode + "]";
        }
        return "Failed. No PlayerDevmode component found.";
    }

    /// <summary>
    /// Any exception thrown by LogToFile is caught, and its full text is returned in the reply
    /// instead of reaching the console.
    /// </summary>
    public static string DumpLog(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        try
        {
            string path = ScriptableObjectSingleton<DeveloperConsole>.Instance.LogToFile();
            return "Success. Log file saved to: " + path;
        }
        catch (Exception ex)
        {
            return "Failed. Error writing log file to desktop. \n" + ex;
        }
    }

    /// <summary>
    /// Needs both the DeveloperConsole and the NGUI console instance. An empty parameter means
    /// stack traces are shown. Otherwise bool.TryParse decides, and it ignores case, so "False"
    /// hides the traces.
    /// </summary>
    public static string ViewLog(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance || !DeveloperConsoleNGUI.Instance)
        {
            return null;
        }
        if (string.IsNullOrEmpty(param))
        {
            DeveloperConsoleNGUI.Instance.LoadLogs(true);
            return "Success.";
        }
        bool stacktrace;
        if (bool.TryParse(param, out stacktrace))
        {
            DeveloperConsoleNGUI.Instance.LoadLogs(stacktrace);
            return "Success.";
        }
        return "Invalid parameter. Use " + NGUITools.FormatColor("true", "33EE33") + " or " + NGUITools.FormatColor("false.", "33EE33");
    }

    /// <summary>
    /// Ignores its parameter and always replies with success; any failure inside SaveManager.Save
    /// is not reported here.
    /// </summary>
    public static string Save(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        SaveManager.Save(null);
        return "Success.";
    }

    public static string Load(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        // The game state is set to LOAD_GAME before every GameObject found in the scene is
        // destroyed, and only then is the load started.
        Game.State = GameState.LOAD_GAME;
        foreach (GameObject obj in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            BravaNia.Destroy(obj);
        }
        SaveManager.Load(2, null, null, null);
        DeveloperConsoleNGUI.Instance.Hide();
        return "Success.";
    }

    public static string SetShadows(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Use " + NGUITools.FormatColor("true", "33EE33") + " or " + NGUITools.FormatColor("false.", "33EE33");
        }
        bool enable;
        if (bool.TryParse(param, out enable))
        {
            Sunshine sunshine = UnityEngine.Object.FindObjectOfType<Sunshine>();
            if (sunshine)
            {
                sunshine.enabled = enable;
                return "Success.";
            }
            return "Failed. No Sunshine component found.";
        }
        return "Invalid parameter. Use " + NGUITools.FormatColor("true", "33EE33") + " or " + NGUITools.FormatColor("false.", "33EE33");
    }

    public static string FPS(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Use " + NGUITools.FormatColor("true", "33EE33") + " or " + NGUITools.FormatColor("false.", "33EE33");
        }
        bool enable;
        if (bool.TryParse(param, out enable))
        {
            if (FPSCounter.Instance)
            {
                FPSCounter.Enable(enable);
                return "Success.";
            }
            return "Failed. No FPS counter component found.";
        }
        else
        {
            return "Invalid parameter. Use " + NGUITools.FormatColor("true", "33EE33") + " or " + NGUITools.FormatColor("false.", "33EE33");
        }
    }

    public static string Screenshot(string param)
    {
        if (Game.State == GameState.MAIN_MENU)
        {
            return null;
        }
        // Renders the main camera into a temporary render texture the size of the screen.
        // ReadPixels copies from whichever render texture is active, so this texture must be
        // active while it reads.
        RenderTexture temporary = RenderTexture.GetTemporary(Screen.width, Screen.height);
        Cameras.Main.targetTexture = temporary;
        RenderTexture.active = temporary;
        Cameras.Main.Render();
        Texture2D texture2D = new Texture2D(temporary.width, temporary.height, TextureFormat.RGB24, false);
        texture2D.ReadPixels(new Rect(0f, 0f, (float)temporary.width, (float)temporary.height), 0, 0);
        // Restores the active render texture and the camera's target, so the camera draws to the
        // screen again before the temporary texture is released.
        RenderTexture.active = null;
        Cameras.Main.targetTexture = null;
        temporary.Release();
        byte[] bytes = texture2D.EncodeToPNG();
        try
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Writes to the desktop under one fixed file name, so each new screenshot overwrites
            // the last.
            File.WriteAllBytes(folderPath + "/Screenshot.png", bytes);
        }
        catch (Exception)
        {
            return "Failed. Error writing screenshot to file.";
        }
        return "Success.";
    }

    /// <summary>
    /// Checks the Atmosphere instance before the parameter, so a missing Atmosphere is reported
    /// even when the input is empty.
    /// </summary>
    public static string ChangeTime(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if (!Singleton<Atmosphere>.Instance)
        {
            return "Failed. No Atmosphere component found.";
        }
        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Enter a number between " + NGUITools.FormatColor("0", "33EE33") + " and " + NGUITools.FormatColor("24", "33EE33");
        }
        float hour;
        // Accepts the closed range 0 to 24 after a current-culture float parse. For example, 13.5
        // is stored as TimeOfDay = 13.5, while 25 or -1 get the invalid-parameter reply.
        if (float.TryParse(param, out hour) && hour >= 0f && hour <= 24f)
        {
            Singleton<Atmosphere>.Instance.TimeOfDay = hour;
            return "Success.";
        }
        return "Invalid parameter. Enter a number between " + NGUITools.FormatColor("0", "33EE33") + " and " + NGUITools.FormatColor("24", "33EE33");
    }

    /// <summary>
    /// Replies with failure for any parameter and changes no state.
    /// </summary>
    public static string SetWeather(string param)
    {
        return "Failed.";
    }
}
