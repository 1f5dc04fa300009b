// Stand-in for NGUI (UIBasicSprite, UISprite, UIAtlas, UILabel): sprite and label widgets holding their state,
// with the game's addition UISprite.SetEnabled (false shows the sprite greyed out, true restores it).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple }

    [SerializeField] protected Type mType = Type.Simple;

    public Type type { get { return mType; } set { mType = value; MarkAsChanged(); } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] bool mGray;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; MarkAsChanged(); } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }

    /// <summary>A sprite takes its material from its atlas.</summary>
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } }

    /// <summary>True while SetEnabled(false) has the sprite drawn grey.</summary>
    public bool isGray { get { return mGray; } }

    public void SetEnabled(bool enabled)
    {
        mGray = !enabled;
        MarkAsChanged();
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
}
