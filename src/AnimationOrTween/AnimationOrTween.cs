/*
 * Enumerations for animation or tween playback: direction, whether to disable an object after
 * playing, whether to enable it first, and which input event triggers it. In Direction and
 * DisableCondition, -1 means reverse, 1 forward and 0 neither.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    };

    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    };

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
    };

    public enum Trigger
    {
        None = 0,
        OnClick = 1,
        OnHover = 2,
        OnPress = 3,
        OnHoverTrue = 4,
        OnHoverFalse = 5,
        OnPressTrue = 6,
        OnPressFalse = 7,
        OnActivate = 8,
        OnActivateTrue = 9,
        OnActivateFalse = 10,
        OnDoubleClick = 11,
        OnSelect = 12,
        OnSelectTrue = 13,
        OnSelectFalse = 14,
    };
}
