// Stand-in for NGUI (UIPanel): depth, alpha, clipping values, render queues and the draw calls of its widgets,
// plus the game's additions: fullscreen, and addUISort/removeUISort keeping the sort components on the panel.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, SoftClip = 2 }

    [SerializeField] int mDepth;
    [SerializeField] float mAlpha = 1f;
    public Clipping clipping = Clipping.None;
    /// <summary>Clip area: centre (x, y) and size (z, w).</summary>
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
    public Vector2 clipSoftness;
    public bool fullscreen;
    List<MonoBehaviour> mUISorts;

    public int depth { get { return mDepth; } set { mDepth = value; SetDirty(); } }
    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public bool hasClipping { get { return clipping == Clipping.SoftClip; } }

    /// <summary>The clip area as the draw calls get it: centre moved by clipOffset, and half the size.</summary>
    public Vector4 drawCallClipRange
    {
        get
        {
            return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y,
                baseClipRegion.z * 0.5f, baseClipRegion.w * 0.5f);
        }
    }

    /// <summary>The sort components (the game's UISortBehavior) registered on this panel.</summary>
    public List<MonoBehaviour> uiSorts { get { return mUISorts ??= new List<MonoBehaviour>(); } }

    public void addUISort(MonoBehaviour sort)
    {
        if (sort != null && !uiSorts.Contains(sort)) uiSorts.Add(sort);
    }

    public void removeUISort(MonoBehaviour sort) { uiSorts.Remove(sort); }

    protected virtual void OnEnable() { SetDirty(); }
    protected virtual void OnDisable() { SetDirty(); }

    static bool sDirty = true;
    static int sFrame = -1;
    internal static int sBuild;

    internal static void SetDirty() { sDirty = true; }

    /// <summary>
    /// Rebuilds the draw calls (at most once a frame unless something changed): live panels in depth order;
    /// a panel starts where the previous one ended (the first at 3000); each panel's drawn widgets
    /// in depth order, consecutive widgets with the same material sharing one draw call, each draw call one
    /// queue higher.
    /// </summary>
    internal static void UpdateDrawCalls()
    {
        if (!sDirty && sFrame == Time.frameCount) return;
        sDirty = false;
        sFrame = Time.frameCount;
        sBuild++;
        List<UIPanel> panels = Object.FindObjectsOfType<UIPanel>()
            .Where(p => p.enabled && p.gameObject.activeInHierarchy).OrderBy(p => p.mDepth).ToList();
        int rq = 3000;
        foreach (UIPanel p in panels)
        {
            int start = rq, count = 0;
            UIDrawCall dc = null;
            Material mat = null;
            IEnumerable<UIWidget> widgets = p.GetComponentsInChildren<UIWidget>()
                .Where(w => w.enabled && w.panel == p).OrderBy(w => w.depth);
            foreach (UIWidget w in widgets)
            {
                Material m = w.material;
                if (dc == null || m != mat)
                {
                    dc = new UIDrawCall { renderQueue = start + count };
                    count++;
                    mat = m;
                }
                w.mDrawCall = dc;
                w.mDrawCallBuild = sBuild;
            }
            rq = start + count;
        }
    }
}
