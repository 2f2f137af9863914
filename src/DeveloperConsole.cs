/*
 * Runs an in-game developer console as a singleton asset. Awake hooks the Unity log callback and
 * registers the built-in commands into a dictionary keyed by name. Execute splits typed input into
 * a command name and a parameter string, runs the matching callback and raises the Log event with
 * the echoed input and the reply. Unity log messages are only collected into CachedLogs, which
 * LogToFile writes out after the System command's output. GetSuggestions and GetHelpList read the
 * same dictionary and skip hidden entries.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

using UnityEngine;

using Smooth.Slinq;

public class DeveloperConsole : ScriptableObjectSingleton<DeveloperConsole> {
    public delegate void LoggingEventHandler( DeveloperConsoleLog log );
    /// <summary>
    /// Raised through OnLog for each console reply from Execute; Unity log messages do not go
    /// through it.
    /// </summary>
    public event LoggingEventHandler Log;

    [SerializeField]
    private bool _outputUnityLog;
    [SerializeField]
    private bool _outputStackTrace = true;

    /// <summary>
    /// SortCommands replaces this instance, so a reference obtained earlier from Commands won't see
    /// commands added later.
    /// </summary>
    private Dictionary<string, DeveloperConsoleCommand> _commands = new Dictionary<string, DeveloperConsoleCommand>();
    public Dictionary<string, DeveloperConsoleCommand> Commands {
        get { return this._commands; }
    }

    /// <summary>
    /// Gets one entry per Unity log message, and nothing in this class removes entries.
    /// </summary>
    private List<DeveloperConsoleLog> _cachedLogs = new List<DeveloperConsoleLog>();
    public List<DeveloperConsoleLog> CachedLogs {
        get { return this._cachedLogs; }
    }

    private static readonly string INVALID_COMMAND_STRING = NGUITools.FormatColor( "Invalid Command! ", "FF0000" );
    private static readonly string COMMAND_NOT_FOUND_STRING = NGUITools.FormatColor( "Unrecognized command: ", "FF0000" );

    private static readonly string LOG_STRING = NGUITools.FormatColor( "Log: ", "FFFFFF" );
    private static readonly string WARNING_STRING = NGUITools.FormatColor( "Warning: ", "CCAA00" );
    private static readonly string ERROR_STRING = NGUITools.FormatColor( "Error: ", "FF6000" );
    private static readonly string EXCEPTION_STRING = NGUITools.FormatColor( "Exception: ", "FF0000" );
    private static readonly string ASSERT_STRING = NGUITools.FormatColor( "Assert: ", "0000FF" );

    /// <summary>
    /// The delegate is copied to a local before the null check, so an unsubscribe between the check
    /// and the call can't leave it null.
    /// </summary>
    protected virtual void OnLog( DeveloperConsoleLog log ) {
        var handler = this.Log;

        if ( handler != null ) {
            handler( log );
        }
    }

    /// <summary>
    /// Each AddCommand re-sorts the dictionary, so the order here doesn't affect listings; a
    /// duplicate name would be logged as an error and skipped.
    /// </summary>
    private void Awake() {
        // Register to the Unity Log callback
        Application.RegisterLogCallback( OnUnityLog );

        // Register basic commands
        this.AddCommand( "help", "show help on how to use the console", DeveloperConsoleCommands.Help, "[bool [i]description[/i]]" );
        this.AddCommand( "screenshot", "saves a screenshot to the desktop", DeveloperConsoleCommands.Screenshot );

        this.AddCommand( "fps", "show frames per second counter", DeveloperConsoleCommands.FPS, "[bool [i]state[/i]]" );

        // Register developer commands
        this.AddCommand( "devtools.system", string.Empty, DeveloperConsoleCommands.System );

        // Hidden commands
        this.AddCommand( "devtools.god", string.Empty, DeveloperConsoleCommands.ToggleGodMode, string.Empty, true );
        this.AddCommand( "devtools.log.dump", string.Empty, DeveloperConsoleCommands.DumpLog, string.Empty, true );
        this.AddCommand( "devtools.log.view", string.Empty, DeveloperConsoleCommands.ViewLog, "[bool [i]stack trace[/i]]", true );

        this.AddCommand( "devtools.shadows", string.Empty, DeveloperConsoleCommands.SetShadows, "[bool [i]state[/i]]" );

        this.AddCommand( "devtools.time", string.Empty, DeveloperConsoleCommands.ChangeTime, "[number [i]time[/i]]", true );

        // Global settings
        this.AddCommand( "devtools.options", string.Empty, DeveloperConsoleCommands.DebugOptions, "list" );
    }

    /// <summary>
    /// Prefixes the message with a colored label for its LogType, and a type not listed gets no
    /// prefix; the trace is greyed, or left empty when _outputStackTrace is off.
    /// </summary>
    private void OnUnityLog( string message, string trace, LogType type ) {
        var builder = new StringBuilder();

        switch ( type ) {
            case LogType.Assert:
                builder.Append( ASSERT_STRING );
                break;
            case LogType.Error:
                builder.Append( ERROR_STRING );
                break;
            case LogType.Exception:
                builder.Append( EXCEPTION_STRING );
                break;
            case LogType.Log:
                builder.Append( LOG_STRING );
                break;
            case LogType.Warning:
                builder.Append( WARNING_STRING );
                break;
        }

        builder.Append( message );

        var log = new DeveloperConsoleLog();

        log.Message = builder.ToString();
        log.Trace = this._outputStackTrace ? NGUITools.FormatColor( trace, "606060" ) : string.Empty;

        this.CachedLogs.Add( log );
    }

    //saves the log to your desktop
    public string LogToFile() {
        string userPath = Environment.GetFolderPath( Environment.SpecialFolder.Desktop );

        string logFilePath = userPath + "/Log.txt";

        // Takes the first free name. With Log.txt and Log(0).txt present, the loop moves to
        // Log(0).txt, then Log(1).txt, and stops there with number at 2.
        int number = 0;

        while ( File.Exists( logFilePath ) ) {
            logFilePath = userPath + "/Log(" + number + ").txt";

            number++;
        }

        // Any failure while writing is logged and reported to the caller as a null path instead of
        // being thrown.
        try {
            using ( StreamWriter writer = new StreamWriter( logFilePath, true ) ) {
                writer.Write( "Stranded Deep Log File: \n\n" );
                writer.Write( DeveloperConsoleCommands.System( null ) );
                writer.Write( "\n\n" );

                foreach ( var log in this.CachedLogs ) {
                    // StripSymbols removes NGUI markup such as the color tags added in OnUnityLog,
                    // so the file holds plain text.
                    writer.Write( NGUIText.StripSymbols( string.Format( "{0}\n{1}\n", log.Message, log.Trace ) ) );
                }
            }
        } catch ( Exception e ) {
            Debug.LogError( "DeveloperConsole::LogToFile(): Error writing log to file. \n" + e.ToString() );

            return null;
        }

        return logFilePath;
    }

    /// <summary>
    /// A null callback is ignored without any message, and commands added this way are never
    /// hidden.
    /// </summary>
    public void AddConsoleCommand( string command, string description, Func<string, string> callback, string parameters = null ) {
        if ( callback != null ) {
            this.AddCommand( command, description, callback, parameters );
        }
    }

    /// <summary>
    /// An empty or duplicate name is logged as an error and leaves the dictionary unchanged.
    /// </summary>
    private void AddCommand( string command, string description, Func<string, string> callback, string parameters = null, bool hidden = false ) {
        if ( string.IsNullOrEmpty( command ) ) {
            Debug.LogError( "DeveloperConsole::AddCommand(): Could not add command \"" + command + "\" because it is null or empty." );

            return;
        }

        if ( this.Commands.ContainsKey( command ) ) {
            Debug.LogError( "DeveloperConsole::AddCommand(): Could not add command \"" + command + "\" because it already exists." );

            return;
        }

        this.Commands.Add( command, new DeveloperConsoleCommand( description, callback, parameters, string.Empty, hidden ) );

        // The whole dictionary is rebuilt on every successful add.
        this.SortCommands();
    }

    // Sorts commands alphabetically
    private void SortCommands() {
        if ( this.Commands != null ) {
            // The order of the rebuilt dictionary is the order in which GetHelpList and
            // GetSuggestions walk the commands.
            this._commands =
                this._commands.OrderBy( command => command.Key )
                .ToDictionary(
                    command => command.Key,
                    command => command.Value
                );
        }
    }

    public void Execute( string command ) {
        var log = new DeveloperConsoleLog();
        var builder = new StringBuilder();

        // The input is echoed first, so every reply, error replies included, starts with the
        // command as typed.
        builder.AppendFormat( "> {0}\n", NGUITools.FormatColor( command, "2B99E7" ) );

        if ( string.IsNullOrEmpty( command ) ) {
            builder.Append( INVALID_COMMAND_STRING );

            log.Message = builder.ToString();

            this.Print( log );

            return;
        }

        // Only the first space-separated token is the name, so input with a leading space gives an
        // empty name and the not-found reply.
        var parts = command.Split( ' ' );

        var commandString = parts[0];
        var parametersString = string.Empty;

        if ( !this.Commands.ContainsKey( commandString ) ) {
            builder.Append( COMMAND_NOT_FOUND_STRING );

            builder.Append( commandString );
            builder.Append( "\n" );

            log.Message = builder.ToString();

            this.Print( log );

            return;
        }

        // Everything after the name goes to the callback as one trimmed string: "fps  true" gives
        // "fps" and "true", and a bare "fps" passes an empty string.
        if ( command.Length > commandString.Length ) {
            parametersString = command.Substring( commandString.Length ).Trim();
        }

        // An exception from the callback is not caught here, so nothing is printed for that input.
        builder.Append( this.Commands[commandString].Callback( parametersString ) );

        builder.Append( "\n" );

        log.Message = builder.ToString();

        this.Print( log );
    }

    private void Print( DeveloperConsoleLog log ) {
        // Forwards to OnLog only when there is message text.
        if ( string.IsNullOrEmpty( log.Message ) )
            return;

        this.OnLog( log );
    }

    /// <summary>
    /// Matches by prefix, ignoring case, and puts shorter names first. It colors exactly the first
    /// input.Length characters of the name, so input "DE" on "devtools.system" highlights "de".
    /// </summary>
    public List<string> GetSuggestions( string input ) {
        return Slinqable.Slinq( this.Commands.Keys )
                        .Where( command => command.StartsWith( input, true, CultureInfo.InvariantCulture ) && !this.Commands[command].Hidden )
                        .OrderBy( command => command.Length )
                        .Select( command => command + " \t" + NGUITools.FormatColor( this.Commands[command].Description, "CCCCCC" ) )
                        .Select( command => NGUITools.FormatColor( command.Substring( 0, input.Length ), "660090" ) + command.Substring( input.Length ) )
                        .ToList();
    }

    public string GetHelpList( bool includeDescription ) {
        var builder = new StringBuilder();
        // Visible commands are listed in dictionary order as name, parameters and description; a
        // null field leaves only its separating space.
        var keys = this.Commands.Keys.Where( command => !this.Commands[command].Hidden );

        foreach ( var key in keys ) {
            builder.Append( NGUITools.FormatColor( key, "2B99E7" ) );

            builder.Append( " " );
            builder.Append( this.Commands[key].Parameters == null ? string.Empty : NGUITools.FormatColor( this.Commands[key].Parameters, "33EE33" ) );

            builder.Append( " " );
            builder.Append( this.Commands[key].Description == null ? string.Empty : NGUITools.FormatColor( this.Commands[key].Description, "FFFFFF" ) );

            builder.Append( "\n" );
        }

        return builder.ToString();
    }
}
