/*
 * Unit checks of helpers used during boot: version string parsing and comparison, FileUtils'
 * conversion of server text to field types, JSON parsing for the helper panel, file and path
 * helpers that prefer the sandbox over the package, and the two-state tab list. Scene-based tests
 * use World.Scene, which adds no AppStart, so no update runs while they test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void ParserVersionComparesEachPartAsANumber()
    {
        // Parts compare as integers, so 10 beats 9, where a string comparison would rank it lower.
        Assert.Equal(1, ClientUpdate.ParserVersion("1.0.10", "1.0.9"));
        Assert.Equal(-1, ClientUpdate.ParserVersion("1.0.9", "1.1.0"));
        Assert.Equal(0, ClientUpdate.ParserVersion("1.0.1", "1.0.1"));
        // A longer version wins over its prefix: 1.0.2 against 1.0 gives 1.
        Assert.Equal(1, ClientUpdate.ParserVersion("1.0.2", "1.0"));
    }

    [Fact]
    public void GetVersionStringReadsApkThenResourceVersion()
    {
        // Lines may end in CRLF. The result holds the apk version first, then the resource
        // version.
        Assert.Equal(new string[] { "1.2", "1.0.3" }, ClientUpdate.getVersionString("apk:1.2\r\nres:1.0.3\r\n"));
        // When the res line is missing, neither value is returned.
        Assert.Equal(new string[] { null, null }, ClientUpdate.getVersionString("apk:1.2"));
    }

    /// <summary>
    /// A byte-backed enum: GetValue returns the underlying byte rather than the enum value.
    /// </summary>
    private enum Level : byte { Low, High }

    [Fact]
    public void GetValueConvertsServerTextToTheFieldType()
    {
        // Decimal text converts to an int, so 12.0 gives 12.
        Assert.Equal(12, FileUtils.GetValue("12.0", typeof(int)));
        Assert.Equal(false, FileUtils.GetValue("0", typeof(bool)));
        Assert.Equal(true, FileUtils.GetValue("1", typeof(bool)));
        Assert.Equal(true, FileUtils.GetValue("True", typeof(bool)));
        Assert.Equal((byte)1, FileUtils.GetValue("1", typeof(Level)));
        // A type it does not handle gives null.
        Assert.Null(FileUtils.GetValue("1", typeof(object)));
        // 2^53+1 cannot be held exactly in a double, so this checks that large longs are parsed
        // without loss.
        Assert.Equal(9007199254740993L, FileUtils.GetValue("9007199254740993", typeof(long)));
        Assert.Equal(ulong.MaxValue, FileUtils.GetValue("18446744073709551615", typeof(ulong)));

        // The server writes numbers with a dot whatever the device's language.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator, so these checks pass only if
        // parsing ignores the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try {
            Assert.Equal(2.5f, FileUtils.GetValue("2.5", typeof(float)));
            Assert.Equal(2.5, FileUtils.GetValue("2.5", typeof(double)));
            // Exponent text converts to a short as well: 2.5e1 is 25.
            Assert.Equal((short)25, FileUtils.GetValue("2.5e1", typeof(short)));
        } finally {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void StringToJsonParsesOrReportsTheError()
    {
        World.Scene(RuntimePlatform.LinuxPlayer, World.DeadUrl());
        bool isParse;
        string error;
        // Valid text gives parsed data, with isParse set and no error.
        LitJson.JsonData json = Com.Plugins.HelperView.StringToJson("{\"cli\":\"1.2.3.4\",\"dns\":[\"5.6.7.8\"]}", out isParse, out error);
        Assert.True(isParse);
        Assert.Null(error);
        Assert.Equal("5.6.7.8", json["dns"][0].ToString());

        // Truncated JSON gives null, isParse false, and an error text starting with a fixed
        // prefix.
        Assert.Null(Com.Plugins.HelperView.StringToJson("{\"cli\":", out isParse, out error));
        Assert.False(isParse);
        Assert.StartsWith("to json error:", error);
    }

    [Fact]
    public void FileHelpersWriteReadAndPreferTheSandbox()
    {
        World.Scene(RuntimePlatform.LinuxPlayer, World.DeadUrl());
        // Dependency file names insert _dep before the extension.
        Assert.Equal("ui_dep.assetbundle", FileUtils.GetAssetBundleDependFileName("ui.assetbundle"));
        Assert.Equal("file:///" + Application.streamingAssetsPath + "/", FileUtils.GetAssetBundlePath("a.txt"));
        Assert.Equal(Application.streamingAssetsPath + "/" + "a.txt", FileCfg.GetLocalAssetBundlePath("a.txt").Substring("file:///".Length));

        // The relative path starts with a slash and is appended to the folder, and the missing sub
        // folder is created.
        Assert.True(FileUtils.CreateFile(World.Sandbox, "/sub/a.txt", System.Text.Encoding.UTF8.GetBytes("hello")));
        Assert.Equal("hello", FileUtils.LoadFile(World.Sandbox + "/sub/a.txt"));
        // A missing file reads as an empty string.
        Assert.Equal(string.Empty, FileUtils.LoadFile(World.Sandbox + "/none.txt"));

        // Writing shorter content replaces the whole file, with no leftover bytes.
        FileUtils.CreateFile(World.Sandbox, "/sub/a.txt", System.Text.Encoding.UTF8.GetBytes("hi"));
        Assert.Equal("hi", FileUtils.LoadFile(World.Sandbox + "/sub/a.txt"));

        // Once the file exists in the sandbox, both lookups switch to the StreamingAssets folder
        // under persistentDataPath.
        FileUtils.CreateFile(World.Sandbox, "/a.txt", new byte[] { 1 });
        Assert.Equal("file:///" + Application.persistentDataPath + "/StreamingAssets/", FileUtils.GetAssetBundlePath("a.txt"));
        Assert.Equal(FileCfg.PERSISTENT_DATA_PATH + "a.txt", FileCfg.GetLocalAssetBundlePath("a.txt"));
    }

    [Fact]
    public void TabListPressesTheClickedTabAndIgnoresIdsPastTheEnd()
    {
        World.Scene(RuntimePlatform.LinuxPlayer, World.DeadUrl());
        GameObject listObject = new GameObject("tabs");
        TwoStatusTabBtnList list = listObject.AddComponent<TwoStatusTabBtnList>();
        // Each tab needs up and down sprite children, which it switches on and off to show its
        // state.
        for (int i = 0; i < 2; i++) {
            GameObject tab = new GameObject("tab" + i);
            tab.transform.parent = listObject.transform;
            foreach (string sprite in new string[] { "up", "down" }) {
                GameObject child = new GameObject(sprite);
                child.transform.parent = tab.transform;
                child.AddComponent<UISprite>();
            }
            list.tabButtonList.Add(tab.AddComponent<TwoStatusTabBtn>());
        }
        Engine.RunFrame(0.033f);
        TwoStatusTabBtn first = list.tabButtonList[0];
        TwoStatusTabBtn second = list.tabButtonList[1];
        // After the first frame, the first tab is pressed by default.
        Assert.True(first.IsDown);

        GameObject clicked = null;
        second.onClick = go => clicked = go;
        second.gameObject.SendMessage("OnClick");
        Assert.Same(second.gameObject, clicked);
        Assert.Same(second, list.CurrentBtn);
        Assert.False(first.IsDown);
        Assert.True(second.transform.Find("down").gameObject.activeSelf);
        Assert.False(second.transform.Find("up").gameObject.activeSelf);
        Assert.Equal(1, list.GetCurrentDownButtonIndex());

        // Index 5 is past the two tabs and changes nothing.
        list.SetCurrentDownButton(5);
        Assert.Same(second, list.CurrentBtn);
        list.SetCurrentDownButton(0);
        Assert.Same(first, list.CurrentBtn);
        Assert.Equal(0, list.GetCurrentDownButtonIndex());
    }
}
