/*
 * Helpers for release data: file names from paths, XML reading and writing of ReleaseInfo, version
 * comparison and moving a file between directories. Both load methods return null on a missing
 * file or any error, logging the error, while SaveReleaseInfo lets errors reach the caller.
 * Version comparisons use only the first three dot-separated numbers.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BelroRia;

public sealed class ReleaseFiles
{
    public ReleaseFiles()
    {
    }
    /// <summary>
    /// Takes the text after the last '\\' or '/'; a separator at index 0 counts as none, so "/a"
    /// stays "/a" while "dir\\app.xml" gives "app.xml".
    /// </summary>
    public string GetFileName(string path)
    {
        string text = path;
        int separatorIndex = path.LastIndexOfAny(new char[]
        {
            '\\',
            '/'
        });
        if (separatorIndex > 0)
        {
            text = text.Substring(separatorIndex + 1);
        }
        return text;
    }
    /// <summary>
    /// Same logic and results as GetFileName.
    /// </summary>
    public string GetLeafName(string path)
    {
        string text = path;
        int separatorIndex = path.LastIndexOfAny(new char[]
        {
            '\\',
            '/'
        });
        if (separatorIndex > 0)
        {
            text = text.Substring(separatorIndex + 1);
        }
        return text;
    }
    /// <summary>
    /// Returns null when the file is missing or cannot be deserialized. XmlResolver is null so
    /// external resources named in the document are not resolved.
    /// </summary>
    public ReleaseInfo LoadReleaseInfo(string path)
    {
        ReleaseInfo releaseInfo = null;
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ReleaseInfo));
        XmlTextReader xmlReader = null;
        try
        {
            if (File.Exists(path))
            {
                xmlReader = new XmlTextReader(path);
                xmlReader.XmlResolver = null;
                releaseInfo = (ReleaseInfo)xmlSerializer.Deserialize(xmlReader);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, true, null);
        }
        finally
        {
            if (xmlReader != null)
            {
                xmlReader.Close();
            }
        }
        return releaseInfo;
    }
    /// <summary>
    /// Null data throws inside the try, so it also ends as a logged error and a null result.
    /// </summary>
    public ReleaseInfo LoadReleaseInfoFromBytes(byte[] data)
    {
        ReleaseInfo releaseInfo = null;
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ReleaseInfo));
        XmlTextReader xmlReader = null;
        try
        {
            MemoryStream input = new MemoryStream(data);
            xmlReader = new XmlTextReader(input);
            xmlReader.XmlResolver = null;
            releaseInfo = (ReleaseInfo)xmlSerializer.Deserialize(xmlReader);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, true, null);
        }
        finally
        {
            if (xmlReader != null)
            {
                xmlReader.Close();
            }
        }
        return releaseInfo;
    }
    /// <summary>
    /// Any error reaches the caller, after the writer is closed.
    /// </summary>
    public void SaveReleaseInfo(ReleaseInfo releaseInfo, string path)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ReleaseInfo));
        XmlWriter xmlWriter = null;
        try
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };
            // XmlWriter.Create replaces an existing file at path.
            xmlWriter = XmlWriter.Create(path, settings);
            xmlSerializer.Serialize(xmlWriter, releaseInfo);
        }
        finally
        {
            if (xmlWriter != null)
            {
                xmlWriter.Close();
            }
        }
    }
    /// <summary>
    /// Cuts at the last separator past index 0; if the rest ends with a fixed suffix, its last two
    /// characters are removed.
    /// </summary>
    public string StripSuffix(string name)
    {
        string text = name;
        int separatorIndex = name.LastIndexOf(StringResolver.GetString(2100925456));
        if (separatorIndex > 0)
        {
            text = text.Substring(0, separatorIndex);
        }
        if (text.EndsWith(StringResolver.GetString(2100925573)))
        {
            text = text.Substring(0, text.Length - 2);
        }
        return text;
    }
    /// <summary>
    /// Compares only major, minor and build, and the result describes version relative to other.
    /// Missing parts of other count as 0, and extra parts are ignored. A non-numeric or empty part
    /// throws FormatException. A Version with only two parts has Build -1, which counts as 0, so
    /// 2.1 against "2.1.0" gives Same.
    /// </summary>
    public ReleaseFiles.VersionComparison CompareWithVersion(Version version, string other)
    {
        string[] parts = other.Split(new char[]
        {
            '.'
        });
        int major = 0;
        int minor = 0;
        int build = 0;
        if (parts.Length >= 1)
        {
            major = Convert.ToInt32(parts[0]);
        }
        if (parts.Length >= 2)
        {
            minor = Convert.ToInt32(parts[1]);
        }
        if (parts.Length >= 3)
        {
            build = Convert.ToInt32(parts[2]);
        }
        // The first part that differs decides, e.g. 3.0 against "2.9.9" is Newer at the major
        // step.
        if (version.Major > major)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (version.Major < major)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (version.Minor > minor)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (version.Minor < minor)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (Math.Max(version.Build, 0) > build)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (Math.Max(version.Build, 0) < build)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        return ReleaseFiles.VersionComparison.Same;
    }
    /// <summary>
    /// Result describes first relative to second, comparing major, minor and build as numbers, so
    /// "1.10" is Newer than "1.9" and "1.2" against "1.2.0" is Same. Extra parts are ignored; an
    /// empty or non-numeric part throws FormatException.
    /// </summary>
    public ReleaseFiles.VersionComparison CompareVersionStrings(string first, string second)
    {
        string[] firstParts = first.Split(new char[]
        {
            '.'
        });
        int firstMajor = 0;
        int firstMinor = 0;
        int firstBuild = 0;
        string[] secondParts = second.Split(new char[]
        {
            '.'
        });
        int secondMajor = 0;
        int secondMinor = 0;
        int secondBuild = 0;
        if (firstParts.Length >= 1)
        {
            firstMajor = Convert.ToInt32(firstParts[0]);
        }
        if (firstParts.Length >= 2)
        {
            firstMinor = Convert.ToInt32(firstParts[1]);
        }
        if (firstParts.Length >= 3)
        {
            firstBuild = Convert.ToInt32(firstParts[2]);
        }
        if (secondParts.Length >= 1)
        {
            secondMajor = Convert.ToInt32(secondParts[0]);
        }
        if (secondParts.Length >= 2)
        {
            secondMinor = Convert.ToInt32(secondParts[1]);
        }
        if (secondParts.Length >= 3)
        {
            secondBuild = Convert.ToInt32(secondParts[2]);
        }
        if (firstMajor > secondMajor)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (firstMajor < secondMajor)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (firstMinor > secondMinor)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (firstMinor < secondMinor)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (firstBuild > secondBuild)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (firstBuild < secondBuild)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        return ReleaseFiles.VersionComparison.Same;
    }
    /// <summary>
    /// The source path puts a separator string between directory and name, but the target is
    /// targetDirectory + fileName directly, so targetDirectory must end with its separator. The
    /// target is deleted first because File.Move fails when the destination exists; File.Delete
    /// does nothing when the file is missing. Errors from Delete or Move reach the caller.
    /// </summary>
    public void MoveFileIfExists(string fileName, string sourceDirectory, string targetDirectory)
    {
        Logger.LogInfoTagged(StringResolver.GetString(2100925580) + sourceDirectory + StringResolver.GetString(2100925679) + fileName);
        if (File.Exists(sourceDirectory + StringResolver.GetString(2100925679) + fileName))
        {
            Logger.LogInfoTagged(StringResolver.GetString(2100925691) + targetDirectory + fileName);
            File.Delete(targetDirectory + fileName);
            Logger.LogInfoTagged(StringResolver.GetString(2100925646) + sourceDirectory + StringResolver.GetString(2100925679) + fileName + StringResolver.GetString(2100925731) + targetDirectory + fileName);
            File.Move(sourceDirectory + StringResolver.GetString(2100925679) + fileName, targetDirectory + fileName);
            Logger.LogInfoTagged(StringResolver.GetString(2100925743));
        }
    }
    /// <summary>
    /// Values start at 1, so a default of 0 matches none of them.
    /// </summary>
    public enum VersionComparison
    {
        Newer = 1,
        Same = 2,
        Older = 3
    }
}
