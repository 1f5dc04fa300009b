// Stand-in for NGUI (UIProgressBar, UISlider, UIButton): a bar's value in 0..1 with Set; a button.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] protected float mValue = 1f;

    public float value { get { return mValue; } set { Set(value); } }

    /// <summary>Sets the value (clamped to 0..1).</summary>
    public void Set(float val)
    {
        mValue = Mathf.Clamp01(val);
    }
}

public class UISlider : UIProgressBar
{
}

public class UIButton : MonoBehaviour
{
}
