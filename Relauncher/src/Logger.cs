/*
 * Keeps a process-wide file log with optional subscribers. Open stores the path, renames an
 * oversized file, opens an append writer and then replays messages queued while closed. Write
 * stamps each message with date, time, milliseconds and a tag, writes and flushes it under
 * syncRoot, then passes it to the subscribed handlers; while closed it only queues. SetLevel
 * closes the writer when switching to Off and reopens when leaving Off. Errors from Open go to the
 * Windows event log.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;

public sealed class Logger
{
    public Logger()
    {
    }
    /// <summary>
    /// Retries the compare-exchange until no other thread swapped the delegate between the read and
    /// the write, so concurrent subscribes never drop a handler.
    /// </summary>
    public static void Subscribe(Logger.LogHandler handler)
    {
        Logger.LogHandler current = Logger.logHandlers;
        Logger.LogHandler previous;
        do
        {
            previous = current;
            Logger.LogHandler value = (Logger.LogHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<Logger.LogHandler>(ref Logger.logHandlers, value, previous);
        }
        while ((object)current != (object)previous);
    }
    /// <summary>
    /// Same retry loop as Subscribe; removing a handler that is not in the list leaves the list
    /// unchanged.
    /// </summary>
    public static void Unsubscribe(Logger.LogHandler handler)
    {
        Logger.LogHandler current = Logger.logHandlers;
        Logger.LogHandler previous;
        do
        {
            previous = current;
            Logger.LogHandler value = (Logger.LogHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<Logger.LogHandler>(ref Logger.logHandlers, value, previous);
        }
        while ((object)current != (object)previous);
    }
    /// <summary>
    /// The path is directory + fileName with nothing between, so directory must end with its
    /// separator. When the level is Off the fields are still stored so SetLevel can reopen later,
    /// and true is returned without opening a file.
    /// </summary>
    public static bool Open(string directory, string fileName, string source)
    {
        bool result = false;
        Logger.eventSource = source;
        Logger.logDirectory = directory;
        Logger.logFileName = fileName;
        Logger.logFilePath = directory + fileName;
        if (Logger.level == Logger.LogLevel.Off)
        {
            return true;
        }
        try
        {
            // Closing first marks the logger closed, so an error logged during the rename below is
            // queued in pending and replayed after the open message.
            Logger.CloseWriter();
            try
            {
                FileInfo fileInfo = new FileInfo(Logger.logFilePath);
                // Files over maxFileSize are renamed to base name, separator, date digits,
                // separator, time digits, then the extension; the next line then starts a new file
                // at the old path.
                if (fileInfo.Exists && fileInfo.Length > Logger.maxFileSize)
                {
                    string newName = StringResolver.GetString(2100925477) + Logger.ExtractDigits(DateTime.Now.ToShortDateString()) + StringResolver.GetString(2100925477) + Logger.ExtractDigits(DateTime.Now.ToShortTimeString());
                    fileInfo.MoveTo(directory + Logger.StripExtension(fileName) + newName + Logger.GetExtension(fileName, true));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true, null);
            }
            try
            {
                Logger.writer = new StreamWriter(Logger.logFilePath, true);
            }
            catch (IOException)
            {
                // When the file is locked, a random number is added to the name and a second
                // attempt is made; if that also fails the outer catch handles it.
                Logger.logFilePath = Logger.StripExtension(Logger.logFilePath) + StringResolver.GetString(2100925477) + new Random().Next().ToString() + Path.GetExtension(Logger.logFilePath);
                Logger.writer = new StreamWriter(Logger.logFilePath, true);
            }
            // This must be cleared before the replay. While closed, Write queues messages in
            // pending, and they are written after the open message in the order they arrived.
            // The lock keeps other threads' writes out until the replay is done.
            lock (Logger.syncRoot)
            {
                Logger.closed = false;
                Logger.LogInfo(StringResolver.GetString(2100925485));
                foreach (string text in Logger.pending)
                {
                    Logger.WriteLine(text);
                }
                Logger.pending.Clear();
            }
            result = true;
        }
        catch (Exception ex)
        {
            // The file log may be unusable here, so the failure goes to the event log instead.
            Logger.WriteEventLog(ex.Message + StringResolver.GetString(2100925441) + ex.StackTrace);
        }
        return result;
    }
    /// <summary>
    /// Keeps only the characters '0' to '9', e.g. "a1:b2" gives "12".
    /// </summary>
    private static string ExtractDigits(string value)
    {
        string text = string.Empty;
        foreach (char c in value)
        {
            if (c >= '0' && c <= '9')
            {
                text += c.ToString();
            }
        }
        return text;
    }
    /// <summary>
    /// Leaving Off sets the level before calling Open, because Open returns early without opening a
    /// file while the level is Off. Switching to Off while already closed only stores the level.
    /// </summary>
    public static void SetLevel(Logger.LogLevel newLevel)
    {
        if (Logger.level != Logger.LogLevel.Off && newLevel == Logger.LogLevel.Off && !Logger.closed)
        {
            Logger.CloseWriter();
        }
        else if (Logger.level == Logger.LogLevel.Off && newLevel != Logger.LogLevel.Off)
        {
            Logger.level = newLevel;
            Logger.pending.Clear();
            Logger.Open(Logger.logDirectory, Logger.logFileName, Logger.eventSource);
        }
        Logger.level = newLevel;
    }
    public static string GetLogFilePath()
    {
        return Logger.logFilePath;
    }
    /// <summary>
    /// Setting closed under the lock makes later Write calls queue instead of writing; errors from
    /// Close are ignored.
    /// </summary>
    public static void CloseWriter()
    {
        lock (Logger.syncRoot)
        {
            try
            {
                Logger.closed = true;
                if (Logger.writer != null)
                {
                    Logger.writer.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
    /// <summary>
    /// Handlers are called only for messages written while open; messages replayed from pending by
    /// Open go to the file only.
    /// </summary>
    private static void Write(string message, string tag)
    {
        if (Logger.level == Logger.LogLevel.Off)
        {
            return;
        }
        lock (Logger.syncRoot)
        {
            DateTime now = DateTime.Now;
            message = string.Concat(new string[]
            {
                now.ToShortDateString(),
                StringResolver.GetString(2100925448),
                now.ToLongTimeString(),
                StringResolver.GetString(2100925456),
                now.Millisecond.ToString(StringResolver.GetString(2100925464)),
                StringResolver.GetString(2100925539),
                tag,
                StringResolver.GetString(2100925546),
                message
            });
            if (!Logger.closed)
            {
                Logger.WriteLine(message);
                if (Logger.logHandlers != null)
                {
                    Logger.logHandlers(message);
                }
            }
            else
            {
                Logger.pending.Add(message);
            }
        }
    }
    /// <summary>
    /// Flushes after each line so a crash loses nothing already logged; callers hold syncRoot.
    /// </summary>
    private static void WriteLine(string line)
    {
        if (Logger.writer != null)
        {
            Logger.writer.WriteLine(line);
            Logger.writer.Flush();
        }
    }
    /// <summary>
    /// Only the Verbose and Trace methods check the level; the Info, Error and exception methods
    /// write whenever the level is not Off.
    /// </summary>
    public static void LogVerbose(string message)
    {
        if (Logger.level >= Logger.LogLevel.Verbose)
        {
            Logger.Write(message, StringResolver.GetString(2100925554));
        }
    }
    /// <summary>
    /// The tagged variants put a fixed prefix before the message and keep the same tag as the plain
    /// method.
    /// </summary>
    public static void LogVerboseTagged(string message)
    {
        if (Logger.level >= Logger.LogLevel.Verbose)
        {
            Logger.Write(StringResolver.GetString(2100925562) + message, StringResolver.GetString(2100925554));
        }
    }
    public static void LogTrace(string message)
    {
        if (Logger.level >= Logger.LogLevel.Trace)
        {
            Logger.Write(message, StringResolver.GetString(2100925511));
        }
    }
    public static void LogTraceTagged(string message)
    {
        if (Logger.level >= Logger.LogLevel.Trace)
        {
            Logger.Write(StringResolver.GetString(2100925562) + message, StringResolver.GetString(2100925511));
        }
    }
    public static void LogInfo(string message)
    {
        Logger.Write(message, StringResolver.GetString(2100925518));
    }
    public static void LogInfoTagged(string message)
    {
        Logger.Write(StringResolver.GetString(2100925562) + message, StringResolver.GetString(2100925518));
    }
    public static void LogError(string message)
    {
        Logger.Write(message, StringResolver.GetString(2100925526));
    }
    /// <summary>
    /// The entry is the exception type, a separator and the message, preceded by context when
    /// given; the stack trace becomes a second, separate entry.
    /// </summary>
    public static void LogException(Exception exception, bool withStackTrace, string context)
    {
        string text = exception.GetType().ToString() + StringResolver.GetString(2100925534) + exception.Message;
        if (context != null)
        {
            text = context + StringResolver.GetString(2100925609) + text;
        }
        Logger.Write(text, StringResolver.GetString(2100925526));
        if (withStackTrace)
        {
            Logger.Write(exception.StackTrace, StringResolver.GetString(2100925526));
        }
    }
    /// <summary>
    /// Creates the event source when it is missing; any failure, such as lacking the rights to
    /// create a source, is ignored.
    /// </summary>
    public static void WriteEventLog(string message)
    {
        string text = StringResolver.GetString(2100925619);
        try
        {
            if (!EventLog.SourceExists(Logger.eventSource))
            {
                EventLog.CreateEventSource(Logger.eventSource, text);
            }
            EventLog.WriteEntry(Logger.eventSource, message, EventLogEntryType.Error);
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Finds the last separator only past index 0, so a name without one, or with one only at the
    /// start, gives an empty string. With includeSeparator the separator is kept, e.g. ".log"
    /// rather than "log".
    /// </summary>
    private static string GetExtension(string fileName, bool includeSeparator)
    {
        string text = string.Empty;
        int separatorIndex = fileName.LastIndexOf(StringResolver.GetString(2100925456));
        if (separatorIndex > 0)
        {
            if (!includeSeparator)
            {
                separatorIndex++;
            }
            text = fileName.Substring(separatorIndex);
        }
        return text;
    }
    /// <summary>
    /// Returns the text before the last separator, or an empty string when there is none past index
    /// 0, not the original name.
    /// </summary>
    private static string StripExtension(string fileName)
    {
        string text = string.Empty;
        if (!string.IsNullOrEmpty(fileName))
        {
            int separatorIndex = fileName.LastIndexOf(StringResolver.GetString(2100925456));
            if (separatorIndex > 0)
            {
                text = fileName.Substring(0, separatorIndex);
            }
        }
        return text;
    }
    /// <summary>
    /// Starts closed so messages logged before the first Open are queued and replayed.
    /// </summary>
    private static bool closed = true;
    private static object syncRoot = new object();
    private static string logFilePath = string.Empty;
    private static string eventSource = string.Empty;
    private static Logger.LogLevel level = Logger.LogLevel.Info;
    /// <summary>
    /// 5242880 bytes is 5 * 1024 * 1024, i.e. 5 MB.
    /// </summary>
    private static int maxFileSize = 5242880;
    private static Logger.LogHandler logHandlers;
    private static TextWriter writer;
    private static string logDirectory;
    private static string logFileName;
    /// <summary>
    /// Grows until Open replays it or SetLevel clears it.
    /// </summary>
    private static List<string> pending = new List<string>();
    public delegate void LogHandler(string message);
    public enum LogLevel
    {
        Off = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4,
        Trace = 5
    }
}
