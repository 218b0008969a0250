/*
 * A tab button with a down state and an up state. Awake finds the TwoStatusTabBtnList on the
 * parent and picks the two backgrounds, either from the inspector or from child UISprites. A click
 * asks the list to make this button current, then calls onClick. SetIsDown shows the down visuals
 * and hides the up ones, or the reverse.
 */
using UnityEngine;

public class TwoStatusTabBtn : MonoBehaviour
{
    private GameObject m_bgDown;        // 如果不想由程序自动指定，自己在代码中定死，就可以了
    private GameObject m_bgUp;

    public GameObject BGDown;           // UI设计师提供的各状态的底纹
    public GameObject BGUp;
    public UILabel m_lblName;           // 页签的名称

    public GameObject TextFG;           // 页签文字前景
    public GameObject TextBG;           //          背景

	private bool m_isDown = false;

    public TwoStatusTabBtnList twoStatusTabBtnList;     // 持有当前btn的列表对象
    public VoidDelegate onClick;			            // 按页签后，响应的外部代码

	public bool IsDown
    {
        get { return m_isDown; }
        set { m_isDown = value; SetIsDown(value); }
    }

    void Awake()
    {
        twoStatusTabBtnList = transform.parent.GetComponent<TwoStatusTabBtnList>();

        // Inactive sprites are included. If the backgrounds are not assigned, the second sprite
        // becomes the down background and the first becomes the up one. With too few sprites this
        // throws IndexOutOfRangeException.
        UISprite[] spList = transform.GetComponentsInChildren<UISprite>(true);
        if (BGDown != null)
        {
            m_bgDown = BGDown;
        }
        else
        {
            m_bgDown = spList[1].gameObject;
        }

        if (BGUp != null)
        {
            m_bgUp = BGUp;
        }
        else
        {
            m_bgUp = spList[0].gameObject;
        }
    }

    void OnClick()
    {
        twoStatusTabBtnList.SetCurrentDownButton(this);
        if (onClick != null)
        {
            onClick(gameObject);
        }     
    }

    public void SetIsDown(bool isDown)
    {
        if (m_bgDown)
        {
            m_bgDown.SetActive(isDown);
        }
        if (m_bgUp)
        {
            m_bgUp.SetActive(!isDown);
        }

        if (TextFG)
        {
            TextFG.SetActive(isDown);
        }
        if (TextBG)
        {
            TextBG.SetActive(!isDown);
        }

        // When a foreground text object exists, the name label is hidden while down and shown
        // while up.
        if (TextFG && m_lblName)
        {
            m_lblName.gameObject.SetActive(!isDown);
        }
    }

    public void SetName(string name)
    {
        if (m_lblName)
        {
            m_lblName.text = name;
        }
    }

    public delegate void VoidDelegate(GameObject go);
}
