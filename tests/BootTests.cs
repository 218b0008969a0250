/*
 * Drives the boot sequence end to end. Each test boots a fresh scene through World.Boot, sometimes
 * with a TestServer acting as the CDN, then runs frames until a log line or the confirm dialog
 * appears. The checks cover the resource update path: version comparison, the asset list and the
 * download into the sandbox. They also cover the error codes shown when a step fails, the desktop
 * path that skips updating, and the retry count of HttpUtils2.Request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Read once, when BootTests is first used, from the build output's StreamingAssets folder,
    /// which is the folder World.Scene copies into the package. The CDN serves these same bytes,
    /// and the download test compares the sandbox copy against them.
    /// </summary>
    private static readonly byte[] CodeLib = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "assembly-csharp.assetbundle"));

    /// <summary>A CDN holding version.assetbundle and an asset list with the code library at its listed path.</summary>
    private static TestServer Cdn(string version)
    {
        TestServer cdn = new TestServer();
        cdn.Files["/StreamingAssets/version.assetbundle"] = Encoding.UTF8.GetBytes(version);
        // An asset list entry is three newline-terminated lines: the relative path, the lowercase
        // hex MD5 of the bytes, and the byte length.
        cdn.Files["/StreamingAssets/assetslist.assetbundle"] = Encoding.UTF8.GetBytes("StreamingAssets/assembly-csharp.assetbundle\n"
            + Convert.ToHexString(MD5.HashData(CodeLib)).ToLowerInvariant() + "\n" + CodeLib.Length + "\n");
        // Listed paths are resolved under the CDN's /StreamingAssets/ folder, which is why the
        // folder name appears twice in this key.
        cdn.Files["/StreamingAssets/StreamingAssets/assembly-csharp.assetbundle"] = CodeLib;
        return cdn;
    }

    private static List<string> Logs()
    {
        List<string> logs = new List<string>();
        // The handler is never removed. Callers create the list right after World.Boot, so it
        // holds the condition text of messages logged from then on.
        Application.logMessageReceived += (condition, stackTrace, type) => logs.Add(condition);
        return logs;
    }

    [Fact]
    public void StartDownloadsTheNewerFilesThenStartsMain()
    {
        // The package ships res:1.0.0 (World.Scene's default) and the server offers 1.0.1, so the
        // resource update runs and downloads the one listed file.
        using (TestServer cdn = Cdn("apk:1.0\nres:1.0.1\n")) {
            World.Boot(RuntimePlatform.LinuxPlayer, cdn.Url);
            List<string> logs = Logs();
            Assert.True(World.RunUntil(() => logs.Contains("Main started: the game's code is running")));
            Assert.Equal(CodeLib, File.ReadAllBytes(World.Sandbox + "/assembly-csharp.assetbundle"));
            Assert.Equal("当前版本：1.0.1", World.Text("loading/topleft/btnVersion/lblCurrVersion"));
            Assert.Equal("最新版本：1.0.1", World.Text("loading/topleft/btnVersion/lblNewVersion"));
            // Progress counts downloaded bytes, which here is one file of CodeLib.Length bytes.
            Assert.Equal(CodeLib.Length, ClientUpdate.downedSize);
            Assert.True(ClientUpdate.updateFinish);
            // The server's version file ends up saved in the sandbox, so later boots compare
            // against it.
            Assert.Equal("apk:1.0\nres:1.0.1\n", File.ReadAllText(World.Sandbox + "/version.assetbundle"));
        }
    }

    [Fact]
    public void NoServerStopsTheUpdateWithItsErrorCode()
    {
        // Nothing listens at a dead URL, so fetching the version file fails and the dialog text
        // ends with code 1005 in full-width parentheses.
        World.Boot(RuntimePlatform.LinuxPlayer, World.DeadUrl());
        List<string> logs = Logs();
        Assert.True(World.RunUntil(() => World.Active("confirm")));
        Assert.EndsWith("（1005）", World.Text("confirm/lblConfirm"));
        // About one more second of frames, to show that the failure stops the boot rather than
        // just delaying Main.
        for (int i = 0; i < 30; i++) {
            Engine.RunFrame(0.033f);
        }
        Assert.DoesNotContain(logs, log => log.StartsWith("Main started"));

        using (TestServer cdn = Cdn("apk:1.0\nres:1.0.1\n")) {
            // The version file and asset list are served but the listed file answers 404. That is
            // reported as 1007 and leaves updateFinish false.
            cdn.Files.Remove("/StreamingAssets/StreamingAssets/assembly-csharp.assetbundle");
            World.Boot(RuntimePlatform.LinuxPlayer, cdn.Url);
            Assert.True(World.RunUntil(() => World.Active("confirm")));
            Assert.EndsWith("（1007）", World.Text("confirm/lblConfirm"));
            Assert.False(ClientUpdate.updateFinish);
        }
    }

    [Fact]
    public void NewerServerApkAsksForTheNewVersion()
    {
        using (TestServer cdn = Cdn("apk:1.10\nres:1.0.1\n")) {
            World.Boot(RuntimePlatform.LinuxPlayer, cdn.Url);
            // Written after Boot but before any frame runs, replacing the package version that
            // Scene wrote. Server apk 1.10 must rank above 1.9, which holds only when the parts
            // are compared as numbers.
            File.WriteAllText(Application.streamingAssetsPath + "/version.assetbundle", "apk:1.9\nres:1.0.0\n");
            List<string> logs = Logs();
            Assert.True(World.RunUntil(() => World.Active("confirm")));
            Assert.Equal(UpdateView.Instance.IOSUpdateViewText, World.Text("confirm/lblConfirm"));
            // The update stops at the prompt, so nothing is downloaded.
            Assert.False(File.Exists(World.Sandbox + "/assembly-csharp.assetbundle"));
            Assert.DoesNotContain(logs, log => log.StartsWith("Main started"));
        }
    }

    [Fact]
    public void NewerPackageEmptiesTheSandbox()
    {
        // Newer resources in the package, then a newer apk version (1.10 after 1.9).
        foreach (string[] versions in new string[][] { new string[] { "apk:1.0\nres:1.0.1\n", "apk:1.0\nres:1.0.2\n" },
            new string[] { "apk:1.9\nres:1.0.2\n", "apk:1.10\nres:1.0.2\n" } }) {
            // Server and package carry the same newer version, while the sandbox holds an older
            // version file plus a stray folder. Booting must delete the sandbox contents before
            // going on to Main.
            using (TestServer cdn = Cdn(versions[1])) {
                World.Boot(RuntimePlatform.LinuxPlayer, cdn.Url);
                File.WriteAllText(Application.streamingAssetsPath + "/version.assetbundle", versions[1]);
                Directory.CreateDirectory(World.Sandbox + "/old");
                File.WriteAllText(World.Sandbox + "/version.assetbundle", versions[0]);
                File.WriteAllText(World.Sandbox + "/old/stale.txt", "stale");
                List<string> logs = Logs();
                Assert.True(World.RunUntil(() => logs.Contains("Main started: the game's code is running")));
                Assert.False(Directory.Exists(World.Sandbox + "/old"));
                // Once the sandbox is cleared, the label shows the package's version.
                Assert.Equal("当前版本：1.0.2", World.Text("btnVersion2/lblVersion"));
            }
        }
    }

    [Fact]
    public void DesktopSkipsTheUpdateAndAMissingCodeLibraryShows1010()
    {
        // A desktop player skips the update entirely, so a dead CDN still reaches Main, and the
        // label shows "-" because no resource version is known.
        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        List<string> logs = Logs();
        Assert.True(World.RunUntil(() => logs.Contains("Main started: the game's code is running")));
        Assert.Equal("当前版本：-", World.Text("btnVersion2/lblVersion"));

        World.Boot(RuntimePlatform.WindowsPlayer, World.DeadUrl());
        // With the code library removed from the package there is nothing to load, and this is
        // reported as 1010.
        File.Delete(Application.streamingAssetsPath + "/assembly-csharp.assetbundle");
        Assert.True(World.RunUntil(() => World.Active("confirm")));
        Assert.EndsWith("（1010）", World.Text("confirm/lblConfirm"));
    }

    [Fact]
    public void RequestTriesThreeTimesThenFails()
    {
        using (TestServer server = new TestServer()) {
            World.Boot(RuntimePlatform.WindowsPlayer, server.Url);
            Engine.RunFrame(0.033f);
            string error = null;
            // A 404 is retried: three GETs reach the server before the error callback receives the
            // status text.
            Com.Plugins.HttpUtils2.Request(server.Url + "missing.txt", (text, bytes) => error = "done", e => error = e);
            Assert.True(World.RunUntil(() => error != null));
            Assert.Equal("404 Not Found", error);
            Assert.Equal(3, server.Received("GET /missing.txt").Count);

            string foundText = null;
            server.Files["/found.txt"] = Encoding.UTF8.GetBytes("found");
            // A found file goes to the success callback as text. The error lambda would also set
            // foundText, so only the value check tells the two paths apart.
            Com.Plugins.HttpUtils2.Request(server.Url + "found.txt", (text, bytes) => foundText = text, e => foundText = e);
            Assert.True(World.RunUntil(() => foundText != null));
            Assert.Equal("found", foundText);
        }
    }
}
