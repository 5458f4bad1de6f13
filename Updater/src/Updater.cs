/*
 * HashUtility turns file bytes or UTF-8 text into hex digest strings. Updater.RunUpdate reads
 * release info from a path built on the executable's directory. It hands each listed file name,
 * except one excluded name, to ReleaseFiles.MoveFileIfExists along with the app directory and the
 * destination given at construction. Any failure is logged, shown in a message box and reported as
 * false.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public sealed class HashUtility
{
    /// <summary>
    /// One shared encoder, reused by both text hashing methods.
    /// </summary>
    private static UTF8Encoding utf8 = new UTF8Encoding();
    /// <summary>
    /// BitConverter.ToString writes the digest as uppercase hex byte pairs joined by '-'; every
    /// match of the resolved string is then replaced with empty.
    /// </summary>
    private static string Sha1Hex(byte[] data)
    {
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        return BitConverter.ToString(sha1.ComputeHash(data)).Replace(StringResolver.GetString(1413753384), string.Empty);
    }


    /// <summary>
    /// If creating or running the SHA-256 provider throws, the SHA-1 text is written twice and the
    /// first 64 characters are returned.
    /// </summary>
    private static string Sha256Hex(byte[] data)
    {
        SHA256CryptoServiceProvider sha256;
        try
        {
            sha256 = new SHA256CryptoServiceProvider();
            return BitConverter.ToString(sha256.ComputeHash(data)).Replace(StringResolver.GetString(1413753384), string.Empty);
        }
        catch (Exception)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            string hex = BitConverter.ToString(sha1.ComputeHash(data)).Replace(StringResolver.GetString(1413753384), string.Empty);
            // A SHA-1 digest is 20 bytes, so the doubled text is long enough for Substring(0, 64).
            return (hex + hex).Substring(0, 64);
        }
    }

    /// <summary>
    /// Reads the whole file into memory and uses SHA-1, not SHA-256; read errors propagate to the
    /// caller.
    /// </summary>
    public static string HashFile(string path)
    {
        byte[] data = File.ReadAllBytes(path);
        return Sha1Hex(data);
    }

    public static string HashTextSha1(string text)
    {
        return Sha1Hex(utf8.GetBytes(text));
    }

    public static string HashTextSha256(string text)
    {
        return Sha256Hex(utf8.GetBytes(text));
    }

}

public sealed class Updater
{
    /// <summary>
    /// Set once by the constructor and only read by GetDestinationDirectory.
    /// </summary>
    private string destinationDirectory;
    public Updater(string destination)
    {
        destinationDirectory = destination;
    }

    /// <summary>
    /// Modal box with a single OK button; it blocks until dismissed.
    /// </summary>
    private void ShowError(string message)
    {
        System.Windows.Forms.MessageBox.Show(message, StringResolver.GetString(1413753665), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Returns true only when release info loads as non-null and the loop finishes without
    /// throwing.
    /// </summary>
    public bool RunUpdate()
    {
        bool success = false;
        try
        {
            ReleaseFiles releaseFiles = new ReleaseFiles();
            Logger.LogInfo(StringResolver.GetString(1413753696) + GetAppDirectory() + StringResolver.GetString(1413752976));
            // GetAppDirectory keeps the matched character at its end, so the file name is appended
            // directly.
            BelroRia.ReleaseInfo release = releaseFiles.LoadReleaseInfo(GetAppDirectory() + StringResolver.GetString(1413752976));
            if (release != null)
            {
                Logger.LogInfo(StringResolver.GetString(1413752974) + release.FileList.Count + StringResolver.GetString(1413753016));
                foreach (BelroRia.FileItem item in release.FileList)
                {
                    Logger.LogInfo(StringResolver.GetString(1413753007) + item.URL);
                    string fileName = releaseFiles.GetFileName(item.URL);
                    Logger.LogInfoTagged(StringResolver.GetString(1413753048) + fileName);
                    // Both sides are lowercased, so the excluded name matches in any case and that
                    // file is left in place.
                    if (!fileName.ToLower().Equals(StringResolver.GetString(1413753037).ToLower()))
                    {
                        // Argument order is file name, source directory, then destination
                        // directory.
                        releaseFiles.MoveFileIfExists(fileName, GetAppDirectory(), GetDestinationDirectory());
                    }
                }
                Logger.LogInfo(StringResolver.GetString(1413753080));
                // If a move throws, control jumps to the catch and success stays false, but files
                // already moved stay moved.
                success = true;
            }
            else
            {
                Logger.LogInfo(StringResolver.GetString(1413752854));
                ShowError(StringResolver.GetString(1413752840));
            }
        }
        catch (Exception ex)
        {
            // Logged before the message box so the record exists even while the box is open.
            Logger.LogException(ex, true, null);
            ShowError(StringResolver.GetString(1413752868) + ex.Message + StringResolver.GetString(1413753525) + ex.StackTrace);
        }
        return success;
    }

    public string GetAppDirectory()
    {
        string path = System.Windows.Forms.Application.ExecutablePath;
        // For example, if the last match is at index 6, the first 7 characters are kept; with no
        // match the full executable path is returned.
        int index = path.LastIndexOf(StringResolver.GetString(1413752914));
        if (index != -1)
        {
            path = path.Substring(0, index + 1);
        }
        return path;
    }

    public string GetDestinationDirectory()
    {
        return destinationDirectory;
    }
}
