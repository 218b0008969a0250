/*
 * Checks the update screen through UpdateView: progress text in megabytes, the moving light, the
 * confirm dialog's action or quit, warnings when a download stalls or the network is gone, and the
 * triple tap that clears downloads. Each test boots on Windows against a dead URL, and the view is
 * driven by direct calls and simulated frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void ProgressSizesAndLights()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        Engine.RunFrame(0.033f);
        Vector3 light = World.Ui.Find("background/TopLeft/imgLight1").position;
        // Sizes are given in bytes and shown in MB with two decimals: 2 * 1024 * 1024 bytes is
        // 2.00MB.
        UpdateView.Instance.SetDownloadSize(2 * 1024 * 1024);
        Assert.Equal("总计：2.00MB", World.Text("loading/lblRight"));
        // 512 KB of 2 MB shows as 0.50MB/2.00MB.
        UpdateView.Instance.SetCurrSize(512 * 1024);
        Assert.Equal("0.50MB/2.00MB", World.Text("loading/lblRight"));
        Assert.Equal("下载中...", World.Text("loading/lblLeft"));
        Assert.Equal("游戏正在更新中，请稍等", World.Text("loading/lblInfo"));
        Engine.RunFrame(0.033f);
        // The light moves between frames while loading.
        Assert.NotEqual(light.x, World.Ui.Find("background/TopLeft/imgLight1").position.x);
    }

    [Fact]
    public void ConfirmOkRunsItsActionOrQuits()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        Engine.RunFrame(0.033f);
        int quits = 0;
        Application.quitting += () => quits++;
        bool ran = false;
        // With an action, the OK button runs it and closes the dialog without quitting.
        UpdateView.Instance.OpenConfirm("again", () => ran = true);
        Assert.Equal("退出游戏", World.Text("confirm/btnOk/lblText"));
        World.Tap("confirm/btnOk");
        Assert.True(ran);
        Assert.Equal(0, quits);
        Assert.False(World.Active("confirm"));

        // Without an action, OK quits the application, which is counted through
        // Application.quitting.
        UpdateView.Instance.OpenConfirm("bye");
        Assert.Equal("bye", World.Text("confirm/lblConfirm"));
        World.Tap("confirm/btnOk");
        Assert.Equal(1, quits);
    }

    [Fact]
    public void StalledDownloadOrNoNetworkWarns()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        Engine.RunFrame(0.033f);
        UpdateView.Instance.SetDownloadSize(100);
        UpdateView.Instance.SetCurrSize(10);
        // Progress stays at 10 of 100 across long frames. There is no warning after two 31 s
        // frames, but there is one after four.
        Engine.RunFrame(31f);
        UpdateView.Instance.SetCurrSize(10);
        Engine.RunFrame(31f);
        Assert.False(World.Active("confirm"));
        Engine.RunFrame(31f);
        Engine.RunFrame(31f);
        Assert.True(World.Active("confirm"));
        Assert.Equal("网络不给力，前检查网络情况再重新登录试试", World.Text("confirm/lblConfirm"));

        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        Engine.RunFrame(0.033f);
        // With no network, a single 61 s frame without progress shows the unreachable message
        // instead.
        Application.internetReachability = NetworkReachability.NotReachable;
        UpdateView.Instance.SetDownloadSize(100);
        UpdateView.Instance.SetCurrSize(10);
        Engine.RunFrame(61f);
        Assert.Equal("网络不可用，前检查网络情况再重新登录试试", World.Text("confirm/lblConfirm"));
    }

    [Fact]
    public void ThreeTapsWithinThreeSecondsClearTheDownloads()
    {
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        Engine.RunFrame(0.033f);
        Directory.CreateDirectory(World.Sandbox + "/sub");
        File.WriteAllText(World.Sandbox + "/sub/a.txt", "a");
        File.WriteAllText(World.Sandbox + "/b.txt", "b");
        World.Tap("loading/topleft/btnVersion");
        World.Tap("loading/topleft/btnVersion");
        // A 3.1 s gap drops the first two taps, so the third tap starts a new count and clears
        // nothing.
        Engine.RunFrame(3.1f);
        World.Tap("loading/topleft/btnVersion");
        Assert.True(File.Exists(World.Sandbox + "/b.txt"));
        Assert.False(World.Active("confirm"));

        // These two taps follow the third within the time window, making three in a row, so the
        // sandbox is emptied and the restart notice is shown.
        World.Tap("loading/topleft/btnVersion");
        World.Tap("loading/topleft/btnVersion");
        Assert.Empty(Directory.GetFileSystemEntries(World.Sandbox));
        Assert.Equal("版本清除成功，请重新启动游戏进行更新", World.Text("confirm/lblConfirm"));
    }
}
