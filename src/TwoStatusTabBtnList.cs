/*
 * Keeps one button of tabButtonList down. Setting CurrentBtn marks the new button down but does
 * not release the old one, so SetCurrentDownButton releases the old one first. Awake and Start
 * default to the first button.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwoStatusTabBtnList : MonoBehaviour
{
    public List<TwoStatusTabBtn> tabButtonList = new List<TwoStatusTabBtn>();
    public bool IsAutoResetToFirstPage = true;

    private TwoStatusTabBtn m_theCurrentBtn;
    public TwoStatusTabBtn CurrentBtn
    {
        get { return m_theCurrentBtn; }
        set
        {
            m_theCurrentBtn = value;
            // Assigning null throws NullReferenceException here.
            m_theCurrentBtn.IsDown = true;
        }
    }

    void Awake()
    {
        if (tabButtonList.Count > 0)
        {
            CurrentBtn = tabButtonList[0];
        }
    }

    void Start()
    {
        if (tabButtonList.Count > 0 && CurrentBtn == null)
        {
            CurrentBtn = tabButtonList[0];
        }

        if (IsAutoResetToFirstPage)
        {
            SetCurrentDownButton(CurrentBtn);
        }
    }

    public void SetCurrentDownButton(TwoStatusTabBtn btn)
    {
        if (CurrentBtn == null && tabButtonList.Count > 0)
        {
            CurrentBtn = tabButtonList[0];
        }

        if (CurrentBtn == null)
        {
            return;
        }
        // When btn is already current and active, it is released and then marked down again, which
        // refreshes its visuals.
        if (CurrentBtn.gameObject.activeSelf || btn.name != CurrentBtn.name)
        {
            CurrentBtn.IsDown = false;
            CurrentBtn = btn;
        }
    }

    public void SetCurrentDownButton(int gridId)
    {
        if (CurrentBtn == null && tabButtonList.Count > 0)
        {
            CurrentBtn = tabButtonList[0];
        }

        if (CurrentBtn == null)
        {
            return;
        }
        // Indices at or past Count are ignored; a negative gridId throws
        // ArgumentOutOfRangeException.
        if (gridId < tabButtonList.Count)
        {
            if (tabButtonList[gridId] == CurrentBtn)
            {
                return;
            }

            CurrentBtn.IsDown = false;
            CurrentBtn = tabButtonList[gridId];
        }
    }

    public int GetCurrentDownButtonIndex()
    {
        if (tabButtonList != null)
        {
            for (int i = 0; i < tabButtonList.Count; i++)
            {
                if (tabButtonList[i].IsDown)
                {
                    return i;
                }
            }
        }

        // A result of 0 also means that no button is down.
        return 0;
    }
}
