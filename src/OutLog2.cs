/*
 * Captures Unity log output into a text file under persistentDataPath, and sends error reports,
 * error codes, performance codes and event codes to server URLs taken from AppStart.cfg. Awake
 * opens the file and subscribes HandleLog to Application.logMessageReceived. HandleLog only
 * buffers lines in mWriteTxt, and Update writes that buffer to the file on a later frame. Errors
 * and exceptions also go through UploadAndReportBug, which rate-limits a native alert and an
 * upload coroutine. Error codes, performance codes and events wait in static queues that Update
 * drains one request at a time per queue, and each busy flag is cleared by its own coroutine when
 * its request ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;

public class OutLog2 : MonoBehaviour
{
	private const int DEBUG = 1;
	private const int INFO = 2;
	private const int WARN = 3;
	private const int ERROR = 4;
	private const int ALL = 5;
	private const int CLOSE = 6;
	public static bool reportBug = false;
	public static bool outputLog = false;
	public static int errorCount = 0;
	public static int exceptCount = 0;
	private string outpath;
	/// <summary>
	/// Set only after the log file opens. While it is false, HandleLog drops every message and
	/// Update discards anything buffered, and a write failure in Update sets it back to false.
	/// </summary>
	private static bool initFileSuccess = false;
	/// <summary>
	/// Static latch set once 500 Error-type messages arrive. After that, errors and exceptions are
	/// still counted but no longer buffered or reported, while ordinary log lines keep going to the
	/// file.
	/// </summary>
	private static bool stopHandleLog = false;
	private StreamWriter writer;
	/// <summary>
	/// Instance flag set by StopHandleLog; unlike stopHandleLog, it also silences ordinary
	/// messages.
	/// </summary>
	private bool isStopHandleLog;
	private string[] temp;

	public static int syncNodeNum = 0;
	/// <summary>
	/// Enabled level numbers for Debug, Info and Error; ALL in the list enables all three.
	/// </summary>
	private static List<int> levelList = new List<int>();
	/// <summary>
	/// Lines waiting for the file: filled by HandleLog and emptied by Update.
	/// </summary>
	private static List<string> mWriteTxt = new List<string>();
	private static Queue<string> tipList = new Queue<string>();
	private static Queue<string> apmList = new Queue<string>();
	private static Queue<string> eventList = new Queue<string>();
	private static Queue<string> viewDebugList = new Queue<string>(); 
	private static bool isUploadingTip = false;
	private static bool isUploadingApm = false;
	private static bool isUploadingEvent = false;
	public static bool IsMustUpload = false;
	public static bool IsReportBug = false;
	public static bool IsUploadLog = false;
	/// <summary>
	/// Minimum seconds between two bug uploads, and ReportLogTick below between two alerts; both
	/// are compared against GetTimestamp seconds.
	/// </summary>
	public static ulong UploadLogTick = 30;
	public static ulong ReportLogTick = 30;
	/// <summary>
	/// Zero means nothing has been sent yet, which lets the first error pass the window check at
	/// once.
	/// </summary>
	private static ulong uploadLogTime = 0L;
	private static ulong reportLogTime = 0L;
	public static string Content = string.Empty;

	public static string UploadLogUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadLogUrl(); } }

	public static string UploadTipUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadTipUrl(); } }

	public static string UploadDataUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadDataUrl(); } }//统计uploaddata
	public static string UploadStatUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadStatUrl(); } }//统计uploadstat

	public static string UploadApmUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadApmUrl(); } }

	public static string UploadEventUrl { get { return AppStart.cfg == null ? string.Empty : AppStart.cfg.GetUploadEventUrl(); } }

	void Awake()
	{
		InitLogFile();
		// From here on Unity calls HandleLog for every log, warning, error and exception,
		// including the ones this class emits itself through Format and Important.
		Application.logMessageReceived += HandleLog;
	}

	void Update()
	{
		if (mWriteTxt.Count > 0)
		{
			if (!initFileSuccess)
			{
				mWriteTxt.Clear();
				return;
			}

			try
			{
				// Iterating a copy lets each written line be removed from mWriteTxt without
				// invalidating the enumerator.
				temp = mWriteTxt.ToArray();

				foreach (string s in temp)
				{
					writer.WriteLine(s);
					mWriteTxt.Remove(s);
				}

				writer.Flush();
			}
			catch (Exception error)
			{
				// On any write failure, file logging stops for good: the flag turns off and the
				// handler is removed, so the LogError below is no longer captured.
				initFileSuccess = false;
				Application.logMessageReceived -= HandleLog;
				UnityEngine.Debug.LogError("write outlog.txt error:" + error.Message);
			}
		}

		// Only one tip request is in flight at a time; uploadTip clears isUploadingTip when it
		// finishes, so the queue drains one item per completed request.
		if (tipList.Count > 0 && !isUploadingTip && IsUploadLog)
		{
			isUploadingTip = true;
			StartCoroutine(uploadTip(tipList.Dequeue()));
		}
		if (apmList.Count > 0 && !isUploadingApm && IsUploadLog)
		{
			isUploadingApm = true;
			StartCoroutine(uploadApm(apmList.Dequeue()));
		}

		// The empty-URL test comes first, so when AppStart.cfg is null UploadEventUrl is empty and
		// isNewLoginPlayer is never called on null.
		if(eventList.Count > 0 && !isUploadingEvent && !string.IsNullOrEmpty(UploadEventUrl) && AppStart.cfg.isNewLoginPlayer())
		{
			isUploadingEvent = true;
			StartCoroutine(uploadEvent(eventList.Dequeue()));
		}
	}

	private void InitLogFile()
	{
		// The default is ALL. On devices, ClearLog removes it again and leaves INFO and ERROR, so
		// Debug calls are dropped; in the Windows and macOS editors ALL stays and uploads are off.
		AddLevel(ALL);
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			ClearLog();
			AddLevel(INFO);
			AddLevel(ERROR);
			// Bug alerts are on only when not on the formal server.
			IsReportBug = AppStart.IsFormalServer ? false : true;
			IsUploadLog = true;
		}
		else
		{
			IsUploadLog = false;
			IsReportBug = false;
		}

		// With RunMode 0 no file is opened, initFileSuccess stays false, and HandleLog ignores
		// every message.
		if (AppStart.RunMode == 0)
		{
			return;
		}

		outpath = Application.persistentDataPath + "/outlog2.txt";
		try
		{
			// The file is recreated on each launch, so it holds only the current session's log.
			if (File.Exists(outpath))
				File.Delete(outpath);

			writer = new StreamWriter(outpath, false, Encoding.UTF8);
			writer.WriteLine(GetCurrentTime() + "init file success:" + ClientUpdate.LatestStreamVersion + "/" + ClientUpdate.LocalStreamVersion);
			writer.Flush();
			// Set last, so a failure in any earlier step leaves file logging off.
			initFileSuccess = true;
		}
		catch (Exception error)
		{
			initFileSuccess = false;
			Application.logMessageReceived -= HandleLog;
			UnityEngine.Debug.LogError("init outlog2.txt error:" + error.Message);
		}
	}

	public void StopHandleLog()
	{
		isStopHandleLog = true;
		Application.logMessageReceived -= HandleLog;
	}

	/// <summary>
	/// Only buffers; the file write happens in Update. Errors and exceptions are counted
	/// separately, and both are written with their stack trace and passed to UploadAndReportBug,
	/// but only exceptions can raise the native alert.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		if (!initFileSuccess || isStopHandleLog)
			return;

		if (type == LogType.Error || type == LogType.Exception)
		{
			if (type == LogType.Error)
			{
				OutLog2.errorCount++;
			}
			else
			{
				OutLog2.exceptCount++;
			}

			if (stopHandleLog)
				return;

			// Only Error-type messages count toward this limit. At the 500th error, one final
			// report carrying the newest message and stack is sent as an exception, and
			// stopHandleLog then blocks further error handling.
			if (errorCount >= 500)
			{
				stopHandleLog = true;
				string newInfo = "异常数量过多，已建议玩家重新登录，最新异常是：\n" + logString + "\n" + stackTrace;
				UploadAndReportBug(newInfo, true);
				return;
			}

			mWriteTxt.Add(logString);
			// The trailing newline leaves a blank line between one error's stack and the next
			// entry.
			mWriteTxt.Add(stackTrace + "\n");
			UploadAndReportBug(logString + "\n" + stackTrace, type == LogType.Exception);
		}
		else if (initFileSuccess)
		{
			mWriteTxt.Add(logString);
		}
	}

	/// <summary>
	/// Prefixes the current time, optionally appends seconds since startup, and logs through Unity,
	/// so the line reaches the file via HandleLog.
	/// </summary>
	public static void Important(string info, bool isShowTime = false)
	{
		try
		{
			info = GetCurrentTime() + info;
			if (isShowTime)
			{
				info += ",time=" + Time.realtimeSinceStartup;
			}
			UnityEngine.Debug.Log(info);
		}
		catch (Exception error)
		{
			UnityEngine.Debug.LogError("error:" + error.Message);
		}
	}

	/// <summary>
	/// Adds without checking for duplicates, unlike the string overload; zero and negative levels
	/// are ignored.
	/// </summary>
	public static void AddLevel(int level)
	{
		if (level <= 0)
			return;

		levelList.Add(level);
	}

	public static void AddLevel(string format)
	{
		if (format == null || format.Equals(string.Empty))
			return;

		String[] levels = format.Split(',');
		if (levels == null || levels.Length < 1)
			return;

		int level = 0;
		foreach (string temp in levels)
		{
			// For example, "2,4" adds INFO and ERROR and skips any already present. int.Parse
			// throws on a non-numeric or empty item, as in "2,,4", after the earlier items were
			// already added.
			level = int.Parse(temp);
			if (levelList.IndexOf(level) == -1)
				levelList.Add(level);
		}
	}

	public static void ClearLog()
	{
		levelList.Clear();
	}

	public static void Debug(string name, string log)
	{
		// Logged only if DEBUG or ALL is enabled; the list InitLogFile leaves on devices holds
		// neither.
		if (levelList.IndexOf(DEBUG) != -1 || levelList.IndexOf(ALL) != -1)
		{
			Format(name, "DEBUG", log);
		}
	}

	public static void Debug(object obj, string log)
	{
		// Uses the runtime type name of obj, so a null obj throws NullReferenceException.
		Debug(obj.GetType().Name, log);
	}

	public static void Debug(object obj, params object[] args)
	{
		StringBuilder sb = new StringBuilder();

		// Joins args with ", " and writes null entries as "null"; for example, (1, null, "a")
		// becomes "1, null, a".
		for (int i = 0; i < args.Length; i++)
		{
			if (i > 0)
				sb.Append(", ");

			if (args[i] == null)
				sb.Append("null");
			else
				sb.Append(args[i].ToString());
		}

		Debug(obj, sb.ToString());
	}

	public static void Info(string name, string log)
	{
		if (levelList.IndexOf(INFO) != -1 || levelList.IndexOf(ALL) != -1)
		{
			Format(name, "INFO", log);
		}
	}

	public static void Info(string log)
	{
		Info(null, log);
	}

	public static void Info(object obj, string log)
	{
		Info(obj.GetType().Name, log);
	}

	public static void Error(string name, string log)
	{
		if (levelList.IndexOf(ERROR) != -1 || levelList.IndexOf(ALL) != -1)
		{
			Format(name, "ERROR", log);
		}
	}

	public static void Error(object obj, string log)
	{
		Error(obj.GetType().Name, log);
	}

	/// <summary>
	/// Adds a bracketed timestamp and hands the text to Unity at the matching severity. An ERROR
	/// line therefore comes back through HandleLog as an error, raising errorCount and possibly
	/// starting an upload.
	/// </summary>
	private static void Format(string name, string level, string log)
	{
		StringBuilder builder = new StringBuilder();
		builder.Append("[" + System.DateTime.Now.ToString("MM-dd HH:mm:ss fff", CultureInfo.InvariantCulture.DateTimeFormat) + "]");
		builder.Append(log);
		if (level.Equals("ERROR"))
		{
			UnityEngine.Debug.LogError(builder);
		}
		else if (level.Equals("WARIN"))
		{
			UnityEngine.Debug.LogWarning(builder);
		}
		else
		{
			UnityEngine.Debug.Log(builder);
		}
	}

	private static string GetCurrentTime(bool all = true)
	{
		DateTime currTime = DateTime.Now;
		if (all)
		{
			return currTime.ToString("[MM-dd HH:mm:ss fff]", CultureInfo.InvariantCulture.DateTimeFormat);
		}
		return currTime.ToString("[HH:mm:ss fff]", CultureInfo.InvariantCulture.DateTimeFormat);
	}

	public static string GetCurrentTime2()
	{
		return System.DateTime.Now.ToString("MM-dd HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);
	}

	public static ulong GetTimestamp()
	{
		// Whole seconds since the epoch built here, measured on the local clock and truncated by
		// the ulong cast. Used for the upload time field and for both rate-limit windows.
		return (ulong)(System.DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
	}

	/// <summary>
	/// Uses two independent windows. The alert needs more than ReportLogTick seconds since the last
	/// alert check, and the upload more than UploadLogTick since the last upload. With the default
	/// of 30, an error at second 1000 passes, one at 1030 is dropped because the test is strictly
	/// greater, and one at 1031 passes.
	/// </summary>
	public void UploadAndReportBug(string msg, bool isExcept)
	{
		ulong currTime = OutLog2.GetTimestamp();
		if (reportLogTime == 0 || currTime > reportLogTime + ReportLogTick)
		{
			// The window restarts here even when the platform or flags then block the alert, and
			// non-exception errors use it up as well.
			reportLogTime = currTime;
			if (Application.platform == RuntimePlatform.Android && (IsReportBug || !AppStart.IsFormalServer))
			{
				if (isExcept)
				{
					string bugMsg = getBugMsg(msg);
					BugAlert(bugMsg);
				}
			}
		}

		if (uploadLogTime == 0 || currTime > uploadLogTime + UploadLogTick)
		{
			// IsMustUpload forces one upload even when IsUploadLog is off. uploadBug sends it as
			// force and then resets it.
			if (IsMustUpload || IsUploadLog)
			{
				// The time is recorded before the URL check, so an empty UploadLogUrl still uses
				// up the window.
				uploadLogTime = currTime;
				string bugMsg = getBugMsg(msg);
				if (!string.IsNullOrEmpty(UploadLogUrl))
				{
					StartCoroutine(uploadBug(bugMsg));
				}
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame, then posts the report with force taken from IsMustUpload. If
	/// the first request reports an error, it sends the same form once more, and either outcome of
	/// that retry just disposes the request.
	/// </summary>
	private static IEnumerator uploadBug(string bug)
	{
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		string serverId = string.Empty;
		string force = IsMustUpload ? "1" : "0";
		IsMustUpload = false;
		string time = GetTimestamp().ToString();
		string md5 = "YOUR_VERIFY_KEY";
		form.AddField("serverId", serverId);
		form.AddField("bug", bug);
		form.AddField("force", force);
		form.AddField("time", time);
		form.AddField("verify", md5);

		WWW w = new WWW(UploadLogUrl, form);
		yield return w;
		if (w.error != null)
		{
			if (w != null)
				w.Dispose();
			w = new WWW(UploadLogUrl, form);
			yield return w;
			if (w.error != null)
			{
				w.Dispose();
			}
			else
			{
				w.Dispose(); //取消请求
				w = null;
			}
		}
		else
		{
			w.Dispose(); //取消请求
			w = null;
		}
	}


	/// <summary>
	/// Same post-and-retry-once flow as uploadBug, but to UploadTipUrl. It reads IsMustUpload
	/// without resetting it, and clears isUploadingTip on every path so Update can dequeue the next
	/// tip.
	/// </summary>
	private static IEnumerator uploadTip(string bug)
	{
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		string serverId = "0";
		string force = IsMustUpload ? "1" : "0";
		string time = GetTimestamp().ToString();
		string md5 = "YOUR_VERIFY_KEY";
		form.AddField("serverId", serverId);
		form.AddField("bug", bug);
		form.AddField("force", force);
		form.AddField("time", time);
		form.AddField("verify", md5);

		WWW w = new WWW(UploadTipUrl, form);
		yield return w;
		if (w.error != null)
		{
			if (w != null)
				w.Dispose(); //取消请求
			w = new WWW(UploadTipUrl, form);
			yield return w;
			if (w.error != null)
			{
				w.Dispose(); //取消请求
			}
			else
			{
				w.Dispose(); //取消请求
				w = null;
			}
			isUploadingTip = false;
		}
		else
		{
			w.Dispose(); //取消请求
			w = null;
			isUploadingTip = false;
		}
	}

	/// <summary>
	/// Parameter values are URL-encoded, so a device model with spaces or '&amp;' reaches the server intact.
	/// </summary>
	private static IEnumerator uploadEvent(string code)
	{
		yield return new WaitForEndOfFrame();

		StringBuilder sb = new StringBuilder();

		// Builds a GET URL; the first parameter has no leading '&', giving
		// url?device=android&event_id=... and so on.
		sb.Append(UploadEventUrl).Append("?");

		AppendToSb(sb, "device", GetPhoneType(), true);
		AppendToSb(sb, "event_id", code);
		AppendToSb(sb, "did", SystemInfo.deviceUniqueIdentifier);
		AppendToSb(sb, "device_name", SystemInfo.deviceModel);

		// No error check or retry: on failure the event is dropped, and isUploadingEvent is
		// cleared either way.
		WWW w = new WWW(sb.ToString());
		yield return w;
		w.Dispose(); //取消请求
		w = null;

		isUploadingEvent = false;
	}

	public static string GetPhoneType()
	{
		return "android";
	}

	/// <summary>
	/// Empty keys are skipped and values are escaped; a null value makes Uri.EscapeDataString
	/// throw.
	/// </summary>
	private static void AppendToSb(StringBuilder sb, string key, string value, bool isFirst = false)
	{
		if (!string.IsNullOrEmpty(key))
		{
			if (isFirst)
			{
				sb.Append(key).Append("=").Append(Uri.EscapeDataString(value));
			}
			else
			{
				sb.Append("&").Append(key).Append("=").Append(Uri.EscapeDataString(value));
			}
		}
	}

	/// <summary>
	/// The queued item is "code$info" from UploadApmCode, so splitting on '$' yields code and
	/// code_msg; for example, "E1$timeout" gives code E1 and code_msg timeout. A '$' inside info
	/// cuts code_msg at that point. There is no retry, and the busy flag is cleared in both
	/// branches.
	/// </summary>
	private static IEnumerator uploadApm(string bug)
	{
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		string[] temp = bug.Split('$');

		form.AddField("server_id", "0");
		form.AddField("uid", "0");
		form.AddField("log_time", GetTimestamp().ToString());
		form.AddField("code", temp[0]);
		form.AddField("code_msg", temp.Length > 1 ? temp[1] : string.Empty);
		form.AddField("did", SystemInfo.deviceUniqueIdentifier);
		form.AddField("device", "android");
		form.AddField("device_name", SystemInfo.deviceModel);
		form.AddField("game_version", Application.version + "(" + ClientUpdate.LocalStreamVersion + ")");
		form.AddField("os", string.Empty);
		form.AddField("os_version", string.Empty);
		form.AddField("Mno", string.Empty);
		form.AddField("Nm", string.Empty);

		WWW w = new WWW(UploadApmUrl, form);
		yield return w;
		if (w.error != null)
		{
			w.Dispose(); //取消请求
			w = null;
			isUploadingApm = false;
		}
		else
		{
			w.Dispose(); //取消请求
			w = null;
			isUploadingApm = false;
		}
	}

	/// <summary>
	/// Produces a BASE line of '$'-separated version, run mode, server type, package and device
	/// fields with zero or empty placeholders, then an ERROR line holding the two counters; for
	/// example, "ERROR$3$1" means three errors and one exception.
	/// </summary>
	public static string getBugMsg(string message)
	{
		StringBuilder builder = new StringBuilder();

		//base:latserVersion$version$gameVersion$
		builder.AppendFormat("\nBASE${0}${1}${2}$", ClientUpdate.LatestStreamVersion, ClientUpdate.LocalStreamVersion, Application.version);
		//runMode$serverType$
		builder.AppendFormat("{0}${1}$", AppStart.RunMode, AppStart.ServerType);
		//pkgname$serverId$userId$
		builder.AppendFormat("{0}${1}${2}$",
			Application.bundleIdentifier,
			0,
			0);
		//$roleLv
		builder.AppendFormat("{0}$", 0);
		//$vip
		builder.AppendFormat("{0}$", 0);
		//gold$jade$
		builder.AppendFormat("{0}${1}$",
			0,
			0);
		//startTimeStamp$nowTimeStamp$
		builder.AppendFormat("{0}${1}$", 0, (int)Time.realtimeSinceStartup);
		//deviceModel$deviceOS$deviceCarrier$deviceID$deviceNetwork$deviceLang$
		builder.AppendFormat("{0}${1} {2}${3}${4}${5}\n", SystemInfo.deviceModel, SystemInfo.operatingSystem, string.Empty, SystemInfo.deviceUniqueIdentifier, string.Empty, string.Empty);

		builder.AppendFormat("ERROR${0}${1}\n", OutLog2.errorCount, OutLog2.exceptCount);

		return builder.ToString();
	}

	/// <summary>
	/// Gets the Unity player's current activity through JNI and invokes unityBugAlert on it as a
	/// static Java method. The Java objects are disposed afterwards, which releases their JNI
	/// references.
	/// </summary>
	public static void BugAlert(string msg)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		if (jo != null)
		{
			jo.CallStatic("unityBugAlert", new object[] { msg });
			jo.Dispose();
		}
		jc.Dispose();
	}

	/// <summary>
	/// Last realtimeSinceStartup at which each error code was accepted; a repeat of a code within
	/// TIME_CODE seconds is dropped.
	/// </summary>
	private static Dictionary<string, float> codeTimeDic = new Dictionary<string, float>();

	/// <summary>
	/// Same per-code timing for APM codes, kept separately so that direct calls to UploadApmCode
	/// are throttled on their own.
	/// </summary>
	private static Dictionary<string, float> apmCodeTimeDic = new Dictionary<string, float>();

	/// <summary>
	/// Queues a tip line and an APM item for one code. With TIME_CODE 1, code X at 10.0s is sent,
	/// at 10.6s it is dropped, and at 11.2s it is sent again.
	/// </summary>
	public static void UploadErrorCode(string code, string info = "") //ErrorCode
	{
		if (!IsUploadLog)
			return;

		if (codeTimeDic.ContainsKey(code) && Time.realtimeSinceStartup - codeTimeDic[code] < TIME_CODE)
			return;

		codeTimeDic[code] = Time.realtimeSinceStartup;
		// TrimInfo runs before both payloads are built, so newlines in info never split the lines
		// they are placed in.
		info = TrimInfo(info);
		AddTip(GetErrorCodeInfo(code, info));
		UploadApmCode(code, info);
	}

	private static float TIME_CODE = 1f;
	public static void UploadApmCode(string code, string info = "")//apm上报
	{
		if (!IsUploadLog)
			return;
		//------时间截取不然会非常卡-----------------------------------------------
		if (apmCodeTimeDic.ContainsKey(code) && Time.realtimeSinceStartup - apmCodeTimeDic[code] < TIME_CODE)
			return;
		info = TrimInfo(info);
		apmCodeTimeDic[code] = Time.realtimeSinceStartup;
		AddApm(code + "$" + info);
	}

	public static void UploadEventCode(string code)
	{
		if(!string.IsNullOrEmpty(UploadEventUrl) && AppStart.cfg.isNewLoginPlayer())
		{
			Info(null, "UploadEventCode:code=" + code);
			eventList.Enqueue(code);
		}
	}

	/// <summary>
	/// Null or empty info is returned unchanged.
	/// </summary>
	private static string TrimInfo(string info)
	{
		if (!string.IsNullOrEmpty(info))
		{
			info = info.Trim();
			info = info.Replace("\n", " ");
		}
		return info;
	}

	/// <summary>
	/// Fixed '$'-separated layout: code and info first, then version, run mode and server type
	/// among zero and empty placeholders.
	/// </summary>
	private static string GetErrorCodeInfo(string code, string info)
	{
		StringBuilder sb = new StringBuilder();
		info = info.Trim();
		sb.AppendFormat("code${0}${1}$", code, info);
		sb.AppendFormat("{0}${1}${2}$", 0, 0, ClientUpdate.LocalStreamVersion);
		sb.AppendFormat("{0}${1}${2}$", 0, AppStart.RunMode, AppStart.ServerType);
		sb.AppendFormat("{0}${1}${2}$", (string.Empty), (string.Empty), (string.Empty));
		sb.AppendFormat("{0}${1}${2}$", (string.Empty), (string.Empty), "0");
		return sb.ToString();
	}

	private static void AddTip(string tip)
	{
		// Drops the tip when no tip URL is set or 100 are already waiting, which caps the queue
		// while uploads lag.
		if (!string.IsNullOrEmpty(UploadTipUrl) && tipList.Count < 100)
			tipList.Enqueue(tip);
	}

	private static void AddApm(string tip)
	{
		// Same 100-item cap and URL condition as AddTip, applied to the APM queue.
		if (!string.IsNullOrEmpty(UploadApmUrl) && apmList.Count < 100)
			apmList.Enqueue(tip);
	}

	private static string GetBigVersion()
	{
		return "ccdzz";
	}
}
