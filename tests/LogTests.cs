/*
 * Checks OutLog2, the device log: which levels reach outlog2.txt, the error and exception
 * counters, the three upload endpoints and their form fields, the dropping of a repeated error
 * code within one second, and event uploads gated by the new-login flag. Each test waits for the
 * confirm dialog before exercising the log.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class LogTests
{
    /// <summary>
    /// Yields once, so the exception is thrown during a later frame inside the coroutine runner
    /// rather than at the StartCoroutine call.
    /// </summary>
    private static IEnumerator Throw()
    {
        yield return null;
        throw new InvalidOperationException("boom");
    }

    [Fact]
    public void DeviceLogWritesCountsAndUploads()
    {
        using (TestServer server = new TestServer()) {
            World.Boot(RuntimePlatform.Android, server.Url);
            // The server has no version file: the update stops at 1005, so the log keeps capturing.
            Assert.True(World.RunUntil(() => World.Active("confirm")));
            // Android boots in run mode 2. In this mode debug lines are left out of the file,
            // while info lines, errors and exceptions are written.
            Assert.Equal(2, AppStart.RunMode);
            OutLog2.Debug("test", "debug line");
            OutLog2.Info("info line");
            AppStart.Instance.StartCoroutine(Throw());
            // Waits for the exception to be counted and for one upload to each of the log, tip and
            // apm endpoints.
            Assert.True(World.RunUntil(() => OutLog2.exceptCount == 1
                && server.Received("POST /upload_log").Count == 1 && server.Received("POST /upload_tip").Count == 1
                && server.Received("POST /upload_apm").Count == 1));

            string log = File.ReadAllText(World.DataPath + "/outlog2.txt");
            Assert.Contains("info line", log);
            Assert.Contains("1005,ERROR=404 Not Found", log);
            Assert.Contains("boom", log);
            Assert.DoesNotContain("debug line", log);
            // One error and one exception were logged, and each has its own counter at 1.
            Assert.Equal(1, OutLog2.errorCount);

            string bug = server.Received("POST /upload_log")[0];
            foreach (string field in new string[] { "serverId=&", "bug=", "&force=0&", "&time=", "&verify=" }) {
                Assert.Contains(field, bug);
            }
            // The time field must be Unix seconds, and is accepted within a day either side of
            // now.
            long time = long.Parse(bug.Substring(bug.IndexOf("&time=") + 6).Split('&')[0]);
            Assert.InRange(time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400);
            // Tip bodies join the code and message with $, while apm bodies send them as separate
            // code and code_msg fields.
            Assert.Contains("bug=code$1005$404 Not Found$", server.Received("POST /upload_tip")[0]);
            Assert.Contains("code=1005&code_msg=404 Not Found&", server.Received("POST /upload_apm")[0]);
        }
    }

    [Fact]
    public void SameErrorCodeWithinASecondIsDropped()
    {
        using (TestServer server = new TestServer()) {
            World.Boot(RuntimePlatform.LinuxPlayer, server.Url);
            Assert.True(World.RunUntil(() => World.Active("confirm")));
            // The second call repeats code 2001 within the same second and is dropped. After 1.1 s
            // of simulated time, the third call goes through.
            OutLog2.UploadErrorCode("2001", "first");
            OutLog2.UploadErrorCode("2001", "second");
            Engine.RunFrame(1.1f);
            OutLog2.UploadErrorCode("2001", "third");
            Assert.True(World.RunUntil(() => server.Received("code$2001$third").Count == 1));
            Assert.Single(server.Received("code$2001$first"));
            Assert.Empty(server.Received("code$2001$second"));
        }
    }

    [Fact]
    public void EventsGoOnlyForNewLoginPlayers()
    {
        using (TestServer server = new TestServer()) {
            // The last argument sets new_login_player in urlcfg.xml, which event uploads require.
            World.Boot(RuntimePlatform.LinuxPlayer, server.Url, "res:1.0.0", true);
            Assert.True(World.RunUntil(() => World.Active("confirm")));
            OutLog2.UploadEventCode("e1");
            Assert.True(World.RunUntil(() => server.Received("GET /upload_event?").Count == 1));
            // Event uploads are GETs carrying the device, event id, device id and model.
            Assert.Contains("GET /upload_event?device=android&event_id=e1&did=" + SystemInfo.deviceUniqueIdentifier
                + "&device_name=" + SystemInfo.deviceModel + " ", server.Received("/upload_event")[0]);

            // Clearing the flag at runtime stops later events. Waiting for all coroutines to
            // finish is what makes the missing request meaningful.
            AppStart.cfg.new_login_player = false;
            OutLog2.UploadEventCode("e2");
            World.RunUntil(() => Engine.RunningCoroutines == 0);
            Assert.Empty(server.Received("event_id=e2"));
        }
    }
}
