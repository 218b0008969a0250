/*
 * Boots the client and hands control to code loaded at run time. Start records the singleton, caps
 * the frame rate, switches Android to asset-bundle mode and forces ServerType to 8, then attaches
 * logging and the update view. The editor and the Windows player go straight to LoadScript, while
 * every other platform first waits for ClientUpdate.CheckUpdate, which is given LoadScript as its
 * callback. LoadCodeLib reads assembly bytes out of a bundle's text asset, loads them by
 * reflection and adds their "Main" type as a component on this object.
 */
using System.Collections;

public class AppStart : UnityEngine.MonoBehaviour {
    public static int RunMode = 0;
    public static int ServerType = 3;
    public static bool UseAssetbundle = false;
    /// <summary>
    /// True only for ServerType 1, 4, 5 or 8, so it reads false with the initial 3 and true once
    /// Start has set 8.
    /// </summary>
    public static bool IsFormalServer { get { return ServerType == 1 || ServerType == 4 || ServerType == 5 || ServerType == 8; } }
    public static AppStart Instance;
    public static UrlCfg cfg = new UrlCfg();

    private IEnumerator Start() {
        Instance = this;
        UnityEngine.Application.targetFrameRate = 30;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
            RunMode = 2;
            UseAssetbundle = true;
        }
        // Applies on every platform, so the initial value of 3 only holds until Start runs.
        ServerType = 8;

        gameObject.AddComponent<OutLog2>();
        OutLog2.Info("start by AppStart：" + UnityEngine.Application.platform + ",ServerType=" + ServerType + ",version=" + UnityEngine.Application.version);
        transform.Find("uiroot/camera_ui").gameObject.GetComponent<UnityEngine.Camera>().clearFlags = UnityEngine.CameraClearFlags.Depth;
        transform.Find("uiroot/camera_ui/default_ui").gameObject.AddComponent<UpdateView>();
        // Only the editors and the Windows player skip the update check and load the code
        // immediately.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer) {
            LoadScript();
        } else {
            yield return StartCoroutine(ClientUpdate.CheckUpdate(LoadScript));
        }
    }
    
    private static string GetBigVersion() {
        return "ccdzz";
    }

    /// <summary>
    /// 资源准备完成，开始下载代码进行运行
    /// </summary>
    private void LoadScript() {
        OutLog2.Info("CheckUpdate END！！！！LoadCodeLib");
        StartCoroutine(LoadCodeLib());
    }

    IEnumerator LoadCodeLib() {
        string codeAssetPath = FileCfg.GetLocalAssetBundlePath(FileCfg.CODELIB_FILE_NAME);
        UnityEngine.WWW www = new UnityEngine.WWW(codeAssetPath);
        yield return www;
        if (www.error != null) {
            OutLog2.Error(null, "1010,ERROR=" + www.error);
            OutLog2.UploadErrorCode("1010", www.error);
            www.Dispose();
            UpdateView.Instance.OpenConfirm("游戏初始化失败，请重新登录试试\n（1010）");
        } else {
            UnityEngine.AssetBundle ab = www.assetBundle;
            // Only the first name returned by GetAllAssetNames is read, so the bundle is expected
            // to hold the code text asset first.
            UnityEngine.TextAsset ta = ab.LoadAsset<UnityEngine.TextAsset>(ab.GetAllAssetNames()[0]);
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(ta.bytes);

            gameObject.AddComponent(assembly.GetType("Main"));
            // Unload(false) frees the bundle but keeps the already loaded TextAsset and the
            // assembly built from it.
            ab.Unload(false);
            www.Dispose();
            OutLog2.Info("LoadCodeLib END");
        }
        // Runs after both success and failure, so log handling stops once the load attempt ends
        // either way.
        OutLog2 log = gameObject.GetComponent<OutLog2>();
        if (log) {
            log.StopHandleLog();
        }
    }
}
