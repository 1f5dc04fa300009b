// Stand-in for NGUI (UIGrid): lays its active children out in cells (left to right and downward),
// maxPerLine to a line, on Start, when repositionNow is set, or on Reposition().
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;
    public bool hideInactive = true;
    public bool repositionNow = false;
    public OnReposition onReposition;

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        Transform t = transform;
        int i = 0;
        for (int c = 0; c < t.childCount; c++)
        {
            Transform child = t.GetChild(c);
            if (hideInactive && !child.gameObject.activeSelf) continue;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int pos = maxPerLine > 0 ? i % maxPerLine : i;
            float z = child.localPosition.z;
            child.localPosition = new Vector3(cellWidth * pos, -cellHeight * line, z);
            i++;
        }
        if (onReposition != null) onReposition();
    }
}
