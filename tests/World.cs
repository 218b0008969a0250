// Test helpers: one engine world booted as example/ boots it, and a plain HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    // FileCfg reads persistentDataPath once per process, so every test shares this folder.
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "boot-tests-" + Environment.ProcessId);
    public static string Sandbox { get { return Path.Combine(DataPath, "StreamingAssets"); } }
    public static Transform Ui;

    // The scripts' static state as it starts; Scene puts it back, with new empty collections.
    private static readonly Dictionary<FieldInfo, object> Statics = new Dictionary<FieldInfo, object>();

    static World()
    {
        Application.persistentDataPath = DataPath;
        foreach (Type type in new Type[] { typeof(AppStart), typeof(OutLog2), typeof(ClientUpdate), typeof(Com.Plugins.HttpUtils2) }) {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (!field.IsInitOnly && !field.IsLiteral) {
                    Statics[field] = field.GetValue(null);
                }
            }
        }
    }

    /// <summary>
    /// Empties the world and the sandbox, lays out the package's StreamingAssets with its server
    /// settings pointed at cdn, and returns the boot scene's root (AppStart not added yet).
    /// </summary>
    public static GameObject Scene(RuntimePlatform platform, string cdn, string packageVersion = "res:1.0.0", bool newLoginPlayer = false)
    {
        Engine.Reset();
        foreach (KeyValuePair<FieldInfo, object> field in Statics) {
            object value = field.Value;
            field.Key.SetValue(null, value == null || value is string || value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType()));
        }
        Application.platform = platform;
        if (Directory.Exists(DataPath)) {
            Directory.Delete(DataPath, true);
        }
        Directory.CreateDirectory(DataPath);
        string package = Path.Combine(DataPath, "package");
        Directory.CreateDirectory(package);
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"))) {
            File.Copy(file, Path.Combine(package, Path.GetFileName(file)));
        }
        File.WriteAllText(Path.Combine(package, "version.assetbundle"), "apk:1.0\n" + packageVersion + "\n");
        File.WriteAllText(Path.Combine(package, "urlcfg.xml"), File.ReadAllText(Path.Combine(package, "urlcfg.xml"))
            .Replace("http://127.0.0.1:8080/", cdn).Replace("<new_login_player>0", "<new_login_player>" + (newLoginPlayer ? "1" : "0")));
        Application.streamingAssetsPath = package;
        GameObject root = BootScene.Create();
        Ui = root.transform.Find("uiroot/camera_ui/default_ui");
        return root;
    }

    /// <summary>Boots the scene with AppStart, as the program does.</summary>
    public static GameObject Boot(RuntimePlatform platform, string cdn, string packageVersion = "res:1.0.0", bool newLoginPlayer = false)
    {
        GameObject root = Scene(platform, cdn, packageVersion, newLoginPlayer);
        root.AddComponent<AppStart>();
        return root;
    }

    /// <summary>Runs frames until done() holds; false after 10 s of real time.</summary>
    public static bool RunUntil(Func<bool> done, float deltaTime = 0.033f)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (DateTime.Now < end) {
            Engine.RunFrame(deltaTime);
            if (done()) {
                return true;
            }
            Thread.Sleep(5);
        }
        return false;
    }

    public static string Text(string path)
    {
        return Ui.Find(path).GetComponent<UILabel>().text;
    }

    public static bool Active(string path)
    {
        return Ui.Find(path).gameObject.activeInHierarchy;
    }

    public static void Tap(string path)
    {
        Ui.Find(path).gameObject.SendMessage("OnClick");
    }

    /// <summary>A folder to run http:// URLs against: no server listens on it.</summary>
    public static string DeadUrl()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }
}

/// <summary>
/// HTTP/1.1 on 127.0.0.1: answers GETs from Files by path and query, else by path (for proxied
/// requests, scheme and host left out), 404 otherwise; answers every POST with 200; records each request.
/// </summary>
public sealed class TestServer : IDisposable
{
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public readonly List<string> Requests = new List<string>();
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

    public TestServer()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

    /// <summary>Each request as "METHOD target body".</summary>
    public List<string> Received(string text)
    {
        lock (Requests) {
            return Requests.FindAll(r => r.Contains(text));
        }
    }

    private void Serve()
    {
        try {
            while (true) {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream()) {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = reader.ReadLine().Split(' ');
                    int length = 0;
                    string header;
                    while ((header = reader.ReadLine()) != "") {
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) {
                            length = int.Parse(header.Substring(15).Trim());
                        }
                    }
                    char[] body = new char[length];
                    for (int read = 0; read < length; ) {
                        read += reader.Read(body, read, length - read);
                    }
                    lock (Requests) {
                        Requests.Add(request[0] + " " + WebUtility.UrlDecode(request[1]) + " " + WebUtility.UrlDecode(new string(body)));
                    }
                    string target = request[1].StartsWith("http://") ? request[1].Substring(request[1].IndexOf('/', 7)) : request[1];
                    byte[] content;
                    bool found = Files.TryGetValue(target, out content) || Files.TryGetValue(target.Split('?')[0], out content) || request[0] == "POST";
                    content = content ?? new byte[0];
                    byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                        + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        } catch (Exception) {
            // the listener was stopped
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
