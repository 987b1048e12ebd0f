using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toast tips and the modal confirm box.
/// </summary>
public static class TipsUtils
{
    public static void ShowTips(string content)
    {
        TipsManager.Show(content);
    }

    /// <summary>
    /// Opens a box "ConfirmPanel" under "UI" with the message ("Text") and the buttons "OkButton" and
    /// "CancelButton"; either button closes the box and then calls its handler. showCancel false
    /// leaves only OK (a notice).
    /// </summary>
    public static void ShowConifrmPanel(string content, Action okHandle, Action cancelHandle, bool showCancel = true)
    {
        GameObject box = new GameObject("ConfirmPanel");
        GameObject ui = GameObject.Find("UI");
        if (ui != null)
        {
            box.transform.SetParent(ui.transform, false);
        }
        Text text = AddChild(box, "Text").AddComponent<Text>();
        text.text = content;
        Button okButton = AddButton(box, "OkButton", "确定", okHandle);
        Button cancelButton = AddButton(box, "CancelButton", "取消", cancelHandle);
        cancelButton.gameObject.SetActive(showCancel);
    }

    static GameObject AddChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Button AddButton(GameObject box, string name, string label, Action handle)
    {
        GameObject go = AddChild(box, name);
        Button button = go.AddComponent<Button>();
        AddChild(go, "Text").AddComponent<Text>().text = label;
        button.onClick.AddListener(() =>
        {
            UnityEngine.Object.Destroy(box);
            if (handle != null)
            {
                handle();
            }
        });
        return button;
    }
}
