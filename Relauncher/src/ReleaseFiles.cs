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
    /// Only a separator after index 0 is stripped, so "/a" comes back unchanged. A path with no
    /// separator is returned whole.
    /// </summary>
    public string GetFileName(string path)
    {
        string text = path;
        int num = path.LastIndexOfAny(new char[]
        {
            '\\',
            '/'
        });
        if (num > 0)
        {
            text = text.Substring(num + 1);
        }
        return text;
    }
    /// <summary>
    /// Behaves exactly like GetFileName.
    /// </summary>
    public string GetLeafName(string path)
    {
        string text = path;
        int num = path.LastIndexOfAny(new char[]
        {
            '\\',
            '/'
        });
        if (num > 0)
        {
            text = text.Substring(num + 1);
        }
        return text;
    }
    /// <summary>
    /// Returns null when the file is missing or cannot be parsed, and logs parse failures. The
    /// resolver is cleared so external references in the document are not fetched.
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
    /// Same as LoadReleaseInfo but reads from memory. Null data throws inside the try, so the
    /// result is null.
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
            xmlWriter = XmlWriter.Create(path, settings);
            xmlSerializer.Serialize(xmlWriter, releaseInfo);
        }
        catch (Exception)
        {
            throw;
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
    /// Removes the last extension, then removes the final two characters if the remaining name ends
    /// with the resolved suffix.
    /// </summary>
    public string StripSuffix(string name)
    {
        string text = name;
        int num = name.LastIndexOf(StringResolver.GetString(2100925456));
        if (num > 0)
        {
            text = text.Substring(0, num);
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
        string[] array = other.Split(new char[]
        {
            '.'
        });
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        if (array.Length >= 1)
        {
            num = Convert.ToInt32(array[0]);
        }
        if (array.Length >= 2)
        {
            num2 = Convert.ToInt32(array[1]);
        }
        if (array.Length >= 3)
        {
            num3 = Convert.ToInt32(array[2]);
        }
        if (version.Major > num)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (version.Major < num)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (version.Minor > num2)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (version.Minor < num2)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (Math.Max(version.Build, 0) > num3)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (Math.Max(version.Build, 0) < num3)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        return ReleaseFiles.VersionComparison.Same;
    }
    /// <summary>
    /// Same rules for two strings, with the result describing first relative to second. Parts are
    /// compared as numbers, so "1.10" is Newer than "1.9", and "1.2" equals "1.2.0". An empty
    /// string throws FormatException.
    /// </summary>
    public ReleaseFiles.VersionComparison CompareVersionStrings(string first, string second)
    {
        string[] array = first.Split(new char[]
        {
            '.'
        });
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        string[] array2 = second.Split(new char[]
        {
            '.'
        });
        int num4 = 0;
        int num5 = 0;
        int num6 = 0;
        if (array.Length >= 1)
        {
            num = Convert.ToInt32(array[0]);
        }
        if (array.Length >= 2)
        {
            num2 = Convert.ToInt32(array[1]);
        }
        if (array.Length >= 3)
        {
            num3 = Convert.ToInt32(array[2]);
        }
        if (array2.Length >= 1)
        {
            num4 = Convert.ToInt32(array2[0]);
        }
        if (array2.Length >= 2)
        {
            num5 = Convert.ToInt32(array2[1]);
        }
        if (array2.Length >= 3)
        {
            num6 = Convert.ToInt32(array2[2]);
        }
        if (num > num4)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (num < num4)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (num2 > num5)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (num2 < num5)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        if (num3 > num6)
        {
            return ReleaseFiles.VersionComparison.Newer;
        }
        if (num3 < num6)
        {
            return ReleaseFiles.VersionComparison.Older;
        }
        return ReleaseFiles.VersionComparison.Same;
    }
    /// <summary>
    /// A separator is inserted after sourceDirectory, but targetDirectory must already end with
    /// one. The target is deleted first because File.Move fails when the destination exists.
    /// Nothing happens when the source is missing.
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
    public enum VersionComparison
    {
        Newer = 1,
        Same = 2,
        Older = 3
    }
}
