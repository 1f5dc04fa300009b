/*
 * Scrolls the renderer's material texture offset every frame by speedUV per second, which makes
 * the texture appear to move.
 */
using UnityEngine;

public class UVAniTexture : MonoBehaviour

{
    public Vector2 speedUV;

    float x;
    float y;
    private Material mat;
    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (mat == null) return;
        Vector2 temp=mat.mainTextureOffset ;
        temp.x += speedUV.x * Time.deltaTime;
        temp.y += speedUV.y * Time.deltaTime;
        // Each axis is pulled back by one whole texture repeat once it passes ±1, so the offset
        // stays bounded while the tiling looks the same.
        if(temp.x>1)
        {
            temp.x--;
        }
        if(temp.x<-1)
        {
            temp.x++;
        }
        if(temp.y>1)
        {
            temp.y--;
        }
        if(temp.y<-1)
        {
            temp.y++;
        }
        mat.mainTextureOffset = temp;
    }
}

/* 
 UVAniTexture 控制纹理uv变化 实现uv动画
 */
