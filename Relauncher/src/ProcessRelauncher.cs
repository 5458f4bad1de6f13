/*
 * Waits for a given process to exit, then starts an executable from this program's own directory
 * through the shell and waits for it. After that it starts the argument text plus a fixed suffix
 * through the shell. On Windows major version 6 or later a shell verb is set for the first start.
 * Each step logs its progress; failures are logged and shown in an error message box.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

internal sealed class ProcessRelauncher
{
    private int processId;
    private string arguments;
    /// <summary>
    /// processId is the process to wait for; arguments are passed to the launched executable and
    /// also form the target started afterwards.
    /// </summary>
    public ProcessRelauncher(int processId, string arguments)
    {
        this.processId = processId;
        this.arguments = arguments;
    }
    /// <summary>
    /// Returns true only when the process exited and both starts ran without an exception; a failed
    /// wait skips both starts.
    /// </summary>
    public bool RelaunchElevated()
    {
        bool result = false;
        if (this.WaitForProcessExit())
        {
            try
            {
                Logger.LogInfo(StringResolver.GetString(2100925700) + this.GetAppDirectory() + StringResolver.GetString(2100925726));
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    processStartInfo.Verb = StringResolver.GetString(2100925813);
                }
                processStartInfo.FileName = this.GetAppDirectory() + StringResolver.GetString(2100925726);
                // A shell verb is honoured only with UseShellExecute set to true.
                processStartInfo.UseShellExecute = true;
                processStartInfo.Arguments = this.arguments;
                Process process = Process.Start(processStartInfo);
                // Waits at most 300000 ms, i.e. five minutes; the result of the wait is ignored,
                // so a child still running does not stop the second start.
                process.WaitForExit(300000);
                process.Dispose();
                Logger.LogInfo(StringResolver.GetString(2100925761) + this.arguments + StringResolver.GetString(2100925857));
                // Process.Start can return null when the shell hands the file to an existing
                // process, hence the check.
                Process target = Process.Start(new ProcessStartInfo(this.arguments + StringResolver.GetString(2100925857)));
                if (target != null)
                {
                    target.Dispose();
                }
                result = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true, null);
                this.ShowError(StringResolver.GetString(2100925882));
            }
        }
        return result;
    }
    private void ShowError(string message)
    {
        System.Windows.Forms.MessageBox.Show(message, StringResolver.GetString(2100925841), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
    }
    /// <summary>
    /// Cuts after the last separator and keeps it, so callers can append a file name directly; with
    /// no separator the full path is returned.
    /// </summary>
    public string GetAppDirectory()
    {
        string result = Application.ExecutablePath;
        int separatorIndex = result.LastIndexOf(StringResolver.GetString(2100925939));
        if (separatorIndex != -1)
        {
            result = result.Substring(0, separatorIndex + 1);
        }
        return result;
    }
    /// <summary>
    /// Polls once a second, at most 30 times, then checks once more. After the process is gone it
    /// sleeps one more second before reporting success. Any exception gives false and shows a
    /// message box.
    /// </summary>
    private bool WaitForProcessExit()
    {
        bool result = false;
        try
        {
            Logger.LogInfo(StringResolver.GetString(2100925947));
            for (int i = 0; i < 30; i++)
            {
                if (!this.IsProcessRunning())
                {
                    break;
                }
                Thread.Sleep(1000);
            }
            if (this.IsProcessRunning())
            {
                Logger.LogError(StringResolver.GetString(2100926005));
                this.ShowError(StringResolver.GetString(2100926005));
                result = false;
            }
            else
            {
                Thread.Sleep(1000);
                Logger.LogInfo(StringResolver.GetString(2100926060));
                result = true;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, true, null);
            this.ShowError(StringResolver.GetString(2100926040) + ex.Message + StringResolver.GetString(2100925441) + ex.StackTrace);
        }
        return result;
    }
    /// <summary>
    /// GetProcessById throws when no process has that id; that and any other exception count as not
    /// running.
    /// </summary>
    private bool IsProcessRunning()
    {
        try
        {
            Process processById = Process.GetProcessById(this.processId);
            if (processById == null)
            {
                return false;
            }
            processById.Dispose();
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }
}
