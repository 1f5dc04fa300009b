// Stand-in for NGUI (UIRoot): the UI's design size (manualWidth x manualHeight, fitted by width and/or height to
// the screen's aspect) and the root's scale of 2 / activeHeight, as NGUI sets it every frame.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public bool fitWidth = false;
    public bool fitHeight = true;

    /// <summary>The UI height in virtual pixels that the screen shows.</summary>
    public int activeHeight
    {
        get
        {
            Vector2 screen = NGUITools.screenSize;
            if (screen.x <= 0f || screen.y <= 0f) return manualHeight;
            float aspect = screen.x / screen.y;
            float design = manualWidth / (float)manualHeight;
            if (fitWidth && fitHeight) return aspect > design ? manualHeight : Mathf.RoundToInt(manualWidth / aspect);
            if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
            if (fitHeight) return manualHeight;
            return aspect > design ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
        }
    }

    protected virtual void Update()
    {
        float size = 2f / activeHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}
