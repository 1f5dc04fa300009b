// Stand-in for NGUI (UIRect, UIWidget, UIDrawCall): widgets hold their colour, size and depth; draw calls are
// assigned by UIPanel (widgets of a panel grouped by depth and material, each group one render queue).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIDrawCall
{
    public int renderQueue;
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Material mMat;
    internal UIDrawCall mDrawCall;
    internal int mDrawCallBuild;

    public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; MarkAsChanged(); } }
    public int width { get { return mWidth; } set { mWidth = value; MarkAsChanged(); } }
    public int height { get { return mHeight; } set { mHeight = value; MarkAsChanged(); } }
    public int depth { get { return mDepth; } set { mDepth = value; MarkAsChanged(); } }
    public virtual Material material { get { return mMat; } set { mMat = value; MarkAsChanged(); } }

    /// <summary>The nearest UIPanel on this object or above it.</summary>
    public UIPanel panel
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIPanel p = t.GetComponent<UIPanel>();
                if (p != null) return p;
            }
            return null;
        }
    }

    /// <summary>The draw call this widget is in, or null while it is not drawn (inactive, disabled, no panel).</summary>
    public UIDrawCall drawCall
    {
        get
        {
            UIPanel.UpdateDrawCalls();
            return mDrawCallBuild == UIPanel.sBuild ? mDrawCall : null;
        }
    }

    public void MarkAsChanged() { UIPanel.SetDirty(); }

    protected virtual void OnEnable() { UIPanel.SetDirty(); }
    protected virtual void OnDisable() { UIPanel.SetDirty(); }
}
