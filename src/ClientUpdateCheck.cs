/*
 * Runs the startup update check as a coroutine that yields between requests. In order, it reads
 * the local version file, the install package's version, the local asset list, the server address
 * config and then the server's version. A newer server package version stops at a confirm dialog.
 * A newer server asset version downloads each entry that checkDownloadFileList puts in
 * downLoadList into persistentDataPath, then saves the server's version and list files. Server
 * requests go through RequestServerFile, whose result object the coroutine polls once a frame
 * until a callback sets isDone. Each error check reports its own code through UpdateFail and ends
 * the coroutine without calling finish.
 */
using System.Collections;
using System.IO;
using System.Text;
using Com.Plugins;

public partial class ClientUpdate {
    /// <summary>
    /// 服务器文件请求的结果
    /// </summary>
    private class ServerFile {
        public bool isDone;
        public string error;
        public string text;
        public byte[] bytes;
    }

    /// <summary>
    /// 检查更新：比较本地、安装包与服务器的版本，下载有变化的文件，完成后回调finish
    /// </summary>
    public static IEnumerator CheckUpdate(UpdateFinish finish) {
        // NetWorkState is 1 with no network, 2 on carrier data and 3 for any other reachability.
        switch (UnityEngine.Application.internetReachability) {
            case UnityEngine.NetworkReachability.NotReachable: NetWorkState = 1; break;
            case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork: NetWorkState = 2; break;
            default: NetWorkState = 3; break;
        }
        storeDir = new DirectoryInfo(downloadDir);
        deleteSoundFile();

        //本地（沙盒或安装包）版本
        UnityEngine.WWW www = new UnityEngine.WWW(FileCfg.GetLocalAssetBundlePath(versionFileName));
        yield return www;
        if (www.error != null) { UpdateFail("1001", www.error); yield break; }
        updateLocalVersion(www);
        //安装包版本
        www = new UnityEngine.WWW(dataPathURL + versionFileName);
        yield return www;
        if (www.error != null) { UpdateFail("1002", www.error); yield break; }
        checkOldRes(www.assetBundle.LoadAllAssets<UnityEngine.TextAsset>()[0], www);
        UpdateView.Instance.SetCurrVersion(LocalStreamVersion);

        //本地资源列表
        www = new UnityEngine.WWW(FileCfg.GetLocalAssetBundlePath(assetListFileName));
        yield return www;
        if (www.error != null) { UpdateFail("1003", www.error); yield break; }
        currentAssetFiles.Clear();
        // An entry whose fileName repeats replaces the earlier one in currentAssetFiles.
        foreach (AssetFileDes file in getAllFileDes(www.assetBundle.LoadAllAssets<UnityEngine.TextAsset>()[0].text)) {
            currentAssetFiles[file.fileName] = file;
        }
        www.Dispose();

        //服务器地址配置
        www = new UnityEngine.WWW(dataPathURL + "urlcfg.xml");
        yield return www;
        if (www.error != null) { UpdateFail("1004", www.error); yield break; }
        UpdateCdnUrl(Encoding.UTF8.GetString(www.bytes));
        www.Dispose();

        //服务器版本
        ServerFile version = RequestServerFile(GetServerFilePath(versionFileName, OutLog2.GetTimestamp().ToString()), true);
        while (!version.isDone) yield return null;
        if (version.error != null) { UpdateFail("1005", version.error); yield break; }
        updateServerVersion(version.text);
        UpdateView.Instance.SetNewVersion(LatestStreamVersion);

        //安装包版本低于服务器，需下载新安装包
        if (ParserVersion(serverApkVersion, localApkVersion) > 0) {
            UpdateView.Instance.OpenConfirm(UpdateView.Instance.IOSUpdateViewText);
            yield break;
        }

        if (ParserVersion(serverAssetVersion, localAssetVersion) > 0) {
            ServerFile assetList = RequestServerFile(GetServerFilePath(assetListFileName, serverAssetVersion), true);
            while (!assetList.isDone) yield return null;
            if (assetList.error != null) { UpdateFail("1006", assetList.error); yield break; }
            // The download list and both size counters are reset, so a repeated check starts its
            // totals from zero.
            downLoadList.Clear();
            totalSize = 0;
            downedSize = 0;
            checkDownloadFileList(assetList.text);
            UpdateView.Instance.SetDownloadSize(totalSize);
            foreach (AssetFileDes entry in downLoadList) {
                ServerFile file = RequestServerFile(GetServerFilePath(entry.fileName, entry.md5), false);
                while (!file.isDone) yield return null;
                if (file.error != null) { UpdateFail("1007", file.error); yield break; }
                if (!CreateFile(UnityEngine.Application.persistentDataPath, entry.fileName, file.bytes)) { UpdateFail("1008", entry.fileName); yield break; }
                downedSize += entry.length;
                UpdateView.Instance.SetCurrSize(entry.length);
            }
            // The server's version and list files are written only after every listed file has
            // been saved. A failure in the loop returns before this point and leaves the local
            // version files as they were.
            CreateFile(UnityEngine.Application.persistentDataPath, "StreamingAssets/" + versionFileName, version.bytes);
            CreateFile(UnityEngine.Application.persistentDataPath, "StreamingAssets/" + assetListFileName, assetList.bytes);
            localAssetVersion = serverAssetVersion;
            UpdateView.Instance.SetCurrVersion(LocalStreamVersion);
        }

        updateFinish = true;
        finish();
    }

    /// <summary>
    /// Returns at once with an empty result. The success or error callback fills it later and sets
    /// isDone, which the caller polls.
    /// </summary>
    private static ServerFile RequestServerFile(string url, bool isAssetbundle) {
        ServerFile file = new ServerFile();
        HttpUtils2.Request(url, (text, bytes) => {
            file.text = text;
            file.bytes = bytes;
            file.isDone = true;
        }, error => {
            file.error = error;
            file.isDone = true;
        }, isAssetbundle);
        return file;
    }

    /// <summary>
    /// 更新失败：上报错误码，提示玩家
    /// </summary>
    private static void UpdateFail(string code, string error) {
        // The code goes into both the log and the upload, and is shown to the player at the end of
        // the dialog text.
        OutLog2.Error(null, code + ",ERROR=" + error);
        OutLog2.UploadErrorCode(code, error);
        UpdateView.Instance.OpenConfirm("游戏更新失败，请检查网络后重新登录试试\n（" + code + "）");
    }
}
