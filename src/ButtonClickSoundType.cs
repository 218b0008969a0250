using UnityEngine;

/// <summary>
/// None is 0, so an unset field plays no sound.
/// </summary>
public enum ButtonClickSoundType
{
    /// <summary>
    /// 无声效
    /// </summary>
    None,
    /// <summary>
    /// 弱
    /// </summary>
    Weak,
    /// <summary>
    /// 中
    /// </summary>
    Middle,
    /// <summary>
    /// 强
    /// </summary>
    Strong,
    /// <summary>
    /// 打开
    /// </summary>
    Open,
    /// <summary>
    /// 关闭
    /// </summary>
    Close
}
