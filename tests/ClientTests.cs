using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using WindowsClient;
using Xunit;

public class ClientTests
{
    [Fact]
    public void SecondCopyIsSeenOnlyWhileTheFirstRuns()
    {
        string lockPath = Path.Combine(Path.GetTempPath(), "WindowsClient.lock");
        File.Delete(lockPath);
        Process first = Process.Start("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WindowsClient.exe") + "\"");
        try
        {
            for (int i = 0; i < 100 && !File.Exists(lockPath); i++) Thread.Sleep(100);
            Thread.Sleep(1000);
            Assert.True(VelvenoCommon.IsExeRunning());
        }
        finally
        {
            first.Kill();
            first.WaitForExit();
        }
        Assert.False(VelvenoCommon.IsExeRunning());
    }

    [Fact]
    public void MainWindowHandsMyClassToTheBrowserAndOpensTheUrlSetting()
    {
        using (frmMain form = new frmMain())
        {
            WebKit.WebKitBrowser browser = Assert.IsType<WebKit.WebKitBrowser>(Assert.Single(form.Controls));
            Assert.IsType<myClass>(browser.ObjectForScripting);
            Assert.Equal(ConfigurationManager.AppSettings["url"], browser.Text);
        }
    }
}
