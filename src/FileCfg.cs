public class FileCfg {
    public static string dataPathURL {
        get {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                return UnityEngine.Application.streamingAssetsPath + "/";
            return "file:///" + UnityEngine.Application.streamingAssetsPath + "/";
        }
    }
    public static readonly string PERSISTENT_DATA_PATH = "file:///"+UnityEngine.Application.persistentDataPath+ "/StreamingAssets/";

    public static readonly string CODELIB_FILE_NAME = "assembly-csharp.assetbundle";

    public static string GetLocalAssetBundlePath(string assetsName) {
        string result = string.Empty;
        if (System.IO.File.Exists(UnityEngine.Application.persistentDataPath + "/StreamingAssets/" + assetsName)) {
            result = PERSISTENT_DATA_PATH + assetsName;
        } else {
            result = dataPathURL + assetsName;
        }
        return result;
    }
}
