/// <summary>
/// Pairs a console message with its stack trace text, which may be empty.
/// </summary>
public class DeveloperConsoleLog {
    public string Message;
    public string Trace;
}
