// Stand-in for the game's code library: AppStart adds Main once the library is loaded.
using UnityEngine;

public class Main : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Main started: the game's code is running");
    }
}
