// Stand-in for NGUI (UICamera): the UI event camera. Input is not rebuilt: the event messages (OnClick, OnPress,
// OnDrag...) are sent by the host or tests; this keeps the selected object and the main UI camera.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> sList = new List<UICamera>();

    static UICamera()
    {
        PlayerLoop.Resetting += () => { sList.Clear(); selectedObject = null; };
    }

    /// <summary>The object that last received a press (set by whoever sends the events).</summary>
    public static GameObject selectedObject;

    /// <summary>The Camera of the first enabled UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera uc in sList)
            {
                if (uc == null || !uc.enabled || !uc.gameObject.activeInHierarchy) continue;
                Camera cam = uc.GetComponent<Camera>();
                if (cam != null) return cam;
            }
            return null;
        }
    }

    protected virtual void OnEnable() { if (!sList.Contains(this)) sList.Add(this); }
    protected virtual void OnDisable() { sList.Remove(this); }
}
