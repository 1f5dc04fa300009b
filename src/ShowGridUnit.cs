/*
 * Editor aids for the world map. OnGUI traces one grid cell's outline in the scene view. A
 * context-menu action reads the WorldMap JSON and places an active copy of the hidden "Cube" child
 * at each island or landmark point it lists.
 */
using UnityEngine;
using System;
using SimpleJson;


/// <summary>
/// Lets OnGUI and the context-menu action run in the editor without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class ShowGridUnit : MonoBehaviour {

	private Transform cubeTsf;


	// Use this for initialization
	void Start () {

	}
	
	void OnGUI(){
		// Draws a GRID_SIZE square on the y = 0 plane, with one corner at the world origin.
		Debug.DrawLine(Vector3.zero, new Vector3(MapConfig.GRID_SIZE, 0, 0));
		Debug.DrawLine(Vector3.zero, new Vector3(0, 0, MapConfig.GRID_SIZE));
		Debug.DrawLine(new Vector3(0, 0, MapConfig.GRID_SIZE),new Vector3(MapConfig.GRID_SIZE, 0, MapConfig.GRID_SIZE));
		Debug.DrawLine(new Vector3(MapConfig.GRID_SIZE, 0, 0),new Vector3(MapConfig.GRID_SIZE, 0, MapConfig.GRID_SIZE));
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Runs from the component's context menu in the inspector.
	/// </summary>
	[ContextMenu("Execute")]
	void loadWorldMapMapJson(){

		// The Cube child serves only as a template, so it is hidden while its copies are shown.
		cubeTsf = transform.Find("Cube");
		cubeTsf.gameObject.SetActive(false);
		TextAsset textAsset = Resources.Load("StaticData/WorldMap", typeof(TextAsset)) as TextAsset;
		// Each element of the top-level array is one map section holding its own point lists.
		JsonArray objs= GameData.StrToJsonArray(textAsset.text);

		for( int i=0; i<objs.Count ;i++)
		{
			JsonObject obj = objs[i] as JsonObject;

			//玩家海岛
			GameObject child;
			// Each point kind has a count key N and point keys suffixed 1..N. Each point key holds
			// an [x, y] array, placed at (x / PIXEL_SCALE, 0, y / PIXEL_SCALE).
			int playerIslandNum = Convert.ToInt32(obj.TryGet("playerIslandNum"));
			for(int j=1; j<=playerIslandNum; j++){
				JsonArray playerPoint = (JsonArray)obj.TryGet("playerPoint"+j);
				float playerPoint_x = float.Parse(playerPoint[0].ToString());
				float playerPoint_y = float.Parse(playerPoint[1].ToString());

				// Copies are parented under this object and nothing is removed first, so each run
				// adds another full set.
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(playerPoint_x/MapConfig.PIXEL_SCALE,0f,playerPoint_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//资源海岛
			int resouceIslandNum = Convert.ToInt32(obj.TryGet("resouceIslandNum"));
			for(int j=1; j<=resouceIslandNum; j++){
				JsonArray resoucePoint = (JsonArray)obj.TryGet("resoucePoint"+j);
				float resoucePoint_x = float.Parse(resoucePoint[0].ToString());
				float resoucePoint_y = float.Parse(resoucePoint[1].ToString());

				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(resoucePoint_x/MapConfig.PIXEL_SCALE,0f,resoucePoint_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//商船海岛
			int shipIslandNum = Convert.ToInt32(obj.TryGet("shipIslandNum"));
			// The count key is shipIslandNum, but the point keys use the shipIslandPoint prefix.
			for(int j=1; j<=shipIslandNum; j++){
				JsonArray shipPoint = (JsonArray)obj.TryGet("shipIslandPoint"+j);
				float shipPoint_x = float.Parse(shipPoint[0].ToString());
				float shipPoint_y = float.Parse(shipPoint[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(shipPoint_x/MapConfig.PIXEL_SCALE,0f,shipPoint_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//工会BOSS海岛
			int guildIslandNum = Convert.ToInt32(obj.TryGet("guildIslandNum"));
			for(int j=1; j<=guildIslandNum; j++){
				// Point keys here use the guildBosPoint prefix.
				JsonArray guildBosPoint = (JsonArray)obj.TryGet("guildBosPoint"+j);
				float guildBosPoint_x = float.Parse(guildBosPoint[0].ToString());
				float guildBosPoint_y = float.Parse(guildBosPoint[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(guildBosPoint_x/MapConfig.PIXEL_SCALE,0f,guildBosPoint_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//珍珠海岛
			int pearlIslandNum = Convert.ToInt32(obj.TryGet("pearlIslandNum"));
			for(int j=1; j<=pearlIslandNum; j++){
				JsonArray pearlIslandPoint = (JsonArray)obj.TryGet("pearlIslandPoint"+j);
				float pearlIslandPoint_x = float.Parse(pearlIslandPoint[0].ToString());
				float pearlIslandPoint_y = float.Parse(pearlIslandPoint[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(pearlIslandPoint_x/MapConfig.PIXEL_SCALE,0f,pearlIslandPoint_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//中央领地
			int centerKingdomNum = 1;
			for(int j=1; j<=centerKingdomNum; j++){
				JsonArray center = (JsonArray)obj.TryGet("centerKingdom"+j);
				float center_x = float.Parse(center[0].ToString());
				float center_y = float.Parse(center[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(center_x/MapConfig.PIXEL_SCALE,0f,center_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//Boss海岛
			int bossIslandNum = Convert.ToInt32(obj.TryGet("bossIslandNum"));
			for(int j=1; j<=bossIslandNum; j++){
				JsonArray boss = (JsonArray)obj.TryGet("boss"+j);
				float boss_x = float.Parse(boss[0].ToString());
				float boss_y = float.Parse(boss[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(boss_x/MapConfig.PIXEL_SCALE,0f,boss_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}

			//卫城海岛
			int acropolisNum = Convert.ToInt32(obj.TryGet("acropolisIslandNum"));
			// The count comes from acropolisIslandNum, and the point keys use the acropolisPoint
			// prefix.
			for(int j=1; j<=acropolisNum; j++){
				JsonArray acropolis = (JsonArray)obj.TryGet("acropolisPoint"+j);
				float acropolis_x = float.Parse(acropolis[0].ToString());
				float acropolis_y = float.Parse(acropolis[1].ToString());
				
				child = GameObject.Instantiate(cubeTsf.gameObject);
				child.transform.parent = this.transform;
				child.transform.localPosition = new Vector3(acropolis_x/MapConfig.PIXEL_SCALE,0f,acropolis_y/MapConfig.PIXEL_SCALE);
				child.SetActive(true);
			}



		}
	}


}
