// Stand-in for NGUI (SpringPanel): its OnFinished delegate type, which the game's DelegateFactory makes for scripts.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
}
