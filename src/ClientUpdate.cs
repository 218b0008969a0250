/*
 * Decides what the client must update. It reads version text made of two "label:value" lines,
 * compares dotted versions numerically, and wipes the persistent store when the installed package
 * is newer than what is stored there. It applies server XML to AppStart.cfg, and it fills
 * downLoadList by checking a server file list against file MD5s and a local list. Its state lives
 * in static fields, so the order of calls matters. updateLocalVersion has to set the local
 * versions, and storeDir has to be assigned, before checkOldRes runs. UpdateCdnUrl has to set
 * serverURL before GetServerFilePath is used.
 */
using System.IO;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using UDebug = UnityEngine.Debug;

/// <summary>
/// One entry of the server file list: a relative file name, the expected MD5 as hex and the size in
/// bytes, all read-only after construction.
/// </summary>
public class AssetFileDes {
    public AssetFileDes(string fileName, string md5, int length) {
        this.fileName = fileName;
        this.md5 = md5;
        this.length = length;
    }
    public string fileName { get; private set; }
    public string md5 { get; private set; }
    public int length { get; private set; }
}
public partial class ClientUpdate {
    public static readonly string fontFileName = "simhei.assetbundle";
    public static readonly string versionFileName = "version.assetbundle";
    public static readonly string assetListFileName = "assetslist.assetbundle";

    public static string LatestStreamVersion { get { return strVersionFromServer; } }
    public static string LatestAPKVersion { get { return strAPKVersionFromServer; } }
    public static string LocalStreamVersion { get { return localAssetVersion; } }

    /// <summary>
    /// 远程服务器版本号
    /// </summary>
    static string strVersionFromServer = string.Empty;
    static string strAPKVersionFromServer = string.Empty;

    public static int totalSize { get; private set; }
    public static int downedSize { get; private set; }
    /// <summary>
    /// 本地资源列表
    /// </summary>
    private static Dictionary<string, AssetFileDes> currentAssetFiles=new Dictionary<string, AssetFileDes>();
    /// <summary>
    /// checkDownloadFileList only appends to this list and adds to totalSize; neither is cleared
    /// here, so repeated calls accumulate.
    /// </summary>
    public static List<AssetFileDes> downLoadList = new List<AssetFileDes>();
    static string localAssetVersion = string.Empty;
    static string localApkVersion = string.Empty;
    static string serverApkVersion = string.Empty;
    static string serverAssetVersion = string.Empty;
    static string streamingApkVersion = string.Empty;
    public static string streamingAssetVersion = string.Empty;
    static DirectoryInfo storeDir;


    /// <summary>
    /// 下载的URL
    /// </summary>
    public static string serverURL { get; set; }
    public static string dataPathURL {
        get {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                return UnityEngine.Application.streamingAssetsPath + "/";
            return "file:///" + UnityEngine.Application.streamingAssetsPath + "/";
        }
    }
    /// <summary>
    /// 下载目录
    /// </summary>
    public static string downloadDir {
        get {
            // A plain file-system path with no URL prefix and a trailing slash.
            return UnityEngine.Application.persistentDataPath + "/StreamingAssets/";
        }
    }
    /// <summary>
    /// 整个更新过程是否完成
    /// </summary>
    public static bool updateFinish = false;
    /// <summary>
    /// 从服务器端更新cdnUrl
    /// </summary>
    private static void UpdateCdnUrl(string cfgText) {
        // Each child element whose tag equals a UrlCfg property name and whose text is non-empty
        // is converted by FileUtils.GetValue and written into AppStart.cfg. For example, a
        // <cdn_url>x</cdn_url> child sets cfg.cdn_url to "x". Unmatched tags and null conversions
        // leave the config unchanged.
        System.Security.SecurityElement xmlRoot = XMLParser.LoadXML(cfgText);
        System.Reflection.PropertyInfo[] propertyInfoArr = typeof(UrlCfg).GetProperties();
        foreach (System.Security.SecurityElement each in xmlRoot.Children) {
            foreach (PropertyInfo property in propertyInfoArr) {
                if (property != null && property.Name == each.Tag
                && !string.IsNullOrEmpty(each.Text)) {
                    object value = FileUtils.GetValue(each.Text, property.PropertyType);
                    if (value != null) {
                        property.SetValue(AppStart.cfg, value, null);
                    }
                }
            }
        }
        serverURL = AppStart.cfg.cdn_url;
    }

    /// <summary>
    /// 更新服务器端初始化绑定文件的版本与apkVersion
    /// </summary>
    /// <param name="text">文件中读取的信息</param>
    private static void updateServerVersion(string text) {
        string[] versionSplit = getVersionString(text);
        // getVersionString always returns two entries, so this branch always runs. When the text
        // has fewer than two lines, both fields become null.
        if (versionSplit.Length >= 2) {
            serverApkVersion = versionSplit[0];
            serverAssetVersion = versionSplit[1];
        }
        strVersionFromServer = serverAssetVersion;
    }

    /// <summary>
    /// 更新本地apkVersion版本与assetbundle版本
    /// </summary>
    /// <param name="text">文件中读取到的信息</param>
    private static void updateLocalVersion(UnityEngine.WWW versionAsset) {
        // Only the first TextAsset is read, and its text is parsed before Unload(true), which also
        // destroys the loaded asset.
        UnityEngine.TextAsset ta = versionAsset.assetBundle.LoadAllAssets<UnityEngine.TextAsset>()[0];
        string[] versionSplit = getVersionString(ta.text);
        if (versionSplit.Length >= 2) {
            localApkVersion = versionSplit[0];
            localAssetVersion = versionSplit[1];
            OutLog2.Info("localApkVersion=" + localApkVersion + ",localAssetVersion=" + localAssetVersion);
        }
        ta = null;
        versionAsset.assetBundle.Unload(true);
        versionAsset.Dispose();
    }
    /// <summary>
    /// 返回资源版本和apk版本
    /// </summary>
    /// <param name="str">ss</param>
    /// <returns></returns>
    public static string[] getVersionString(string str) {
        // For example, "apk:1.2.0\r\nres:1.2.35" gives ["1.2.0", "1.2.35"]. Only the first two
        // non-empty lines are read, each reduced to the part between its first and second colon.
        // With fewer lines both entries stay null.
        char[] seperators = { '\r', '\n' };
        string[] texts = str.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
        string[] temp = new string[2];
        if (texts.Length >= 2) {
            temp[0] = texts[0].Split(':')[1];
            temp[1] = texts[1].Split(':')[1];
        }
        return temp;
    }

    /// <summary>
    /// 检查服务器版本和本地版本
    /// </summary>
    /// <param name="txt">资源版本</param>
    /// <param name="apkVersionAsset">apk版本</param>
    private static void checkOldRes(UnityEngine.TextAsset txt, UnityEngine.WWW apkVersionAsset) {
        string[] temp = getVersionString(txt.text);
        // Always true, because getVersionString returns a two-element array.
        if (temp.Length == 2) {
            streamingApkVersion = temp[0];
            streamingAssetVersion = temp[1];
            OutLog2.Info("streamingApkVersion=" + streamingApkVersion + ",streamingAssetVersion=" + streamingAssetVersion);
        }
        //如果安装包中的资源文件版本大于沙盒中存储的版本，则删除沙盒中资源
        if (ParserVersion(streamingApkVersion, localApkVersion) > 0 || ParserVersion(streamingAssetVersion, localAssetVersion) > 0) {
            if (storeDir.Exists) {
                foreach (DirectoryInfo dir in storeDir.GetDirectories()) {
                    try {
                        dir.Delete(true);
                    } catch {
                        continue;
                    }
                }
                foreach (FileInfo file in storeDir.GetFiles()) {
                    try {
                        file.Delete();
                    } catch {
                        continue;
                    }
                }
            }
            // The package versions become the local ones, and the package's version bundle is
            // persisted so that later runs read it as local. The Windows editor copies it into
            // downloadDir, while other platforms write the bytes directly under
            // persistentDataPath. Any exception here is swallowed.
            localAssetVersion = streamingAssetVersion;
            localApkVersion = streamingApkVersion;
            string fileName = ClientUpdate.downloadDir + "/" + versionFileName;
            string fileNameStream = UnityEngine.Application.streamingAssetsPath + "/" + versionFileName;
            UDebug.Log("fileName=" + fileName);
            UDebug.Log("fileNameStream=" + fileNameStream);
            try {
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor) {
                    if (System.IO.File.Exists(fileNameStream)) {
                        System.IO.File.Copy(fileNameStream, fileName, true);
                    }
                } else {
                    CreateFile(UnityEngine.Application.persistentDataPath, ClientUpdate.versionFileName, apkVersionAsset.bytes);
                }
            } catch {
            }
        }
        txt = null;
        // Unload(true) also destroys assets loaded from the bundle, so txt must not be used
        // afterwards.
        apkVersionAsset.assetBundle.Unload(true);
        apkVersionAsset.Dispose();
    }

    /// <summary>
    /// 比较版本，大于返回1，小于返回-1, 等于返回0
    /// </summary>
    /// <param name="serverVer">服务器端版本号</param>
    /// <param name="localVer">本地版本号</param>
    public static int ParserVersion(string serverVer, string localVer) {
        // Parts are compared as integers, so "1.10" is greater than "1.9". A part that is not a
        // number makes int.Parse throw FormatException.
        String[] arrSerVer = serverVer.Split('.');
        String[] arrlocVer = localVer.Split('.');
        if (arrSerVer.Length != arrlocVer.Length) {
            UnityEngine.Debug.Log("ClientUpdate::ParserVersion, arrSerVer.Length != arrlocVer.Length, serverVer = " + serverVer + ", localVer = " + localVer);
            int length = Math.Max(arrSerVer.Length, arrlocVer.Length);
            // Insert(0, ".0", n) repeats ".0" n times, so only the shorter side is padded. For
            // example, "1.2" against "1.10.0" becomes "1.2.0" against "1.10.0"; the first parts
            // are equal, then 2 < 10, so the result is -1.
            return ParserVersion(serverVer + new StringBuilder().Insert(0, ".0", length - arrSerVer.Length), localVer + new StringBuilder().Insert(0, ".0", length - arrlocVer.Length));
        }

        int i = 0;
        for (i = 0; i < arrSerVer.Length; i++) {
            if (int.Parse(arrSerVer[i]) > int.Parse(arrlocVer[i])) {
                return 1;
            } else if (int.Parse(arrSerVer[i]) < int.Parse(arrlocVer[i])) {
                return -1;
            }
        }
        if (i == arrSerVer.Length) {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Removes only the files directly inside persistentDataPath/audio, logging each failure and
    /// leaving subfolders alone, then makes sure the folder exists.
    /// </summary>
    private static void deleteSoundFile() {
        string soundPath = UnityEngine.Application.persistentDataPath + "/audio";
        if (Directory.Exists(soundPath)) {
            string[] fileList = Directory.GetFiles(soundPath);
            foreach (string item in fileList) {
                try {
                    File.Delete(item);
                } catch (Exception e) {
                    OutLog2.Error(null, "deleteSoundFile ERROR2:" + e.Message);
                }
            }
        }
        if (!Directory.Exists(soundPath)) {
            try {
                Directory.CreateDirectory(soundPath);
            } catch (Exception ex) {
                OutLog2.Error(null, "create audio fail2:" + ex.Message);
            }
        }
    }
    /// <summary>
    /// 创建文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileName"></param>
    /// <param name="bytes"></param>
    private static bool CreateFile(string path, string fileName, byte[] bytes) {
        // path and fileName are joined with "/", and missing parent folders are created first.
        // Only IOException is caught; other exceptions still close the stream in finally and then
        // propagate. The method returns true only after the write and flush succeed.
        Stream stream = null;
        string fullPath = path + "/" + fileName;
        string dirStr = fullPath.Substring(0, fullPath.LastIndexOf("/"));
        bool isCreated = false;
        try {
            DirectoryInfo dirinfo = new DirectoryInfo(dirStr);
            if (!dirinfo.Exists) {
                dirinfo.Create();
            }
            FileInfo info = new FileInfo(fullPath);
            stream = new FileStream(info.FullName, FileMode.Create, FileAccess.Write);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            isCreated = true;
        } catch (IOException ex) {
            UDebug.LogError("写文件失败:" + ex.Message);
        } finally {
            if (stream != null) {
                stream.Close(); stream.Dispose();
            }
        }
        return isCreated;
    }
    private static string GetServerFilePath(string fileName, string suffix) {
        // Avoids a doubled slash. For example, serverURL "x/", file "version.assetbundle" and
        // suffix "7" give "x/StreamingAssets/version.assetbundle?7".
        if (serverURL.EndsWith("/")) {
            return serverURL + "StreamingAssets/" + fileName + "?" + suffix;
        } else {
            return serverURL + "/StreamingAssets/" + fileName + "?" + suffix;
        }
    }
    /// <summary>
    /// 获取文件列表信息
    /// </summary>
    /// <returns></returns>
    private static List<AssetFileDes> getAllFileDes(string text) {
        string[] texts = getLineString(text);
        List<AssetFileDes> resourList = new List<AssetFileDes>();
        // The list is read as groups of three lines: name, MD5, length. With 7 lines a warning is
        // logged, the loop covers i = 0 and 3, and the seventh line is dropped. A length line that
        // is not an integer makes int.Parse throw.
        if (texts.Length % 3 != 0) {
            UDebug.LogWarning("文件列表解析格式错误");
        }
        for (int i = 0; i < texts.Length - 2; i += 3) {
            AssetFileDes file = new AssetFileDes(texts[i], texts[i + 1], int.Parse(texts[i + 2]));
            resourList.Add(file);
        }
        return resourList;
    }
    /// <summary>
    /// 从加载的文件列表获得资源
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private static string[] getLineString(string str) {
        char[] seperators = { '\r', '\n' };
        string[] texts = str.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
        return texts;
    }
    /// <summary>
    /// 检查哪些文件需要重新下载
    /// </summary>
    /// <param name="text"></param>
    private static void checkDownloadFileList(string text) {
        // For each listed file, a name that resolves outside persistentDataPath is skipped, and a
        // sandbox file whose MD5 matches is skipped. A name known in currentAssetFiles is queued
        // only if its MD5 differs from that record, or on the Windows player when the name
        // contains "BinData". Any other name is always queued.
        List<AssetFileDes> fileList = getAllFileDes(text);
        string tempCacheStr = string.Empty;
        foreach (var item in fileList) {
            string curFilePath = UnityEngine.Application.persistentDataPath + "/" + item.fileName;
            if (!IsUnderDirectory(UnityEngine.Application.persistentDataPath, curFilePath)) {
                UDebug.LogWarning("文件列表路径无效:" + item.fileName);
                continue;
            }
            //计算沙盒文件的MD5
            if (System.IO.File.Exists(curFilePath)) {
                var tempHashStr = GetMD5HashFromFile(curFilePath);
                //服务器上文件的MD5和沙盒中的文件MD5相同，不需要下载
                if (item.md5.Equals(tempHashStr)) {
                    tempCacheStr += curFilePath;
                    tempCacheStr+=" \n";
                    continue;
                }
            }
            if (currentAssetFiles.ContainsKey(item.fileName)) {
                AssetFileDes file = currentAssetFiles[item.fileName];
                bool needReload = !item.md5.Equals(file.md5);
                if (needReload || (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer && item.fileName.Contains("BinData"))) {
                    downLoadList.Add(item);
                    totalSize += item.length;
                }
            } else {
                downLoadList.Add(item);
                totalSize += item.length;
            }
        }
    }
    private static bool IsUnderDirectory(string baseDir, string filePath) {
        // The trailing separator is trimmed and exactly one is re-added, so a base of "/d/app"
        // does not accept "/d/apple/x". Names such as "../x" resolve outside the base and fail.
        // The comparison is ordinal and case-sensitive.
        string root = Path.GetFullPath(baseDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(filePath);
        return full.StartsWith(root, StringComparison.Ordinal);
    }
    public static int NetWorkState=1;
    /// <summary>
    /// Returns 32 lowercase hex characters. Any failure, including a missing file, is rethrown as a
    /// plain Exception that carries only the original message.
    /// </summary>
    public static string GetMD5HashFromFile(string fileName) {
        try {
            FileStream file = new FileStream(fileName, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++) {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        } catch (Exception ex) {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
}
