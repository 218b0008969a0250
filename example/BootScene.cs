// The host's part: the boot scene's objects, at the paths the scripts look up.
using System;
using UnityEngine;

public static class BootScene
{
    /// <summary>
    /// Builds the boot scene and returns its root, the object that AppStart goes on.
    /// </summary>
    public static GameObject Create()
    {
        GameObject root = new GameObject("boot");
        Add(root.transform, "uiroot/camera_ui", typeof(Camera));
        Transform ui = Add(root.transform, "uiroot/camera_ui/default_ui").transform;
        foreach (string path in new string[] { "loading/lblInfo", "loading/lblLeft", "loading/lblRight", "confirm/lblConfirm",
            "loading/topleft/btnVersion/lblCurrVersion", "loading/topleft/btnVersion/lblNewVersion", "btnVersion2/lblVersion", "HelperView/MyInfo/lblMyInfo" }) {
            Add(ui, path, typeof(UILabel));
        }
        foreach (string path in new string[] { "loading/loading_fgcontain/loading_fg_1", "loading/loading_fgcontain/loading_fg_2",
            "background/TopLeft/imgLight1", "background/TopLeft/imgLight2", "background/TopRight/imgLight3", "background/TopLeft/imgLight4",
            "background/BottomLeft/imgLight5", "background/BottomRight/imgLight6", "background/BottomRight/imgLight7",
            "background/background_img", "background/background_img_tcs" }) {
            Add(ui, path);
        }
        foreach (string path in new string[] { "HelperView/HomePage/BtnClear/imgSelectClear", "HelperView/HomePage/BtnInfo/imgSelectInfo", "HelperView/HomePage/BtnLog/imgSelectLog" }) {
            Add(ui, path, typeof(UISprite));
        }
        ui.Find("loading/lblInfo").GetComponent<UILabel>().text = "正在检查更新";
        AddButton(ui, "confirm/btnOk", "确定");
        AddButton(ui, "loading/topleft/btnVersion", null);
        AddButton(ui, "btnVersion2", null);
        AddButton(ui, "loading/btnDownload", "下载");
        AddButton(ui, "HelperView/BtnSure", "确定");
        AddButton(ui, "HelperView/MyInfo/BtnCopy", "复制");
        AddButton(ui, "HelperView/HomePage/BtnClear", "清除缓存");
        AddButton(ui, "HelperView/HomePage/BtnInfo", "个人信息");
        AddButton(ui, "HelperView/HomePage/BtnLog", "本地日志");
        ui.Find("confirm").gameObject.SetActive(false);
        ui.Find("HelperView").gameObject.SetActive(false);
        return root;
    }

    /// <summary>
    /// Adds the object at path below parent, making the objects on the way, with the given components.
    /// </summary>
    private static GameObject Add(Transform parent, string path, params Type[] components)
    {
        foreach (string name in path.Split('/')) {
            Transform child = parent.Find(name);
            if (child == null) {
                child = new GameObject(name).transform;
                child.parent = parent;
            }
            parent = child;
        }
        foreach (Type type in components) {
            parent.gameObject.AddComponent(type);
        }
        return parent.gameObject;
    }

    /// <summary>
    /// A button, with its text as a child label when it has one.
    /// </summary>
    private static void AddButton(Transform ui, string path, string text)
    {
        if (text != null) {
            Add(ui, path + "/lblText", typeof(UILabel)).GetComponent<UILabel>().text = text;
        }
        Add(ui, path, typeof(Button));
    }
}
