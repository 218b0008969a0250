/*
 * Declares UpdateFinish, a parameterless callback that returns nothing.
 */
using UnityEngine;

public delegate void UpdateFinish();
