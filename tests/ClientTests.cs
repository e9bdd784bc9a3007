/*
 * Runs the client for real: a second process, a real form, and a loopback HttpListener that Serve
 * starts for each test. Serve records the request body so tests can check the exact multipart text
 * or downloaded bytes. It also answers with a fixed reply.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsClient;
using Xunit;

public class ClientTests
{
    [Fact]
    public void SecondCopyIsSeenOnlyWhileTheFirstRuns()
    {
        string lockPath = Path.Combine(Path.GetTempPath(), "WindowsClient.lock");
        // Deleting any old lock file makes the loop below wait for this launch only.
        File.Delete(lockPath);
        Process first = Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WindowsClient.exe") + "\"");
        try
        {
            // Polls up to 100 times at 100 ms, about 10 seconds, for the lock file, then allows
            // one more second before checking.
            for (int i = 0; i < 100 && !File.Exists(lockPath); i++) Thread.Sleep(100);
            Thread.Sleep(1000);
            Assert.True(VelvenoCommon.IsExeRunning());
        }
        finally
        {
            // Killing the process and waiting for it to exit is what lets the final assert expect
            // that no copy is running.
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
            // Assert.Single fails unless the browser is the form's only control.
            WebKit.WebKitBrowser browser = Assert.IsType<WebKit.WebKitBrowser>(Assert.Single(form.Controls));
            Assert.IsType<myClass>(browser.ObjectForScripting);
            // The test expects browser.Text to hold the address the form navigated to.
            Assert.Equal(ConfigurationManager.AppSettings["url"], browser.Text);
        }
    }

    [Fact]
    public void UploadPostsEachFieldOnceAndTheFileAsPicfile()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "file bytes");
        string reply = null;
        string body = Encoding.UTF8.GetString(Serve(Encoding.UTF8.GetBytes("saved"), url =>
        {
            VelvenoHttpClass http = new VelvenoHttpClass(url);
            http.AddParam("name", "first");
            // A repeated name: the assert below expects only the first value, first, in the body.
            http.AddParam("name", "second");
            http.AddParam(new OpenFileDialog { FileName = file });
            using (StreamReader reader = new StreamReader(http.GetResponse().GetResponseStream()))
            {
                reply = reader.ReadToEnd();
            }
        }));
        // The boundary is read back from the body: the text from index 4 up to the next CRLF, so
        // four characters must come before it.
        string boundary = body.Substring(4, body.IndexOf("\r\n", 4) - 4);
        Assert.Equal("saved", reply);
        Assert.Contains("\r\nContent-Disposition: form-data; name=\"name\"\r\n\r\nfirst\r\n--" + boundary + "\r\n", body);
        Assert.DoesNotContain("second", body);
        // The file must be the last part, named picfile, with content type *.*, followed by the
        // closing boundary ending in two dashes.
        Assert.EndsWith("name=\"picfile\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: *.*\r\n\r\nfile bytes\r\n--" + boundary + "--\r\n", body);
    }

    [Fact]
    public void DownloadSavesTheFileAndShowsProgressInThePage()
    {
        byte[] served = new byte[3000];
        // A fixed seed gives the same 3000 bytes on every run.
        new Random(1).NextBytes(served);
        string path = Path.GetTempFileName();
        WebKit.WebKitBrowser browser = new WebKit.WebKitBrowser();
        string returned = null;
        Serve(served, url => returned = new myClass(browser).Download(url, path));
        Assert.Equal(path, returned);
        Assert.Equal(served, File.ReadAllBytes(path));
        // Expects the last progress script the page was given, at 100.00%.
        Assert.Equal("Processing('下载进度：100.00%')", browser.Text);
    }

    // Runs client against an HttpListener on 127.0.0.1 that answers one request with reply,
    // and returns the body that request carried.
    static byte[] Serve(byte[] reply, Action<string> client)
    {
        // Binding to port 0 lets the system pick a free port. The probe is stopped so HttpListener
        // can then claim that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        MemoryStream received = new MemoryStream();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(url);
            listener.Start();
            // The server runs on its own task because the client call blocks until it gets the
            // reply.
            Task server = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Request.InputStream.CopyTo(received);
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            client(url);
            // If no request arrives within 10 seconds the test fails instead of hanging.
            Assert.True(server.Wait(10000));
        }
        return received.ToArray();
    }
}
