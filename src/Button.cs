/*
 * Relays an OnClick message sent to its object to the onClick delegate, passing that object. When
 * no label is assigned, Awake takes the first UILabel found on the object or beneath it, inactive
 * ones included.
 */
using UnityEngine;

/// <summary>
/// 按钮：点击（OnClick消息）时回调onClick
/// </summary>
public class Button : MonoBehaviour
{
    public TwoStatusTabBtn.VoidDelegate onClick;    // 点击后，响应的外部代码
    public UILabel label;                           // 按钮文字，不指定时取子节点中的第一个

    void Awake()
    {
        if (label == null)
        {
            UILabel[] labels = GetComponentsInChildren<UILabel>(true);
            if (labels.Length > 0)
            {
                label = labels[0];
            }
        }
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
