/*
 * Unity component whose Start method is empty, so attaching it has no effect.
 */
using UnityEngine;

public class JudgeStart : MonoBehaviour {
	void Start () {
    }
}
