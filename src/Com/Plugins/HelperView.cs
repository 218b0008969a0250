/*
 * Implements an NGUI helper panel with three home-page entries: clearing the download cache,
 * showing device and network diagnostics, and a log entry. The constructor finds fixed child paths
 * and wires the button handlers. OpenView resets the panel and starts the GetIP coroutine. That
 * coroutine fills ipList, ipInfoDic and getIpMsg, and calls UpdateMyInfo as results arrive.
 * GetMyInfo builds one text from those fields and from static state in OutLog2 and ClientUpdate,
 * both for the label and for the clipboard. The confirm button acts on the selected tab, then uses
 * isClickSureClose so that the next press closes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;
namespace Com.Plugins
{
	/// <summary>
	/// 展开小助手
	/// </summary>
	public class HelperView
	{
		/// <summary>
		/// Selected home-page entry that ClickBtnSure acts on; HomePage means nothing is selected,
		/// so confirming closes the view.
		/// </summary>
		enum HelperTab
		{
			HomePage,
			Clear,
			Info,
			Log,
		}

		private GameObject go;
		private GameObject goHomePage;
		private GameObject goMyInfo;
		private UILabel lblMyInfo;
		private UISprite spClear;		// 清除缓存选中的标签
		private UISprite spInfo;		// 个人信息选中的标签
		private UISprite spLog;			// Log模块选中的标签
		private Button btnSure;
		private Button btnCopy;			// 复制按钮
		private Button btnClear;			// 首页清除缓存按钮
		private Button btnInfo;				// 首页个人信息按钮
		private Button btnLog;				// 首页Log模块按钮
		private HelperTab tab;

		/// <summary>
		/// Switches GetMyInfo between listing ipList/ipInfoDic and showing getIpMsg; cleared by
		/// OpenView and set only once the first lookup parses with a cli field.
		/// </summary>
		private bool isGetIPSuccess = false;
		private string getIpMsg = string.Empty;
		private Dictionary<string, string> ipInfoDic = new Dictionary<string, string>();
		/// <summary>
		/// DNS addresses come first and the client address last; GetMyInfo depends on this order to
		/// label only the last entry as the player's own IP.
		/// </summary>
		private List<string> ipList = new List<string>() ;

		/// <summary>
		/// Set after the confirm button has run a tab's action so the next confirm closes the view;
		/// choosing any tab clears it.
		/// </summary>
		private bool isClickSureClose = false;

		/// <summary>
		/// Children are found by fixed hierarchy paths, so a renamed or missing child makes Find
		/// return null and the constructor throw; each onClick is assigned, replacing any earlier
		/// handler.
		/// </summary>
		public HelperView(Transform transform)
		{
			go = transform.gameObject;
			goHomePage = transform.Find("HomePage").gameObject;
			goMyInfo = transform.Find("MyInfo").gameObject;
			lblMyInfo = transform.Find("MyInfo/lblMyInfo").GetComponent<UILabel>();
			spClear = transform.Find("HomePage/BtnClear/imgSelectClear").GetComponent<UISprite>();
			spInfo = transform.Find("HomePage/BtnInfo/imgSelectInfo").GetComponent<UISprite>();
			spLog = transform.Find("HomePage/BtnLog/imgSelectLog").GetComponent<UISprite>();
			btnSure = transform.Find("BtnSure").GetComponent<Button> ();
			btnSure.onClick = ClickBtnSure;
			btnCopy = transform.Find("MyInfo/BtnCopy").GetComponent<Button>();
			btnCopy.onClick = ClickBtnCopy;
			btnClear = transform.Find("HomePage/BtnClear").GetComponent<Button>();
			btnClear.onClick = ClickBtnClear;
			btnInfo = transform.Find("HomePage/BtnInfo").GetComponent<Button>();
			btnInfo.onClick = ClickBtnInfo;
			btnLog = transform.Find("HomePage/BtnLog").GetComponent<Button>();
			btnLog.onClick = ClickBtnLog;
		}


		/// <summary>
		/// Returns to the home page with no entry highlighted and starts a new IP lookup on
		/// UpdateView's coroutine runner, so every open issues fresh requests.
		/// </summary>
		public void OpenView()
		{
			tab = HelperTab.HomePage;
			go.SetActive(true);
			goHomePage.SetActive(true);
			goMyInfo.SetActive(false);
			NGUITools.SetActive(spClear, false);
			NGUITools.SetActive(spInfo, false);
			NGUITools.SetActive(spLog, false);

			isGetIPSuccess = false;
			UpdateView.Instance.StartCoroutine (GetIP ());
		}

		public void CloseView()
		{
			go.SetActive(false);
		}


		// 确定/取消
		private void ClickBtnSure(GameObject go)
		{
			if (isClickSureClose) {
				CloseView ();
				return;
			}
			
			// Clear and Info run their action at once, while Log only arms the close flag, so with
			// Log selected the first confirm changes nothing visible and the second closes.
			switch (tab) {
			case HelperTab.HomePage:
				CloseView();
				break;
			case HelperTab.Clear:
				ClearCache();
				isClickSureClose = true;
				break;
			case HelperTab.Info:
				goHomePage.SetActive(false);
				goMyInfo.SetActive(true);
				UpdateMyInfo();
				isClickSureClose = true;
				break;
			case HelperTab.Log:
				isClickSureClose = true;
				break;
			}
		}

		// 复制按钮
		private void ClickBtnCopy(GameObject go)
		{
			CopyTextToPhone(GetMyInfo(true));
		}

		private void CopyTextToPhone(string text)
		{
			// Only on Android, calls a CopyTextToPhone method taking one string on the current
			// Unity activity through JNI; on other platforms copying does nothing.
			if (Application.platform == RuntimePlatform.Android) {
				AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				currentActivity.Call("CopyTextToPhone",text);
			}
		}

		// 更新个人信息UI
		private void UpdateMyInfo()
		{
			// GetIP also calls this as each result arrives, so the label text updates even while
			// the info panel is hidden.
			lblMyInfo.text = GetMyInfo (false);
		}

		// HomePage 清除缓存
		private void ClickBtnClear(GameObject go)
		{
			tab = HelperTab.Clear;
			// Clearing the flag makes the next confirm run this entry's action instead of closing.
			isClickSureClose = false;
			NGUITools.SetActive(spClear, true);
			NGUITools.SetActive(spInfo, false);
			NGUITools.SetActive(spLog, false);
		}

		// HomePage 个人信息
		private void ClickBtnInfo(GameObject go)
		{
			tab = HelperTab.Info;
			isClickSureClose = false;
			NGUITools.SetActive(spClear, false);
			NGUITools.SetActive(spInfo, true);
			NGUITools.SetActive(spLog, false);
		}

		// HomePage 本地日志
		private void ClickBtnLog(GameObject go)
		{
			tab = HelperTab.Log;
			isClickSureClose = false;
			NGUITools.SetActive(spClear, false);
			NGUITools.SetActive(spInfo, false);
			NGUITools.SetActive(spLog, true);
		}

		// 个人信息文本
		private string GetMyInfo(bool isForCopy = false)
		{
			// When isForCopy is true, the NGUI red color markup on the exception line and the log
			// file path are dropped, so the clipboard gets plain text.
			StringBuilder strBuilder = new StringBuilder();

			// 日志
			strBuilder.AppendFormat ("时间：{0}\n", OutLog2.GetCurrentTime2());
			if (OutLog2.exceptCount > 0 && !isForCopy) {
				strBuilder.AppendFormat ("[ff0000]异常：{0} / {1}[-]\n", OutLog2.exceptCount, OutLog2.errorCount);
			} else {
				strBuilder.AppendFormat ("异常：{0} / {1}\n", OutLog2.exceptCount, OutLog2.errorCount);
			}

			// 平台
			strBuilder.AppendFormat ("平台：{0}\n", Application.bundleIdentifier);

			// 版本号
			strBuilder.AppendFormat ("版本：{0} / {1}\n", Application.version, ClientUpdate.LocalStreamVersion);

			// 型号
			strBuilder.AppendFormat ("型号：{0}\n", SystemInfo.deviceModel);

			// 操作系统
			strBuilder.AppendFormat ("系统：{0}\n", SystemInfo.operatingSystem);

			// 网络
			strBuilder.AppendFormat ("网络：{0}\n", GetWifi());

			// 我的IP
			if (isGetIPSuccess) {
				// Example: ipList [d1, d2, c] yields exit DNS lines for d1 and d2, then the my-IP
				// line for c, each followed by its ipInfoDic text.
				for (int i=0; i<ipList.Count; i++) {
					if (i == ipList.Count-1) {
						strBuilder.AppendFormat ("我的IP：{0} / {1}\n", ipList [i], ipInfoDic [ipList[i]]);
					} else {
						strBuilder.AppendFormat ("出口DNS：{1} / {2}\n", (i+1), ipList [i], ipInfoDic [ipList[i]]);
					}
				}
			} else {
				// Until the lookup succeeds, this shows the in-progress or failure text that GetIP
				// stored.
				strBuilder.AppendFormat ("我的IP：{0}\n", getIpMsg);
			}

			// 设备ID
			strBuilder.AppendFormat ("设备ID：{0}\n", SystemInfo.deviceUniqueIdentifier);

			// 日志路径
			if (!isForCopy) {
				strBuilder.AppendFormat ("日志文件路径：{0}\n", Application.persistentDataPath + "/outlog2.txt");
			}

			return strBuilder.ToString ();
		}

		private string GetWifi()
		{
			// Maps NetWorkState codes 1 to 3 to labels; any other code is shown raw, for example
			// state=0.
			int state = ClientUpdate.NetWorkState;
			switch (state) {
			case 1:
				return "无网络";
			case 2:
				return "4G";
			case 3:
				return "Wifi";
			default:
				return "state=" + state;
			}
		}

		// 清除缓存
		private void ClearCache()
		{
			// Deletes each subdirectory recursively and each file under the download directory,
			// swallowing errors per entry so one locked item does not stop the rest.
			DirectoryInfo dir = new DirectoryInfo (ClientUpdate.downloadDir);

			if(dir.Exists)
			{
				DirectoryInfo[] Dirs = dir.GetDirectories();
				for(int i =0;i<Dirs.Length;i++)
				{
					try
					{
						Dirs[i].Delete(true);
					}catch{}

				}

				FileInfo[] Files = dir.GetFiles();
				for (int i = 0; i < Files.Length; i++) {
					try
					{
						Files[i].Delete();
					}catch{}

				}					
			}
			// The dialog appears even if the directory was missing or some deletes failed; its
			// callback quits the application, matching the message's request to restart.
			UpdateView.Instance.OpenConfirm("版本清除成功，请重新启动游戏进行更新", ()=>{Application.Quit();});
		}

		// 获取自己当前IP
		private IEnumerator GetIP()
		{
			// Shown by GetMyInfo until the first reply arrives, which must be JSON with a cli
			// address and an optional dns array.
			getIpMsg = "获取中...";

			string url = "http://who.wangsu.com/?key=YOUR_KEY&form=json";
			WWW www = new WWW (url);
			yield return www;

			if (string.IsNullOrEmpty (www.error)) {
				string text2 = UTF8Encoding.UTF8.GetString (www.bytes);
				string err;
				bool isParse;
				JsonData json = HelperView.StringToJson (text2, out isParse, out err, "json");
				// A reply that fails to parse or lacks cli is stored raw in getIpMsg as the
				// failure text.
				if (isParse && ((IDictionary)json).Contains ("cli")) {
					// dns列表
					ipList.Clear();
					if (json ["dns"].IsArray) {
						for (int i=0; i<json["dns"].Count; i++) {
							string ip = json ["dns"][i].ToString ();
							ipList.Add (ip);
							ipInfoDic [ip] = "信息获取中...";
						}
					}
					// client
					string ip2 = json ["cli"].ToString ();
					ipInfoDic [ip2] = "信息获取中...";
					// 添加到最后
					ipList.Add (ip2);
					isGetIPSuccess = true;
					// 刷新ui
					UpdateMyInfo ();
					// 获取ip详细信息
					for (int i=0; i<ipList.Count; i++) {
						string url2 = "http://ip.taobao.com/service/getIpInfo.php?ip=" + ipList [i];
						WWW www2 = new WWW (url2);
						yield return www2;

						if (string.IsNullOrEmpty (www2.error)) {
							string text3 = UTF8Encoding.UTF8.GetString (www2.bytes);

							JsonData json2 = HelperView.StringToJson (text3, out isParse, out err, "json");
							if (isParse && json2 ["code"].ToString () == "0") {
								string ip = json2 ["data"] ["ip"].ToString ();
								string country = json2 ["data"] ["country"].ToString ();
								string area = json2 ["data"] ["area"].ToString ();
								string region = json2 ["data"] ["region"].ToString ();
								string city = json2 ["data"] ["city"].ToString ();
								string isp = json2 ["data"] ["isp"].ToString ();

								// Joins the five fields with commas, stored under the address that
								// the reply itself reports.
								string ipInfo = string.Format ("{0},{1},{2},{3},{4}", country, area, region, city, isp);

								ipInfoDic [ip] = ipInfo;
								UpdateMyInfo ();
							}

						}
					}// get detail ip

				} else {
					getIpMsg = "获取失败,text=" + text2;
				}

			}//cli ip success
			else {
				getIpMsg = "获取失败：" + www.error;
			}
		}// GetIP()

		/// <summary>
		/// json字符串转json，并保存为本地文件防止编码问题
		/// </summary>
		/// <returns>The to json.</returns>
		/// <param name="text">Text.</param>
		/// <param name="isSuccess">If set to <c>true</c> is success.</param>
		/// <param name="error">Error message.</param>
		/// <param name="fileName">File name.</param>
		public static JsonData StringToJson(string text, out bool isSuccess, out string error, string fileName = "json")
		{
			try
			{
				// Out parameters must be assigned on every exit path, so they are set before
				// parsing and overwritten in the final catch.
				isSuccess = true;
				error = null;
				return JsonMapper.ToObject (text);
			}catch
			{
				try
				{
					isSuccess = true;
					error = null;
					if(string.IsNullOrEmpty (fileName))
						fileName = "json";
					// An empty fileName falls back to json.txt; File.Create overwrites the same
					// file on every fallback.
					string filePath = Application.persistentDataPath + "/" + fileName + ".txt";
					using(StreamWriter sw = new StreamWriter(File.Create(filePath) ,Encoding.UTF8))
					{
						sw.Write (text);
						sw.Flush ();
						sw.Close ();
					}
					using (StreamReader sr = File.OpenText (filePath)) {
						string txt = sr.ReadToEnd ();
						sr.Close ();
						return JsonMapper.ToObject (txt);
					}

				}catch(Exception e)
				{
					isSuccess = false;
					error = "to json error:" + e.Message;
					return null;
				}
			}
		}

	}
}
