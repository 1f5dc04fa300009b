// Stand-in for NGUI (UITexture): a widget showing a texture, with its uvRect, material and shader, and the game's
// addition SwitchMaterial (false puts the grey shader on the material, true puts the original shader back).
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Shader mShader;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    Shader mNormalShader;

    public Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set { mTexture = value; MarkAsChanged(); }
    }

    /// <summary>The material's shader when there is a material, else the texture's own shader.</summary>
    public Shader shader
    {
        get
        {
            if (mMat != null) return mMat.shader;
            if (mShader == null) mShader = Shader.Find("Unlit/Transparent Colored");
            return mShader;
        }
        set { mShader = value; MarkAsChanged(); }
    }

    public Rect uvRect { get { return mRect; } set { mRect = value; MarkAsChanged(); } }

    public void SwitchMaterial(bool normal)
    {
        Material m = material;
        if (m == null) return;
        if (!normal)
        {
            if (mNormalShader == null) mNormalShader = m.shader;
            m.shader = Shader.Find("Unlit/Gray Transparent Colored");
        }
        else if (mNormalShader != null)
        {
            m.shader = mNormalShader;
            mNormalShader = null;
        }
        MarkAsChanged();
    }
}
