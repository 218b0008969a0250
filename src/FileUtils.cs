/*
 * Helpers for files and values. They choose between the sandbox and the packaged bundle location,
 * derive dependency file names, split line lists, read and write files, and convert text to a
 * requested primitive type. GetValue is what ClientUpdate.UpdateCdnUrl uses to turn XML text into
 * UrlCfg property values. A null result there leaves the property untouched, and a parse error
 * propagates out of it.
 */
using System.IO;
using System;
using System.Globalization;
using UnityEngine;
public class FileUtils {
    /// <summary>
    /// 获取AssetBundle包的来源地址
    /// 如果沙盒中有资源包，则来源于沙盒
    /// </summary>
    /// <returns></returns>
    public static String GetAssetBundlePath(String fileName) {
        // Returns the folder URL, not the file URL, so the caller appends fileName. The sandbox
        // copy wins whenever it exists.
        if (File.Exists(Application.persistentDataPath + "/StreamingAssets/" + fileName)) {
            return "file:///" + Application.persistentDataPath + "/StreamingAssets/";
        } else {
            if (Application.platform == RuntimePlatform.Android)
                return Application.streamingAssetsPath + "/";
            return "file:///" + Application.streamingAssetsPath + "/";
        }
    }
    /// <summary>
    /// 获取assetbundle依赖文件名
    /// </summary>
    public static string GetAssetBundleDependFileName(string fileName) {
        // For example, "ui.assetbundle" gives "ui_dep.assetbundle". Only the first two
        // dot-separated parts are used, so "a.b.c" gives "a_dep.b", and a name without a dot
        // throws IndexOutOfRangeException.
        char[] seperators = { '.' };
        String[] parts = fileName.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
        return parts[0] + "_dep." + parts[1];
    }
    /// <summary>
    /// 获取依赖文件列表
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static String[] GetDependFileList(TextAsset text) {
        char[] spls = { '\r', '\n' };
        return text.text.Split(spls, StringSplitOptions.RemoveEmptyEntries);
    }
    /// <summary>
    /// 创建文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="bytes"></param>
    public static bool CreateFile(String path, String fileName, byte[] bytes) {
        Stream stream = null;
        // No separator is inserted, so path must already end with "/". Unlike
        // ClientUpdate.CreateFile, every exception is caught, logged and turned into a false
        // result.
        String fullPath = path + fileName;
        String dirStr = fullPath.Substring(0, fullPath.LastIndexOf("/"));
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
        } catch (Exception ex) {
            Debug.LogError("CreateFile ERROR:" + ex.Message);
        } finally {
            if (stream != null) { stream.Close(); stream.Dispose(); }
        }
        return isCreated;
    }
    /// <summary>
    /// 获取文件目录名
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string GetDirectoryName(string fileName) {
        // For example, "a/b/c.txt" gives "a/b". A name with no '/' makes Substring throw
        // ArgumentOutOfRangeException.
        return fileName.Substring(0, fileName.LastIndexOf('/'));
    }
    /// <summary>
    /// 加载本地文件
    /// </summary>
    /// <param name="fileName"></param>
    public static string LoadFile(string fileName) {
        // A missing file yields an empty string rather than null.
        if (File.Exists(fileName)) {
            using (StreamReader sr = File.OpenText(fileName)) {
                return sr.ReadToEnd();
            }
        }
        return String.Empty;
    }

    /// <summary>
    /// 转换服务器返回的字符串为对应的类型
    /// </summary>
    /// <param name="value"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static object GetValue(string value, Type type) {
        if (type == null) {
            return null;
        } else if (type == typeof(string)) {
            return value;
        } else if (type == typeof(int)) {
            // Most integer types pass through double and Convert, which rounds half to even, so
            // "2.5" gives 2 and "3.7" gives 4. Values out of range throw OverflowException.
            return Convert.ToInt32(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(float)) {
            return float.Parse(value, CultureInfo.InvariantCulture);
        } else if (type == typeof(byte)) {
            return Convert.ToByte(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(sbyte)) {
            return Convert.ToSByte(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(uint)) {
            return Convert.ToUInt32(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(short)) {
            return Convert.ToInt16(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(long)) {
            // long and ulong go through decimal, which keeps digits beyond double's precision and
            // accepts exponents and thousands separators, so "1,000" gives 1000.
            return Convert.ToInt64(decimal.Parse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture));
        } else if (type == typeof(ushort)) {
            return Convert.ToUInt16(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        } else if (type == typeof(ulong)) {
            return Convert.ToUInt64(decimal.Parse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture));
        } else if (type == typeof(double)) {
            return double.Parse(value, CultureInfo.InvariantCulture);
        } else if (type == typeof(bool)) {
            // "0" and "1" map to false and true. Anything else goes to bool.Parse, which accepts
            // "true" or "false" in any case and throws FormatException otherwise.
            if (value == "0") {
                return false;
            } else if (value == "1") {
                return true;
            } else {
                return bool.Parse(value);
            }
        } else if (type.BaseType == typeof(Enum)) {
            // The result has the enum's underlying integral type, not the enum type itself.
            return GetValue(value, Enum.GetUnderlyingType(type));
        }
        // Types with no branch, such as decimal or char, yield null, so UpdateCdnUrl skips those
        // properties.
        return null;
    }
}
