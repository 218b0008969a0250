using System.Collections.Generic;
using UnityEngine;

public interface IPlay
{
    void Begin();
    /// <summary>
    /// Only a getter is exposed, so callers add handlers to this list instead of replacing it.
    /// </summary>
    List<EventDelegate> OnEnd { get; }
}
