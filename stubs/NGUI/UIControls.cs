// Stand-in for NGUI (UIProgressBar, UISlider, UIButton): a bar's value in 0..1 with Set and its onChange
// callbacks; a button's enabled state and its onClick callbacks, run by the OnClick message (sent by UICamera).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] protected float mValue = 1f;
    List<EventDelegate> mOnChange;

    public List<EventDelegate> onChange { get { return mOnChange ??= new List<EventDelegate>(); } }

    public float value { get { return mValue; } set { Set(value); } }

    /// <summary>Sets the value (clamped to 0..1); when it changed and notify is true, runs onChange.</summary>
    public void Set(float val, bool notify = true)
    {
        val = Mathf.Clamp01(val);
        if (mValue == val) return;
        mValue = val;
        if (notify) EventDelegate.Execute(mOnChange);
    }
}

public class UISlider : UIProgressBar
{
}

public class UIButton : MonoBehaviour
{
    [SerializeField] string mNormalSprite;
    List<EventDelegate> mOnClick;

    public List<EventDelegate> onClick { get { return mOnClick ??= new List<EventDelegate>(); } }

    /// <summary>A button is enabled while the component is enabled and its collider (if any) is on.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            else enabled = value;
        }
    }

    /// <summary>The sprite name shown when idle; setting it also sets the button's sprite.</summary>
    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = value;
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(mOnClick);
    }
}
