/*
 * Drives the update loading screen: Awake looks up its child widgets by path, and Update animates
 * orbiting lights and a sweeping bar while watching for a stalled download. Callers set the
 * expected total with SetDownloadSize and then report each received chunk to SetCurrSize, which
 * updates the percentage and size labels. OpenConfirm shows a one-button dialog whose click runs a
 * supplied action or otherwise quits. Three quick taps on either version button, counted together
 * and reset every three seconds, either wipe the download directory or open the helper view.
 */
using UnityEngine;
using System;
using System.IO;
public class UpdateView : MonoBehaviour
{
	/// <summary>
	/// Width of one sweep sprite; the second sprite trails the first by about this much, so
	/// together they cover the bar.
	/// </summary>
	private const int FG_LEN = 315;

	private const int LIGHT_NUM = 7;

	/// <summary>
	/// Radians per second added to each light's angle, since Mathf.Cos and Mathf.Sin take radians.
	/// </summary>
	private const float cirleSpeed = 1.5f;

	public static UpdateView Instance;
	public readonly string IOSUpdateViewText = "当前有新版本，请前往AppStore下载哟";
	private UILabel lblInfo;

	private UILabel lblLeft;

	private UILabel lblRight;

	private UILabel lblConfirm;

	private UILabel lblCurrVersion;

	private UILabel lblNewVersion;

	private UILabel lblVersion;

	private GameObject confirm;

	private Transform loadingFg1;

	private Transform loadingFg2;

	private Button btnOk;

	private Button btnVersion;

	private Button btnVersion2;

	public Button btnDownload;
	private bool needCheckNetwork = true;

	private float fg1X;

	private float fg2X;

	private bool isOpen;

	private bool isRestart;

	//下载的大小
	private int totalSize;

	//当前下载的大小
	private int currSize;

	//当前下载的百分比
	private int percent;

	//最后一次下载的百分比（网络检查异常处罚）
	private int lastPercent;

	//NetWorkActive检查时间
	private float checkNetworkTime;
	/// <summary>
	/// Per-light orbit state: each light circles its lightCenters point at lightRadius, and
	/// lightAngle advances every frame.
	/// </summary>
	private Transform[] lights = new Transform[LIGHT_NUM];
	private Vector3[] lightCenters = new Vector3[LIGHT_NUM];
	private float[] lightAngle = new float[LIGHT_NUM];
	private float[] lightRadius = new float[LIGHT_NUM];

	private System.Action clickBtnAction;

	private Com.Plugins.HelperView helperView;
	private float checkVersionTime;

	void Awake()
	{
		// Instance points at the most recently awakened view. Each lookup below throws
		// NullReferenceException if its path is missing from the hierarchy.
		Instance = this;
		lblInfo = transform.Find("loading/lblInfo").gameObject.GetComponent<UILabel>();

		lblLeft = transform.Find("loading/lblLeft").gameObject.GetComponent<UILabel>();

		lblRight = transform.Find("loading/lblRight").gameObject.GetComponent<UILabel>();

		loadingFg1 = transform.Find("loading/loading_fgcontain/loading_fg_1");

		loadingFg2 = transform.Find("loading/loading_fgcontain/loading_fg_2");

		confirm = transform.Find("confirm").gameObject;

		lblConfirm = transform.Find("confirm/lblConfirm").gameObject.GetComponent<UILabel>();

		btnOk = transform.Find("confirm/btnOk").gameObject.GetComponent<Button>();

		btnOk.onClick += OnClickBtnOk;


		btnVersion = transform.Find("loading/topleft/btnVersion").gameObject.GetComponent<Button>();
		btnVersion.onClick += OnVersionBtnOk;

		btnVersion2 = transform.Find("btnVersion2").gameObject.GetComponent<Button>();
		// Plain assignment replaces any existing handler, unlike the += used for the other
		// buttons.
		btnVersion2.onClick = ClickBtnVersion;


		btnDownload = transform.Find("loading/btnDownload").gameObject.GetComponent<Button>();
		btnDownload.SetActive(false);

		lblCurrVersion = transform.Find("loading/topleft/btnVersion/lblCurrVersion").gameObject.GetComponent<UILabel>();

		lblNewVersion = transform.Find("loading/topleft/btnVersion/lblNewVersion").gameObject.GetComponent<UILabel>();

		lblVersion = transform.Find("btnVersion2/lblVersion").gameObject.GetComponent<UILabel>();
		lblCurrVersion.text = "当前版本：-";

		lblNewVersion.text = "最新版本：-";

		lblVersion.text = "当前版本：-";
		lblLeft.text = string.Empty;

		lblRight.text = string.Empty;
		isOpen = true;

		lights [0] = transform.Find ("background/TopLeft/imgLight1");
		lights [1] = transform.Find ("background/TopLeft/imgLight2");
		lights [2] = transform.Find ("background/TopRight/imgLight3");
		lights [3] = transform.Find ("background/TopLeft/imgLight4");
		lights [4] = transform.Find ("background/BottomLeft/imgLight5");
		lights [5] = transform.Find ("background/BottomRight/imgLight6");
		lights [6] = transform.Find ("background/BottomRight/imgLight7");
		for (int i = 0; i < LIGHT_NUM; i++) {
			lightCenters [i] = lights [i].position;
			lightAngle [i] = UnityEngine.Random.Range (1f, 360f);
			lightRadius [i] = UnityEngine.Random.Range (0.09f, 0.15f);
			// The center is shifted back by the starting offset, so at the chosen angle the light
			// sits exactly where the scene placed it and then circles around that point.
			lightCenters [i].x -= Mathf.Cos (lightAngle [i]) * lightRadius [i];
			lightCenters [i].y -= Mathf.Sin (lightAngle [i]) * lightRadius [i];
		}

		// The two backgrounds use opposite conditions, so exactly one of them is active.
		transform.Find("background/background_img").gameObject.SetActive(AppStart.ServerType != 5 && AppStart.ServerType != 7);
		transform.Find("background/background_img_tcs").gameObject.SetActive(AppStart.ServerType == 5 || AppStart.ServerType == 7);
		
		helperView = new Com.Plugins.HelperView(transform.Find("HelperView"));

	}

	void Update()
	{
		if (!isOpen) {
			return;
		}
		checkVersionTime += Time.deltaTime;
		// Every three seconds the tap counter resets, so three version taps must land in one
		// window; taps just before a reset are lost.
		if(checkVersionTime > 3f) {
			checkVersionTime = 0;
			clearVersionCount = 0;
		}
		DrawBackground();
		//全屏掠过
		fg1X += 2.3625002f;
		if (fg1X > FG_LEN) {
			fg1X = 0;
		}
		loadingFg1.localPosition = new Vector3 (fg1X, 0, 0);
		// Placed FG_LEN - 2 behind the first sprite; for example, fg1X 100 puts it at -213, so the
		// two overlap slightly and leave no gap.
		loadingFg2.localPosition = new Vector3 (fg1X - FG_LEN + 2, 0, 0);
		
		checkNetworkTime += Time.deltaTime;
		// Checks run only once bytes have arrived, at most every 60 seconds, and stop after the
		// first warning dialog.
		if (currSize > 0 && checkNetworkTime > 60f && needCheckNetwork)
		{
			checkNetworkTime = 0;
			CheckNetworkIsActive ();
		}
	}
	int i = 0;
	float tempX = 0;
	float tempY = 0;
	private void DrawBackground() {
		for (i = 0; i < LIGHT_NUM; i++) {
			lightAngle[i] += cirleSpeed * Time.deltaTime;
			tempX = Mathf.Cos (lightAngle[i]) * lightRadius[i];
			tempY = Mathf.Sin (lightAngle[i]) * lightRadius[i];
			lights [i].position = new Vector3 (lightCenters [i].x + tempX, lightCenters [i].y + tempY, 0);
		}
	}

	/// <summary>
	/// Compares progress between two checks 60 seconds apart. An unreachable network, or an
	/// unchanged percent such as 40 and then 40 again, opens a dialog; otherwise the current
	/// percent becomes the new baseline, and a zero baseline only records the sample.
	/// </summary>
	void CheckNetworkIsActive ()
	{
		if (currSize > 0)
		{
			if (NetworkReachability.NotReachable == Application.internetReachability)
			{
				OpenConfirm ("网络不可用，前检查网络情况再重新登录试试");
				needCheckNetwork = false;
			} else
			{
				if (lastPercent <= 0)
				{
					lastPercent = percent;
				} else
				{
					if (lastPercent == percent && currSize > 0)
					{
						OpenConfirm ("网络不给力，前检查网络情况再重新登录试试");
						needCheckNetwork = false;
					} else
					{
						lastPercent = percent;
					}
				}
			}

		}
	}

	public void SetInfo(string text)
	{
		lblInfo.text = text;
	}

	public void SetLeftInfo(string text)
	{
		lblLeft.text = text;
	}

	public void SetRightInfo(string text)
	{
		lblRight.text = text;
	}

	public void OpenConfirm(string text, System.Action action = null)
	{
		clickBtnAction = action;
		confirm.SetActive(true);
		lblConfirm.text = text;
		btnOk.label.text = "退出游戏";
		isRestart = false;
	}

	public void SetCurrVersion(String version)
	{
		lblCurrVersion.text = "当前版本：" + version;

		lblVersion.text = "当前版本：" + version;
	}

	public void SetNewVersion(String version) 
	{
		lblNewVersion.text = "最新版本：" + version;

	}

	/// <summary>
	/// Must come before SetCurrSize, because it sets the divisor and resets the counters.
	/// </summary>
	public void SetDownloadSize(int size)
	{
		totalSize = size;
		lblLeft.text = "更新需下载资源";
		percent = 0;
		currSize = 0;
		lblRight.text = "总计：" + GetBytesDes(totalSize);
	}

	/// <summary>
	/// size is the number of bytes received since the last call and is added up; for example,
	/// totalSize 10485760 and currSize 2621440 give 25. While no positive baseline exists, each
	/// call also restarts the network timer and records the current percent.
	/// </summary>
	public void SetCurrSize(int size)
	{
		currSize += size;
		lblLeft.text = "下载中...";
		percent = (int)((currSize * 1f) / totalSize * 100);
		if (lastPercent <= 0)
		{
			checkNetworkTime = 0f;
			lastPercent = percent;
		}
		lblInfo.text = "游戏正在更新中，请稍等";
		lblRight.text = GetBytesDes(currSize) + "/" + GetBytesDes(totalSize);
	}

	/// <summary>
	/// A supplied action replaces the default handling. Otherwise isRestart chooses between restart
	/// and quit, and OpenConfirm sets it to false.
	/// </summary>
	private void OnClickBtnOk(GameObject go)
	{
		confirm.SetActive(false);
		if (null != clickBtnAction)
		{
			clickBtnAction();
			return;
		}
		if (isRestart)
		{
			restartGame();
		}
		else
		{
			Application.Quit();
		}
	}
	private int clearVersionCount = 0;

	private uint clearTimerId = 0;
	/// <summary>
	/// Shares clearVersionCount with ClickBtnVersion. On the third tap, every subfolder and file
	/// under ClientUpdate.downloadDir is deleted, skipping any that fail, and the dialog's action
	/// quits the app.
	/// </summary>
	private void OnVersionBtnOk(GameObject go)
	{
		clearVersionCount++;
		if (clearVersionCount >= 3)
		{
			DirectoryInfo download = new DirectoryInfo(ClientUpdate.downloadDir);
			if (download.Exists)
			{
				foreach (DirectoryInfo dir in download.GetDirectories())
				{
					try
					{
						dir.Delete(true);
					}
					catch { }
				}

				foreach (FileInfo file in download.GetFiles())
				{
					try
					{
						file.Delete();
					}
					catch { }
				}
			}

			OpenConfirm("版本清除成功，请重新启动游戏进行更新", () =>
			{
				Application.Quit();
			});
			clearVersionCount = 0;
		}

	}

	/// <summary>
	/// Converts to MB truncated, not rounded, to two decimals: 1000000 bytes is 0.9537 MB and is
	/// shown as "0.95MB".
	/// </summary>
	private string GetBytesDes(int bytes)
	{
		float size = bytes / 1024f / 1024f;
		return ((int)(size * 100) / 100f).ToString("f2") + "MB";
	}

	/// <summary>
	/// Does nothing off Android; on Android it calls restartGame on the current activity.
	/// </summary>
	public static void restartGame()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			if (jo != null)
			{
				jo.Call("restartGame");
			}
		}
	}

	/// <summary>
	/// The counter is not reset here, so every tap after the third in the same three-second window
	/// opens the helper view again.
	/// </summary>
	private void ClickBtnVersion(GameObject go)
	{
		clearVersionCount++;
		if (clearVersionCount >= 3)
		{
			this.helperView.OpenView();
		}
		
	}

	private static Action cm;
}
