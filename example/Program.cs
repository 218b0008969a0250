// The host's part: runs the boot scene's frames and turns input lines into taps.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // Assets are read from a StreamingAssets folder beside the executable.
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // The first argument, when given, picks the data folder; otherwise a fixed folder under
        // the system temp directory is used and created if missing.
        Application.persistentDataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Path.GetTempPath(), "boot-example");
        Directory.CreateDirectory(Application.persistentDataPath);

        // The scene is built before AppStart is attached, so the objects at the looked-up paths
        // already exist when its scripts wake.
        GameObject root = BootScene.Create();
        Transform ui = root.transform.Find("uiroot/camera_ui/default_ui");
        root.AddComponent<AppStart>();

        bool quit = false;
        // Application.Quit raises quitting, which ends the frame loop.
        Application.quitting += () => quit = true;
        ConcurrentQueue<string> taps = new ConcurrentQueue<string>();
        bool inputEnded = false;
        // Console.ReadLine blocks, so lines are read on a background thread and passed to the
        // frame loop through a concurrent queue.
        Thread reader = new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) {
                taps.Enqueue(line.Trim());
            }
            inputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        bool idle = false;
        while (!quit) {
            // The time since the last restart includes the previous frame's sleep.
            float deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Engine.RunFrame(deltaTime);
            string path;
            // At most one tap is taken per frame, and a blank line is dropped.
            if (taps.TryDequeue(out path) && path.Length > 0) {
                Transform target = ui.Find(path);
                // Find also returns inactive objects, so a tap on a hidden button is refused here.
                if (target == null || !target.gameObject.activeInHierarchy) {
                    Console.WriteLine("tap " + path + ": no active object there");
                } else {
                    Console.WriteLine("tap " + path);
                    target.gameObject.SendMessage("OnClick");
                }
                PrintLabels(ui);
            }
            // Ends one frame after the input has ended and no coroutine runs, so a script added last still starts.
            if (inputEnded && taps.IsEmpty && Engine.RunningCoroutines == 0) {
                if (idle) {
                    break;
                }
                idle = true;
            } else {
                idle = false;
            }
            // Sleeps out the rest of a 33 ms frame: a frame that took 10 ms sleeps 23 ms, and one
            // over 33 ms does not sleep.
            Thread.Sleep(Math.Max(0, 33 - (int)clock.ElapsedMilliseconds));
        }
        PrintLabels(ui);
        return 0;
    }

    /// <summary>
    /// Prints the path below default_ui and the text of every active label.
    /// </summary>
    private static void PrintLabels(Transform ui)
    {
        Console.WriteLine("---");
        foreach (UILabel label in ui.GetComponentsInChildren<UILabel>(false)) {
            string path = label.name;
            // Walks up from the label to ui, prepending each name to build the path relative to
            // default_ui.
            for (Transform node = label.transform.parent; node != ui; node = node.parent) {
                path = node.name + "/" + path;
            }
            // A null text prints as empty, and newlines are escaped so each label stays on one
            // line.
            Console.WriteLine(path + ": " + (label.text ?? string.Empty).Replace("\n", "\\n"));
        }
    }
}
