/*
 * Scrolls the uvRect origin of the UITexture on this object by speedUV per second, keeping its
 * width and height.
 */
using UnityEngine;

public class UVAniUITexture : MonoBehaviour
{
    public Vector2 speedUV;

    float x;
    float y;
    private UITexture tex;
    // Use this for initialization
    void Start()
    {
        tex = transform.GetComponent<UITexture>();
    }

    // Update is called once per frame
    void Update()
    {
        x = tex.uvRect.x + speedUV.x * Time.deltaTime;
        y = tex.uvRect.y + speedUV.y * Time.deltaTime;
        // Uses the same ±1 wrap as the renderer version, one step per frame, so the origin stays
        // small while the image shifts by whole tiles.
        if(x>1)
        {
            x--;
        }
        if(x<-1)
        {
            x++;
        }
        if(y>1)
        {
            y--;
        }
        if(y<-1)
        {
            y++;
        }
        tex.uvRect = new Rect(x, y, tex.uvRect.width, tex.uvRect.height);
    }
}
/* 
 UVAniUITexture 控制UITexture的uv变化 实现uv动画
 */
