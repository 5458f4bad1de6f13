/*
 * Entry point. The first argument is the id of the process to wait for; the remaining arguments
 * are joined with a separator, trimmed and passed to ProcessRelauncher. The log is opened in the
 * program's own directory, the result of RelaunchElevated is logged and the writer is closed. With
 * no arguments it returns at once, and any exception ends the program silently.
 */
using System;

internal sealed class RelaunchEntry
{
    public RelaunchEntry()
    {
    }
    private static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        int processId = 0;
        string text = string.Empty;
        try
        {
            // A non-numeric id throws here, before the log is opened, so that failure is never
            // logged.
            processId = Convert.ToInt32(args[0]);
            int index = 1;
            while (index < args.Length)
            {
                text = text + args[index] + StringResolver.GetString(2100925448);
                index++;
            }
            text = text.Trim();
            ProcessRelauncher relauncher = new ProcessRelauncher(processId, text);
            Logger.Open(relauncher.GetAppDirectory(), StringResolver.GetString(2100926140), StringResolver.GetString(2100926097));
            Logger.LogInfo(StringResolver.GetString(2100926182) + text);
            if (relauncher.RelaunchElevated())
            {
                Logger.LogInfo(StringResolver.GetString(2100926169));
            }
            else
            {
                Logger.LogInfo(StringResolver.GetString(2100926248));
            }
            Logger.CloseWriter();
        }
        catch (Exception)
        {
        }
    }
}
