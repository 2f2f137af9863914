/*
 * Holds data file paths; only SAVE_FILE includes Application.dataPath, and the other two are
 * suffixes.
 */
using UnityEngine;

public static class FilePath
{
    public static string SAVE_FILE = Application.dataPath + "/Data/Save.json";
    public const string LOCALIZATION = "/Data/Localization.json";
    public const string OPTIONS = "/Data/Options.json";
}
