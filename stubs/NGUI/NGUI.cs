// Stand-in for the NGUI widgets (not NGUI): only what the project uses.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
}

public class EventDelegate
{
}

public static class NGUITools
{
    public static void SetActive(Component widget, bool state)
    {
        widget.gameObject.SetActive(state);
    }
}
