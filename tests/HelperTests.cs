/*
 * Exercises the helper panel hidden behind the version button: opening it with three taps,
 * clearing the download sandbox, and building the device info text from two IP lookups made
 * through a proxy. It also checks the message shown when a lookup fails, and copying the info on
 * Android. Pages are reached by tapping named UI paths, and results are read back from label text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Three taps on btnVersion2 open the panel; the check after the second tap shows that two taps
    /// are not enough.
    /// </summary>
    private static void OpenHelper()
    {
        Engine.RunFrame(0.033f);
        World.Tap("btnVersion2");
        World.Tap("btnVersion2");
        Assert.False(World.Active("HelperView"));
        World.Tap("btnVersion2");
        Assert.True(World.Active("HelperView"));
    }

    [Fact]
    public void ClearCacheEmptiesTheDownloads()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        OpenHelper();
        Directory.CreateDirectory(World.Sandbox + "/sub");
        File.WriteAllText(World.Sandbox + "/a.txt", "a");
        // Choosing the clear option only marks it as selected. BtnSure carries out the choice,
        // deleting every file and folder in the sandbox and showing the restart notice.
        World.Tap("HelperView/HomePage/BtnClear");
        Assert.True(World.Active("HelperView/HomePage/BtnClear/imgSelectClear"));
        World.Tap("HelperView/BtnSure");
        Assert.Empty(Directory.GetFileSystemEntries(World.Sandbox));
        Assert.Equal("版本清除成功，请重新启动游戏进行更新", World.Text("confirm/lblConfirm"));
    }

    [Fact]
    public void MyInfoShowsTheDeviceNetworkAndIpLines()
    {
        IWebProxy proxy = HttpClient.DefaultProxy;
        using (TestServer server = new TestServer()) {
            // Through the proxy the server receives full URLs, which TestServer reduces to path
            // and query. The first lookup returns the device address as cli and the DNS address
            // under dns, and each address is then looked up by ip to get its location and carrier.
            server.Files["/?key=YOUR_KEY&form=json"] = Encoding.UTF8.GetBytes("{\"cli\":\"1.2.3.4\",\"dns\":[\"5.6.7.8\"]}");
            foreach (string ip in new string[] { "1.2.3.4", "5.6.7.8" }) {
                server.Files["/service/getIpInfo.php?ip=" + ip] = Encoding.UTF8.GetBytes("{\"code\":0,\"data\":{\"ip\":\"" + ip
                    + "\",\"country\":\"中国\",\"area\":\"华东\",\"region\":\"浙江\",\"city\":\"杭州\",\"isp\":\"电信" + ip + "\"}}");
            }
            try {
                // The default proxy is process-wide, so the finally block restores it even when an
                // assertion fails.
                HttpClient.DefaultProxy = new WebProxy(server.Url);
                World.Boot(RuntimePlatform.LinuxPlayer, server.Url);
                // A carrier data connection is shown as 4G in the network line.
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                OpenHelper();
                World.Tap("HelperView/HomePage/BtnInfo");
                World.Tap("HelperView/BtnSure");
                Assert.True(World.Active("HelperView/MyInfo"));
                Assert.False(World.Active("HelperView/HomePage"));
                Assert.True(World.RunUntil(() => World.Text("HelperView/MyInfo/lblMyInfo").Contains("电信1.2.3.4")));
            } finally {
                HttpClient.DefaultProxy = proxy;
            }
            string info = World.Text("HelperView/MyInfo/lblMyInfo");
            Assert.Contains("异常：0 / 0\n", info);
            Assert.Contains("平台：" + Application.bundleIdentifier + "\n", info);
            // The version line pairs the apk and resource versions from the package: apk:1.0 and
            // the default res:1.0.0.
            Assert.Contains("版本：1.0 / 1.0.0\n", info);
            Assert.Contains("型号：" + SystemInfo.deviceModel + "\n", info);
            Assert.Contains("网络：4G\n", info);
            Assert.Contains("出口DNS：5.6.7.8 / 中国,华东,浙江,杭州,电信5.6.7.8\n", info);
            Assert.Contains("我的IP：1.2.3.4 / 中国,华东,浙江,杭州,电信1.2.3.4\n", info);
            Assert.Contains("日志文件路径：" + World.DataPath + "/outlog2.txt\n", info);
        }
    }

    [Fact]
    public void IpLookupFailureShowsItsMessage()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        IWebProxy proxy = HttpClient.DefaultProxy;
        try {
            // Every lookup is sent through a port with no listener, so it fails.
            HttpClient.DefaultProxy = new WebProxy(World.DeadUrl());
            OpenHelper();
            // Waits for all coroutines to finish, so the failure text is already in place before
            // the proxy is restored.
            Assert.True(World.RunUntil(() => Engine.RunningCoroutines == 0));
        } finally {
            HttpClient.DefaultProxy = proxy;
        }
        World.Tap("HelperView/HomePage/BtnInfo");
        World.Tap("HelperView/BtnSure");
        Assert.Contains("我的IP：获取失败：", World.Text("HelperView/MyInfo/lblMyInfo"));
    }

    [Fact]
    public void CopyReachesTheActivityAndSureTwiceCloses()
    {
        // On Android the copy goes through the current activity, and that call shows up here as a
        // line written to Console.
        World.Boot(RuntimePlatform.Android, World.DeadUrl());
        OpenHelper();
        World.Tap("HelperView/HomePage/BtnInfo");
        World.Tap("HelperView/BtnSure");
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try {
            World.Tap("HelperView/MyInfo/BtnCopy");
        } finally {
            Console.SetOut(console);
        }
        // The copied text starts with the time line and leaves out the log file path.
        Assert.StartsWith("currentActivity.CopyTextToPhone(时间：", printed.ToString());
        Assert.DoesNotContain("日志文件路径", printed.ToString());

        // After a second copy and choosing the log option, the first Sure keeps the panel open and
        // only the second one closes it.
        World.Tap("HelperView/MyInfo/BtnCopy");
        World.Tap("HelperView/HomePage/BtnLog");
        World.Tap("HelperView/BtnSure");
        Assert.True(World.Active("HelperView"));
        World.Tap("HelperView/BtnSure");
        Assert.False(World.Active("HelperView"));
    }
}
