/*
 * Runs HTTP requests as coroutines with per-url retry counting and reports the outcome through
 * onDone(text, bytes) or onFail(message). Request starts RequestByWWW, which counts attempts in
 * countDic. Ordinary errors go to wwwFail, which calls Request again until BGP_COUNT attempts are
 * used. An unknown-host error instead resolves the host through an HTTP DNS query and sends a
 * single request through the resolved address as a proxy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net;
using System.IO;
using System.Text;
/// <summary>
/// 支持http dns，解决一个网络调用以及加载网络图片方法
/// 当前方法限定支持一种网络请求：
/// 1、纯文本回传
/// 2、返回json
/// </summary>
namespace Com.Plugins
{
	public class HttpUtils2 {
		/// <summary>
		/// With 3, a url gets at most three WWW attempts before onFail is called.
		/// </summary>
		private const int BGP_COUNT = 3;// 请求尝试次数
		/// <summary>
		/// Shared across all requests: incremented when each attempt starts and reset to 0 on
		/// success or final failure, so concurrent requests for one url share a count.
		/// </summary>
		private static Dictionary<string, int> countDic = new Dictionary<string, int>();

		/// <summary>
		/// http dns，http的网络请求方法
		/// 该方法接受两个回调方法，想要得到返回数据需要添加到回调方法中进行处理
		/// onDone方法返回2个参数，第1个是文本数据，第二个是byte数据，二者只有其中一个有效，文本可使用byte数据转化，byte数据通过www的bytes或者自己读取二进制文件获得
		/// onFail方法返回一个参数，是失败的错误信息
		/// </summary>
		/// <param name="url">请求长连接.</param>
		/// <param name="onDone">请求成功后读取数据的回调方法，该方法返回两个参数：1、文本，2、二进制数据</param>
		/// <param name="onFail">请求失败的回调，该方法返回错误信息.</param>
		public static void Request(string url, Action<string,byte[]> onDone, Action<string> onFail, bool isAssetbundle = false)
		{
			// Logs the url without its query string and returns at once; results arrive only
			// through the callbacks.
			OutLog2.Info (null, "Request:url=" + GetShortUrl (url));
			AppStart.Instance.StartCoroutine(RequestByWWW(url, onDone, onFail, isAssetbundle));
		}

		private static IEnumerator RequestByWWW(string url, Action<string,byte[]> onDone, Action<string> onFail, bool isAssetbundle = false)
		{
			if (string.IsNullOrEmpty (url)) {
				onFail ("url is null");
				yield break;
			}

			// 第一次请求
			if (!countDic.ContainsKey(url)) {
				countDic [url] = 0;
			}
			countDic [url] += 1;
			WWW www = new WWW (url);
			yield return www;

			if (null != www.error) {
				// 域名错误
				if (www.error.Contains ("UnknownHost")) {
					string oldDns = GetDns (url);
					www.Dispose ();
					string dnsUrl = "http://119.29.29.29/d?dn=" + oldDns;

					WWW dnsWWW = new WWW (dnsUrl);
					yield return dnsWWW;

					// dns请求联网失败
					if (dnsWWW.error != null) {
						dnsWWW.Dispose ();
						onFail ("get dns fail,url=" + dnsUrl);
						yield break;
					}

					// The resolver reply may list several addresses separated by ';', and only the
					// first is used.
					string newDns = GetIP (System.Text.Encoding.UTF8.GetString (dnsWWW.bytes));
					dnsWWW.Dispose ();

					#region 采用代理请求url
					OutLog2.Info (null, "replace url=" + GetShortUrl(url));

					try
					{
						WebProxy proxy = new WebProxy (newDns, 80);
						HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
						request.Proxy = proxy;
						request.Method = "GET";
						request.Timeout = 8000;
						// GetResponse is synchronous with an 8 second timeout, so it blocks the
						// frame that runs the coroutine.
						HttpWebResponse response = (HttpWebResponse)request.GetResponse ();
						using (Stream stream = response.GetResponseStream ())
						{
							using (StreamReader sr = new StreamReader (stream, System.Text.Encoding.UTF8))
							{
								if (countDic.ContainsKey (url)) {
									countDic [url] = 0;
								}
								OutLog2.Info (null, "req success by replace dns=" + newDns + ",url=" + GetShortUrl (url));
								string result = sr.ReadToEnd ();
								onDone (result, System.Text.Encoding.UTF8.GetBytes (result));
								yield break;
							}
						}
					}
					catch (Exception telnetDnsError)
					{
						onFail ("proxy req error=" + telnetDnsError.Message);
					    yield break;
					}
					#endregion
				}// end www.error url error

				wwwFail (url, onDone, onFail, www.error, isAssetbundle);
				www.Dispose ();

				yield break;
			}

			OutLog2.Info (null, "req success:count=" + countDic [url] + ",url=" + GetShortUrl (url));
			if (countDic.ContainsKey (url))
				countDic [url] = 0;
			// The first TextAsset's text, if any, becomes the text argument, and the bundle is
			// unloaded with its assets; a load error is swallowed and leaves text empty, but the
			// raw bytes are still passed.
			if (isAssetbundle) {
				string text = string.Empty;
				try
				{
					if (null != www.assetBundle) {
						if (www.assetBundle.LoadAllAssets<TextAsset> ().Length > 0)
							text = www.assetBundle.LoadAllAssets<TextAsset> () [0].text;
						www.assetBundle.Unload (true);
					}
				}catch{}
				onDone (text, www.bytes);
			} else {
				onDone (System.Text.Encoding.UTF8.GetString (www.bytes), www.bytes);
			}
			www.Dispose ();
			www = null;
		}

		/// <summary>
		/// 移除url网络参数
		/// </summary>
		/// <returns>The url.</returns>
		/// <param name="url">URL.</param>
		private static string GetShortUrl(string url)
		{
			int index = url.IndexOf ('?');
			if (index > -1) {
				return url.Substring (0, index);
			}
			return url;
		}

		/// <summary>
		/// 获得host
		/// </summary>
		/// <returns>The dns.</returns>
		/// <param name="url">URL.</param>
		private static string GetDns(string url)
		{
			if (url.StartsWith ("http://"))
				return url.Substring (7).Split ('/') [0];
			else if (url.StartsWith ("https://"))
				return url.Substring (8).Split ('/') [0];
			
			return url.Split ('/') [0];
		}

		/// <summary>
		/// 替换dns
		/// </summary>
		/// <returns>The dns.</returns>
		/// <param name="url">URL.</param>
		/// <param name="oldDns">Old dns.</param>
		/// <param name="newDns">New dns.</param>
		private static string ReplaceDns (string url, string oldDns, string newDns)
		{
			// Replaces every occurrence in the whole url, not only the host part.
			return url.Replace (oldDns, newDns);
		}

		// 获得ip
		private static string GetIP(string text)
		{
			// Example: "a;b" gives "a"; text without ';' is returned whole.
			return text.Split (';') [0];
		}

		private static void wwwFail(string url, Action<string,byte[]> onDone, Action<string> onFail, string error, bool isAssetbundle = false)
		{
			OutLog2.Info (null, "wwwFail:count=" + countDic [url] + ",url=" + GetShortUrl (url)+",error=" + error);
			// With BGP_COUNT 3, a count of 1 or 2 reissues Request, which raises the count again;
			// a count of 3 resets it to 0 and reports the last error.
			if (countDic.ContainsKey(url) && countDic [url] < BGP_COUNT && countDic [url] > 0) {
				Request (url, onDone, onFail, isAssetbundle);
			} else {
				countDic [url] = 0;
				onFail (error);
			}
		}
			
	}
}
