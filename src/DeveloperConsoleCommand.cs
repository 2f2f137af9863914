/*
 * Holds one console command: a callback that turns a parameter string into reply text, its
 * description and parameter texts, and a Hidden flag that keeps it out of suggestions and help.
 */
using System;

public class DeveloperConsoleCommand {
    public string Parameters;
    public string Description;
    public string Help;
    public bool Hidden;

    public Func<string, string> Callback;

    public DeveloperConsoleCommand( string description, Func<string, string> callback, string parameters = null, string help = null, bool hidden = false ) {
        Description = description;
        Parameters = parameters;
        Help = help;
        Hidden = hidden;
        Callback = callback;
    }
}
