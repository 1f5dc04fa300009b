/*
 * Starts the game by running the ResManager singleton from this component's Start, and exposes a
 * static Script field for other code.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Scorpio;

public class Launch : MonoBehaviour
{
    public GameObject obj;

    private void Start()
    {
        Singleton<ResManager>.Instance.Run();
    }


    private object Print(object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            Debug.Log(args[i].ToString());
        }
        return null;
    }

    public static Script Script;
}
