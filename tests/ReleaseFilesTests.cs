/*
 * Tests ReleaseFiles in three ways. A saved release description must load back intact, both from
 * its path and from raw bytes. Version strings must compare numerically. GetFileName must keep the
 * last path segment.
 */
using System;
using System.IO;
using BelroRia;
using Xunit;

public class ReleaseFilesTests
{
    [Fact]
    public void ReleaseListRoundTrips()
    {
        ReleaseFiles files = new ReleaseFiles();
        ReleaseInfo release = new ReleaseInfo { Version = "1.2.3", RequiresVersion = "1.0", ReleaseDate = "2026-12-14", Info = "notes" };
        release.FileList.Add(new FileItem { URL = "http://host/app/Main.exe", Hash = "ab12" });
        release.FileList.Add(new FileItem { URL = "lib\\Core.dll", Hash = "cd34" });
        // GetTempFileName creates an empty file, which SaveReleaseInfo then overwrites.
        string path = Path.GetTempFileName();
        files.SaveReleaseInfo(release, path);

        // Both load routes read the same saved data, so the loop checks that they agree.
        ReleaseInfo[] loaded = { files.LoadReleaseInfo(path), files.LoadReleaseInfoFromBytes(File.ReadAllBytes(path)) };
        File.Delete(path);
        foreach (ReleaseInfo info in loaded)
        {
            Assert.Equal("1.2.3", info.Version);
            Assert.Equal("1.0", info.RequiresVersion);
            Assert.Equal("2026-12-14", info.ReleaseDate);
            Assert.Equal("notes", info.Info);
            Assert.Equal(2, info.FileList.Count);
            Assert.Equal("lib\\Core.dll", info.FileList[1].URL);
            Assert.Equal("cd34", info.FileList[1].Hash);
        }
        // The file was deleted on the line above, so loading must return null rather than throw.
        Assert.Null(files.LoadReleaseInfo(path));
        // The "missing" directory does not exist, so the save must fail with an IOException or a
        // subclass of it.
        Assert.ThrowsAny<IOException>(() => files.SaveReleaseInfo(release, Path.Combine(path, "missing", "release.xml")));
    }

    [Fact]
    public void VersionsCompareAsNumbers()
    {
        ReleaseFiles files = new ReleaseFiles();
        // The comparison is numeric: 10 is greater than 9, whereas a text comparison would rank
        // "1.10" below "1.9".
        Assert.Equal(ReleaseFiles.VersionComparison.Newer, files.CompareVersionStrings("1.10", "1.9"));
        Assert.Equal(ReleaseFiles.VersionComparison.Same, files.CompareVersionStrings("1.2", "1.2.0"));
        // System.Version treats 2.1 and 2.1.0 as unequal, so these tests expect an absent
        // component to be treated as zero.
        Assert.Equal(ReleaseFiles.VersionComparison.Same, files.CompareWithVersion(new Version(2, 1), "2.1.0"));
        Assert.Equal(ReleaseFiles.VersionComparison.Same, files.CompareWithVersion(new Version(2, 1, 0), "2.1"));
        Assert.Throws<FormatException>(() => files.CompareVersionStrings("1..2", "1.2"));
        Assert.Throws<FormatException>(() => files.CompareWithVersion(new Version(1, 0), ""));
    }

    [Fact]
    public void GetFileNameKeepsLastName()
    {
        ReleaseFiles files = new ReleaseFiles();
        Assert.Equal("Main.exe", files.GetFileName("http://host/app/Main.exe"));
        // Backslash separators are split the same way as forward slashes.
        Assert.Equal("Core.dll", files.GetFileName("lib\\sub\\Core.dll"));
        // A lone leading slash is expected to stay in the result.
        Assert.Equal("/a", files.GetFileName("/a"));
    }
}
