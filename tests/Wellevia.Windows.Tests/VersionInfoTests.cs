/*
 * Tests that VersionInfo.Load reads Version and CompanyWeb from an XML file on disk.
 */
using System.IO;
using Wellevia.Windows;
using Xunit;

public class VersionInfoTests
{
    [Fact]
    public void LoadReadsVersionAndCompanyWeb()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<VersionInfo>\n  <Version>1.2.3</Version>\n  <CompanyWeb>www.example.com</CompanyWeb>\n</VersionInfo>");
        var info = new VersionInfo();
        info.Load(path);
        // Deleting before the asserts leaves no temp file even when one fails.
        File.Delete(path);
        Assert.Equal("1.2.3", info.Version);
        Assert.Equal("www.example.com", info.CompanyWeb);
    }
}
