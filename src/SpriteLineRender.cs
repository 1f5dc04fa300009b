/*
 * Draws a polyline out of NGUI sprites: each pair of consecutive points gets one sprite, added as
 * a child of this object, which is rotated along the segment, centred on its midpoint and
 * stretched to its length. Awake draws from NodeArray if it is set, otherwise from posArray. Reset
 * destroys the sprites and clears both arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteLineRender :MonoBehaviour{

	public UIAtlas atlas;
	[Space(10)]
	public string spriteName;
	public UIBasicSprite.Type spriteType;
	public Color color=Color.white;
	public int width=1;

	public int depth=3;

	[Space(10)]
	public Transform[] NodeArray;
	public Vector3[] posArray;

	private Vector3 pos1; // start position
	private Vector3 pos2; // end position

	private Vector3 dir;
	private float lineAngle; // sprite render angle
	private UISprite sprite;

	private List<UISprite> spriteList;

	private void Awake(){
		spriteList=new List<UISprite>();
		if(NodeArray!=null){
			DrawLine(NodeArray);
		}else if(posArray!=null){
			DrawLine(posArray);
		}
	}

	public void DrawLine(Transform[] tfArray)
	{
		// Fewer than two nodes draws nothing, and a segment with a null end is skipped without
		// breaking the rest of the line.
		if(tfArray.Length>=2)
		{
			for(int i=0;i<tfArray.Length-1;i++)
			{
				if(tfArray[i]!=null&&tfArray[i+1]!=null)
				{
					DrawLine(tfArray[i],tfArray[i+1]);
				}
			}			
		}
	}

	public void DrawLine(Vector3[] posArray)
	{
		if(posArray.Length>=2)
		{
            for (int i = 0; i < posArray.Length-1; i++)
            {
				DrawLine(posArray[i],posArray[i+1]);
            }
		}
	}

	private void DrawLine(Transform tf1,Transform tf2)
	{

		// Local positions are used as-is in this object's local space, so the line only matches
		// the nodes when they share this object's coordinate frame.
		pos1=tf1.localPosition;
		pos2=tf2.localPosition;

		DrawLine(pos1,pos2);
	}

	private void DrawLine(Vector3 _pos1,Vector3 _pos2){
		dir = (_pos2 - _pos1).normalized;
		
		// For a segment pointing right, dir is (1,0) and atan2 gives 0, so lineAngle is 90. The z
		// rotation below is then 270, which turns the sprite's vertical axis, its height, to point
		// along +x.
		lineAngle = 90f -  Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg;
		
		Debug.Log(dir);
		
		Debug.Log(lineAngle);

		
		sprite = NGUITools.AddChild<UISprite>(gameObject);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		sprite.depth = depth;
		sprite.type=spriteType;
		sprite.color = color;
		spriteList.Add(sprite);
		
		sprite.transform.localRotation = Quaternion.Euler(new Vector3(0,0,360-lineAngle));

		float x = (_pos1.x + _pos2.x) / 2;
		float y = (_pos1.y + _pos2.y) / 2;
		sprite.transform.localPosition = new Vector3(x,y,0f);

		// The height is the segment length plus width, so neighbouring segments overlap at the
		// joints; for example, (0,0) to (3,4) with width 2 gives a height of 7.
		sprite.height = Mathf.RoundToInt(Mathf.Sqrt(Mathf.Pow(_pos1.y - _pos2.y, 2) + Mathf.Pow(_pos1.x - _pos2.x, 2))+width);
		sprite.width = width;
	}

	public void Reset()
	{
		for(int i=0;i<spriteList.Count;i++)
		{
			GameObject.Destroy(spriteList[i].gameObject);
		}
		spriteList.Clear();

		posArray=null;
		NodeArray=null;
	}

	private void OnDestroy(){
		spriteList.Clear();
		spriteList=null;
	}
}
