/*
 * Drives the world map through a small fixture. The constructor registers data tables and JSON
 * views as resources and fills the script tables with C# functions that record each call in calls.
 * It then opens HomeUI and instantiates the WorldMap view. Tests feed server replies built by
 * Unit, Tile and Block to ConstructAll or ConstructSingle, send gesture messages to the map and
 * step frames. They then check transforms, the recorded calls and, where a test opens a loopback
 * listener, the request lines the game writes to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Scorpio;
using SimpleJson;
using UnityEngine;
using Xunit;

/// <summary>Attaches the named global script table to its object, as a game script does with Util.AddComponent.</summary>
public class WorldTestScript : MonoBehaviour
{
    /// <summary>
    /// Name of the script global whose table Awake attaches; views set it through their fields.
    /// </summary>
    public string script;

    void Awake()
    {
        // Awake runs when the view is instantiated, so the global must already be set, as the
        // constructor does for HomeUI, MarchInfoUI and IslandHeadUI.
        Util.AddComponent(gameObject, (ScriptTable)Launch.Script.GetValue(script));
    }
}

/// <summary>
/// The world map on one small world: a 3×3 block of tiles (rows and cols 4..6) around the
/// player's tile 5*5, whose units are the player, two monsters, two resource islands and a
/// treasure ship; the scripts are tables of C# functions that record their calls.
/// </summary>
public class WorldTests : EngineTest
{
    /// <summary>
    /// Every call made through a Rec function, in order; Last and Count search it by name.
    /// </summary>
    protected readonly List<(string name, object[] args)> calls = new List<(string, object[])>();
    protected readonly WorldMap map;

    public WorldTests()
    {
        // Only tile 5*5 gets a terrain entry; the first test finds Map/Map01 on the other eight
        // tiles of the block.
        Data("WorldTerrain", "{\"5\":{\"5\":\"Map/Map02\"}}");
        // Island locations are offsets inside a tile, divided by 51.2 on the map: monsterIsland1
        // at 1024,512 lands 20,10 from tile 5*5's corner at 150,150, which is the To point below.
        Data("WorldIsland", "{\"playerIsland1\":{\"location\":[768,256]},\"monsterIsland1\":{\"location\":[1024,512]}," +
            "\"monsterIsland2\":{\"location\":[512,1280]},\"resouceIsland1\":{\"location\":[1280,256]}," +
            "\"resouceIsland2\":{\"location\":[256,256]},\"treasureShipIsland1\":{\"location\":[512,512]}}");
        Data("ResourceIsland", "{\"1\":{\"model\":\"WorldBuilding/Building_Resource_01\",\"type\":1},\"2\":{\"model\":\"WorldBuilding/Building_Resource_01\",\"type\":2}}");
        // Two monster kinds share one model and differ in level, 3 and 6.
        Data("WorldMonster", "{\"1\":{\"model\":\"Monster/Monster_Crab_01\",\"level\":3},\"2\":{\"model\":\"Monster/Monster_Crab_01\",\"level\":6}}");
        Data("TreasureShip", "{\"1\":{\"model\":\"WorldBuilding/Building_Resource_01\",\"level\":2,\"needZhanLi\":100}}");
        // Ship 1's outTalk line is what MarchText later receives for march m1, and its skills id
        // points at Skill 11.
        Data("Ship", "{\"1\":{\"animation\":\"Ship/Ship_01\",\"outFight\":[0],\"outTalk\":[\"Ahoy\"],\"skills\":11}}");
        Data("Skill", "{\"11\":{\"fireSound\":\"Cannon\",\"damageType\":1,\"damage\":5}}");
        Data("Pirate", "{\"7\":{\"model\":\"Monster/Monster_Pirate_01\"}}");
        // marchSound names the clip a sailing fleet loops; in a fight the skill's fireSound takes
        // its place, as the march test checks.
        Data("GameParams", "{\"marchSound\":\"Sail\",\"outScreenSpeed\":1,\"worldBossBattleTime\":2}");

        // A Model child with an animation and a skinned mesh; the entity string below splices a
        // Skill child in after it by replacing the closing brackets.
        const string model = "\"children\":[{\"name\":\"Model\",\"components\":[{\"type\":\"Animation\"},{\"type\":\"SkinnedMeshRenderer\"}]}]";
        Shipped("Unit/Map/Map01.prefab", "Unit/Shadow.prefab", "Unit/Monster/Monster_Farmer_01_d.prefab", "Unit/Object/Object_Cloud_01.prefab",
            "Unit/Object/Object_Cloud_02.prefab", "Unit/Object/Object_Cloud_03.prefab", "Unit/Object/Object_Cloud_04.prefab");
        Resource("Unit/Map/Map02.prefab", "{\"name\":\"Map02\"}");
        // The base's 2-unit box collider is what a tap at Home hits.
        Resource("Unit/WorldBuilding/Building_Player_02.prefab", "{\"name\":\"P\",\"components\":[{\"type\":\"BoxCollider\",\"fields\":{\"size\":[2,2,2]}}]}");
        Resource("Unit/WorldBuilding/Building_Resource_01.prefab", "{\"name\":\"R\",\"components\":[{\"type\":\"BoxCollider\"}]}");
        Resource("Unit/Monster/Monster_Crab_01.prefab", "{\"name\":\"M\"," + model + "}");
        // March units: an Entity whose five skill slots all cast skill 11.
        string entity = "\"components\":[{\"type\":\"Entity\"},{\"type\":\"CapsuleCollider\"},{\"type\":\"EntitySkill\",\"fields\":{\"skillInfos\":[" +
            string.Join(",", Enumerable.Range(0, 5).Select(i => "\"@Skill/" + i + "\"")) + "]}}]," + model.Replace("]}]", "]},{\"name\":\"Skill\",\"children\":[" +
            string.Join(",", Enumerable.Range(0, 5).Select(i => "{\"name\":\"" + i + "\",\"components\":[{\"type\":\"SkillInfo\",\"fields\":{\"skillId\":11}}]}")) + "]}]") + "}";
        // Pirate 7 names Monster/Monster_Pirate_01, but only the _d view exists, so the march's
        // pirates come from this one.
        Resource("Unit/Monster/Monster_Pirate_01_d.prefab", "{\"name\":\"E\"," + entity);
        Resource("Unit/Ship/Ship_01.prefab", "{\"name\":\"S\"," + entity);
        // Empty files are enough for the clips; the tests read only their names.
        Resource("Sound/SE/Sail.wav", "");
        Resource("Sound/SE/Cannon.wav", "");
        Resource("UI/HomeUI.prefab", "{\"name\":\"HomeUI\",\"components\":[{\"type\":\"WorldTestScript\",\"fields\":{\"script\":\"HomeUI\"}}]}");
        Resource("UI/MarchInfoUI.prefab", "{\"name\":\"MarchInfoUI\",\"components\":[{\"type\":\"WorldTestScript\",\"fields\":{\"script\":\"MarchInfoUI\"}}]}");
        // The head icon carries IslandHeadUIScript, which InitParams below keys by the unit.
        Resource("UI/IslandHeadUI.prefab", "{\"name\":\"IslandHeadUI\",\"components\":[{\"type\":\"IslandHeadUIScript\"}," +
            "{\"type\":\"WorldTestScript\",\"fields\":{\"script\":\"IslandHeadUI\"}}]}");
        // The map view holds the line template with its box, LineRoot for the march lines, the
        // march camera and a light.
        Resource("World/WorldMap.prefab", "{\"name\":\"WorldMap\",\"components\":[{\"type\":\"WorldMouseEvent\"},{\"type\":\"WorldMap\"}],\"children\":[" +
            "{\"name\":\"LineRenderer\",\"components\":[{\"type\":\"LineRenderer\"}],\"children\":[{\"name\":\"Box\",\"components\":[{\"type\":\"BoxCollider\"}]}]}," +
            "{\"name\":\"LineRoot\"},{\"name\":\"Camera\",\"components\":[{\"type\":\"Camera\"}]},{\"name\":\"Directional Light\",\"components\":[{\"type\":\"Light\"}]}]}");

        // row and col 5 make 5*5 the player's tile, and countryId 3 is what curCountryId and the
        // tile requests' countyId carry.
        JsonObject user = GameData.StrToJson("{\"convertX\":200,\"convertY\":190,\"userId\":\"u1\",\"userName\":\"Me\",\"playerGuildMsg\":{\"guildName\":\"Gulls\"},\"row\":5,\"col\":5,\"countryId\":3}");
        var scripts = Singleton<ResManager>.Instance.staticScriptList;
        // bossLv 4 is what the monster finder ranks monsters against.
        scripts["ScriptPlayer"] = Table("_UserInfoMsg", user, "_UserLoginMap", GameData.StrToJson("{\"bossLv\":4}"));
        // Location records where NewMonsterPos points the view.
        scripts["ScriptGameInfo"] = Table("_BossScale", "2", "HerototalPower", Rec("HerototalPower", a => "150"), "Location", Rec("Location"));
        scripts["ScriptCalculation"] = Table();
        Launch.Script.SetObject("HomeUI", Table("EnterWorld", Rec("EnterWorld"), "ShowViewPos", Rec("ShowViewPos"), "MarchText", Rec("MarchText")));
        Launch.Script.SetObject("MarchInfoUI", Table("ShowMarch", Rec("ShowMarch")));
        // The head icon's script keys its island table by the unit's tile and name, as RemoveParam expects.
        Launch.Script.SetObject("IslandHeadUI", Table("OnClickBtn", Rec("OnClickBtn"), "InitParams", Rec("InitParams", a =>
        {
            // Only calls whose first argument is a unit set up a table; any other call returns
            // null and does nothing.
            if (!(a[0] is WorldUnit u)) return null;
            // The key reads tile then unit, for example 5*5/0*1 for the player.
            string key = u.grid.name + "/" + u.gameObject.name;
            // The table holds its own key, so OnClickBtn's first argument shows which unit was
            // tapped.
            IslandHeadUIScript.SetDicData(key, Table("key", key));
            ((GameObject)a[1]).GetComponent<IslandHeadUIScript>().SetKeyId(key);
            return null;
        })));

        // No game server unless a test starts one: a port that was free a moment ago.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system choose a free port; stopping the listener at once leaves nothing
        // listening on it.
        closed.Start();
        WebManager.port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // These statics outlive a test, so the head-icon tables and the three unit counters are
        // emptied for each one.
        IslandHeadUIScript._ParamsJson.Clear();
        GameData.resourceListNum = GameData.monsterListNum = GameData.baoChuanListNum = 0;
        // FlyTo waits for this flag to go false again, so it must start false.
        GameData.SetBool("OnCamWorkSpring", false);
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        // The 45-degree tilt gives the equal up and back offsets checked in the camera test.
        cam.transform.localEulerAngles = new Vector3(45f, 0f, 0f);
        new GameObject("UI Root", typeof(UIRoot));
        Singleton<UIManager>.Instance.Init();
        // HomeUI is opened before the map, so its script table is attached when the map first
        // reports its view.
        Singleton<UIManager>.Instance.Push("HomeUI");
        map = UnityEngine.Object.Instantiate(Resources.Load("World/WorldMap") as GameObject).GetComponent<WorldMap>();
        // The march line's material (a view's JSON names no assets of that kind).
        map.transform.Find("LineRenderer").GetComponent<LineRenderer>().sharedMaterial = new Material((Shader)null);
    }

    protected ScorpioFunction Rec(string name, Func<object[], object> body = null)
    {
        // The call is logged before body runs; with no body the function returns null.
        return args => { calls.Add((name, args)); return body == null ? null : body(args); };
    }

    /// <summary>
    /// With no call of that name, FindLast yields the default tuple, so this returns null.
    /// </summary>
    protected object[] Last(string name) => calls.FindLast(c => c.name == name).args;
    protected int Count(string name) => calls.Count(c => c.name == name);

    protected static string Unit(UnitType type, int unitid, int id, int resourceId, string userName = "", int num = 1)
    {
        // num becomes resourceNum; a monster sent with 0 shows no model.
        return "{\"type\":" + (int)type + ",\"unitid\":" + unitid + ",\"id\":" + id + ",\"resourceId\":" + resourceId +
            ",\"ownId\":\"\",\"userName\":\"" + userName + "\",\"userLevel\":20,\"playerState\":0,\"guildName\":\"\"," +
            "\"icon\":\"\",\"baseIcon\":\"\",\"resourceNum\":" + num + ",\"guildId\":\"\"}";
    }

    protected static string Tile(int row, int col, params string[] units)
    {
        // mapId joins row and col, so tile 5*5 is m55, the id GetUnit and the march's mapId use.
        return "{\"row\":" + row + ",\"col\":" + col + ",\"mapType\":1,\"countryId\":3,\"mapId\":\"m" + row + col + "\",\"unitMsg\":[" + string.Join(",", units) + "]}";
    }

    /// <summary>The server's reply for the block of rows row..row+2 and cols 4..6, with units on 5*5, 4*5 and 6*5.</summary>
    protected static string Block(int row = 4, string direction = null)
    {
        var tiles = new List<string>();
        // Rows move with row, columns are always 4..6; Build(3) covers rows 3..5.
        for (int r = row; r <= row + 2; r++)
            for (int c = 4; c <= 6; c++)
            {
                // Unit names on the map read as the type's number, a star and unitid, so this tile
                // yields 0*1, 10*1 and 10*2.
                if (r == 5 && c == 5) tiles.Add(Tile(r, c, Unit(UnitType.player, 1, 100, 0, "Me"), Unit(UnitType.monster, 1, 101, 1), Unit(UnitType.monster, 2, 102, 2)));
                else if (r == 4 && c == 5) tiles.Add(Tile(r, c, Unit(UnitType.resource, 1, 103, 1), Unit(UnitType.resource, 2, 104, 2)));
                else if (r == 6 && c == 5) tiles.Add(Tile(r, c, Unit(UnitType.treasureShip, 1, 105, 1)));
                else tiles.Add(Tile(r, c));
            }
        // direction is added only when given; the first reply sends none.
        return "{" + (direction == null ? "" : "\"direction\":" + direction + ",") + "\"worldMapMsg\":[" + string.Join(",", tiles) + "]}";
    }

    protected void Build(int row = 4, string direction = null)
    {
        // The callback records "loaded", so Count("loaded") tells when the block is done.
        map.ConstructAll(GameData.StrToJson(Block(row, direction)), new ScriptFunction(Launch.Script, Rec("loaded")));
    }

    /// <summary>
    /// The path form works because unit names hold no "/".
    /// </summary>
    protected WorldUnit UnitAt(string tile, string name) => map.transform.Find(tile + "/" + name).GetComponent<WorldUnit>();

    /// <summary>A direct child by its full name (model names hold "/", which Find reads as a path).</summary>
    protected static Transform Child(Component parent, string name)
    {
        // Only direct children are searched, so a name with "/" is compared whole.
        foreach (Transform t in parent.transform) if (t.name == name) return t;
        return null;
    }

    // The player's base: tile 5*5 at (150, 0, 150) plus the island's 768/51.2, 256/51.2.
    protected static readonly Vector3 Home = new Vector3(165f, 0f, 155f);

    [Fact]
    public void ConstructAllBuildsTilesAndUnitsThenCallsBack()
    {
        Build();
        // The callback may take several frames; up to 20 are allowed.
        Assert.True(FramesUntil(() => Count("loaded") > 0, 20));
        // Extra frames let the units' models load before they are checked.
        Frames(3);

        Assert.Equal(1, Count("loaded"));
        for (int r = 4; r <= 6; r++)
            for (int c = 4; c <= 6; c++)
                Assert.NotNull(Child(map.transform.Find(r + "*" + c), r == 5 && c == 5 ? "Map/Map02" : "Map/Map01"));
        WorldUnit me = UnitAt("5*5", "0*1");
        Assert.Equal(Home, me.position);
        Assert.Equal(Home, map.centerPos);
        Assert.Equal(3, map.curCountryId);
        Assert.Equal(UnitType.monster, UnitAt("5*5", "10*2").type);
        // Resource island 1*1 sits at 1280/51.2 = 25 and 256/51.2 = 5 from tile 4*5's corner at
        // 120,150.
        Assert.Equal(new Vector3(120f + 25f, 0f, 155f), UnitAt("4*5", "1*1").position);
        Assert.NotNull(Child(me, "WorldBuilding/Building_Player_02"));
        // The crab model gets a Shadow clone as a child.
        Assert.NotNull(Child(UnitAt("5*5", "10*1"), "Monster/Monster_Crab_01").Find("Shadow(Clone)"));
        // The head icon is set up for the player's unit with "Init" as its third argument.
        Assert.Contains(calls, c => c.name == "InitParams" && c.args[0] == (object)me && (string)c.args[2] == "Init");

        // Single tile updates: the monster 10*2 goes and 10*1 dies (no model), then 10*1 comes back.
        string player = Unit(UnitType.player, 1, 100, 0, "Me");
        // 10*2 is left out and 10*1 comes with resourceId 0.
        map.ConstructSingle(GameData.StrToJson("{\"worldMapMsg\":" + Tile(5, 5, player, Unit(UnitType.monster, 1, 101, 0)) + "}"));
        Frames(2);
        Assert.Null(map.transform.Find("5*5/10*2"));
        // A unit with no model keeps no children at all.
        Assert.Empty(UnitAt("5*5", "10*1").transform.Cast<Transform>());
        map.ConstructSingle(GameData.StrToJson("{\"worldMapMsg\":" + Tile(5, 5, player, Unit(UnitType.monster, 1, 101, 1)) + "}"));
        Frames(2);
        Assert.NotNull(Child(UnitAt("5*5", "10*1"), "Monster/Monster_Crab_01"));
    }

    /// <summary>The finger's drag as FingerGestures sends it: a step of dx pixels to the right at the screen's middle.</summary>
    protected void Drag(ContinuousGesturePhase phase, float dx = 0f)
    {
        // Position moves along with the step, so each call reads as a fresh step of dx.
        map.SendMessage("OnDrag", new DragGesture { Phase = phase, Position = new Vector2(640f + dx, 360f), DeltaMove = new Vector2(dx, 0f) });
    }

    [Fact]
    public void DragPansCoastsAndAsksTheServerForTilesPastTheEdge()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        try
        {
            WebManager.host = "127.0.0.1";
            // The game's tile requests now reach this listener rather than the closed port.
            WebManager.port = ((IPEndPoint)server.LocalEndpoint).Port;
            Build();
            Frames(5);

            // Ten steps of 50 pixels move the view about 15 units left, past the tile edge at x = 150.
            for (int i = 0; i < 10; i++) Drag(ContinuousGesturePhase.Updated, 50f);
            // 165 less about 15 puts the centre past x 150 into row 4, whose tiles start at 120.
            Assert.True(map.centerPos.x < 150f && map.centerPos.x > 145f, "centre " + map.centerPos);
            Assert.Equal(155f, map.centerPos.z, 3);
            // Waits up to five seconds for the game to connect.
            Assert.True(server.Server.Poll(5000000, SelectMode.SelectRead), "no connection");
            using TcpClient client = server.AcceptTcpClient();
            client.GetStream().ReadTimeout = 5000;
            StreamReader lines = new StreamReader(client.GetStream());
            // Row 4 col 5 with direction 0 is the move into the next row; the key is spelt
            // countyId as the game sends it.
            Assert.Equal("{\"cmd\":\"CS_loadWorldMapMsg\",\"data\":{\"row\":4,\"col\":5,\"direction\":0,\"countyId\":3}}", lines.ReadLine());
            // HomeUI is told the new centre.
            Assert.Equal(map.centerPos, Last("ShowViewPos")[0]);

            // The reply in the same frame: the new row of tiles is built, the far row goes, and the
            // callback waits for the new tiles' terrain.
            Build(3, "0");
            // Count reaches 2 because the first Build's callback was already recorded.
            Assert.True(FramesUntil(() => Count("loaded") == 2, 20));
            for (int c = 4; c <= 6; c++)
            {
                Assert.NotNull(Child(map.transform.Find("3*" + c), "Map/Map01"));
                // Row 6 was the far row, dropped once rows 3..5 arrive.
                Assert.Null(map.transform.Find("6*" + c));
            }

            // Let go: the view coasts on, slowing, then stops; the step crosses no further edge.
            float released = map.centerPos.x;
            Drag(ContinuousGesturePhase.Ended);
            // OnCamSpring is cleared when the coasting stops; up to 100 frames are allowed.
            Assert.True(FramesUntil(() => !GameData.GetBool("OnCamSpring"), 100));
            Assert.InRange(released - map.centerPos.x, 5f, 12f);

            // The refresh asks again for the centre tile, with direction 4.
            map.OnRefreshPresent();
            Assert.Equal("{\"cmd\":\"CS_loadWorldMapMsg\",\"data\":{\"row\":4,\"col\":5,\"direction\":4,\"countyId\":3}}", lines.ReadLine());
        }
        finally
        {
            // The listener is stopped even when an assert fails, so its port is freed.
            server.Stop();
        }

        // A pinch zooms by 0.05 degree per unit, within 45..55.
        map.SendMessage("OnPinch", new PinchGesture { Delta = 60f });
        // The field of view starts at 50; a delta of 60 takes off 60 × 0.05 = 3, giving 47.
        Assert.Equal(47f, Camera.main.fieldOfView, 3);
        map.SendMessage("OnPinch", new PinchGesture { Delta = -400f });
        // -400 adds 20, which would reach 67, so it stops at the 55 limit.
        Assert.Equal(55f, Camera.main.fieldOfView, 3);
    }

    /// <summary>A tap where the world point shows on the screen.</summary>
    protected void Tap(Vector3 world)
    {
        // The point is turned into screen pixels, so the tap goes through the map's own hit test.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        map.SendMessage("OnFingerUp", new FingerUpEvent { Finger = new FingerGestures.Finger(), Position = new Vector2(p.x, p.y) });
    }

    /// <summary>The server's clock, set once from a reply as the game does; GetCurServerScecond runs on from it.</summary>
    protected static double Now()
    {
        // The clock is set from a fixed curServerTime; timers built from Now agree with what the
        // map reads.
        GameTime.UpdateServerTime(GameData.StrToJson("{\"curServerTime\":1700000000}"));
        return GameTime.GetCurServerScecond();
    }

    /// <summary>My march from my base to the monster 10*1 (tile 5*5), stamped at timer.</summary>
    protected static JsonObject March(MarchState state, double timer, float cdTime = 3000f, float totalTime = 6000f, string id = "m1")
    {
        // InvariantCulture keeps a "." in the timer whatever the machine's culture; cdTime is the
        // time left and totalTime the whole route.
        return GameData.StrToJson("{\"marchId\":\"" + id + "\",\"state\":" + (int)state + ",\"cdTime\":" + cdTime + ",\"totalTime\":" + totalTime +
            ",\"timer\":" + timer.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"playerId\":\"u1\",\"startX\":5,\"startY\":5,\"startUnitId\":1," +
            "\"x\":5,\"y\":5,\"type\":" + (int)MarchType.monster + ",\"unitId\":1,\"marchLineColor\":0,\"guildName\":\"Gulls\",\"mapId\":\"m55\"," +
            "\"islandId\":101,\"shipSimpleMsg\":[{\"id\":1,\"pirateNums\":[{\"id\":7,\"num\":3}]}]}");
    }

    // The route of March: base (165, 155) to monster (170, 160), both shifted 0.2 to the route's side.
    protected static readonly Vector3 Side = new Quaternion(0f, 0.7f, 0f, 0.7f) * Vector3.Normalize(new Vector3(-5f, 0f, -5f)) * 0.2f;
    /// <summary>
    /// To is monster 10*1: tile corner 150,150 plus 20 and 10.
    /// </summary>
    protected static readonly Vector3 From = Home + Side, To = new Vector3(170f, 0f, 160f) + Side;

    [Fact]
    public void TapsOpenTheUnitsAndTheMarchsPanels()
    {
        Build();
        Frames(5);
        Tap(Home);
        // The first argument is the table InitParams stored for the tapped unit.
        object[] click = Last("OnClickBtn");
        Assert.Equal("5*5/0*1", ((ScriptTable)click[0]).GetValue("key").ToString());
        Assert.Equal("player", click[1]);

        JsonObject march = March(MarchState.goTo, Now());
        map.ShowMarchInfo(march);
        Frames(2);
        // A tap 30% along the line between From and To hits the march line, not a unit.
        Tap(Vector3.Lerp(From, To, 0.3f));
        // MarchInfoUI receives 3 and the march's own data.
        Assert.Equal(new object[] { 3, march }, Last("ShowMarch"));

        // With the march panel open over HomeUI, the map takes no taps.
        Tap(Home);
        // The count stays at the one tap made before the panel opened.
        Assert.Equal(1, Count("OnClickBtn"));
    }

    /// <summary>Runs the mouse's fly-to until it arrives (at most 50 frames).</summary>
    protected void FlyTo(Vector3 target)
    {
        map.mouse.TargetLocation(target);
        // The fly-to clears OnCamWorkSpring on arrival; up to 50 frames are allowed.
        Assert.True(FramesUntil(() => !GameData.GetBool("OnCamWorkSpring"), 50));
    }

    [Fact]
    public void CameraFliesToATargetAndBackHome()
    {
        Build();
        Frames(3);
        // The map's own camera, which the march lines are seen through.
        Camera march = map.transform.Find("Camera").GetComponent<Camera>();

        FlyTo(new Vector3(168f, 0f, 158f));
        Assert.True(Vector3.Distance(new Vector3(168f, 0f, 158f), map.centerPos) < 0.01f);
        // The camera sits 16.6 up and, tilted 45 degrees, 16.6 back from the centre.
        Assert.True(Vector3.Distance(map.centerPos + new Vector3(0f, 16.6f, -16.6f), Camera.main.transform.position) < 0.01f);
        // HomeUI gets the new centre and the player's base.
        Assert.Equal(new object[] { map.centerPos, Home }, Last("ShowViewPos"));

        // Home is the centre tile: only the camera moves.
        map.GoHome();
        Assert.Equal(Home, map.centerPos);

        // From the next tile, GoHome hands over to the HomeUI script and the map waits for it.
        FlyTo(new Vector3(140f, 0f, 155f));
        Assert.Equal(4, MapSize.GetCenterRow());
        map.GoHome();
        // GoHome leaves the move to HomeUI's EnterWorld.
        Assert.Equal(1, Count("EnterWorld"));
        Camera.main.fieldOfView = 53f;
        Frames(1);
        // While the map waits, the march camera keeps its own 50 rather than the main camera's 53.
        Assert.Equal(50f, march.fieldOfView);
        // ResetCenter puts the centre back at Home and, as the next check shows, lets the march
        // camera take the main camera's field of view.
        map.ResetCenter();
        Frames(1);
        Assert.Equal(Home, map.centerPos);
        Assert.Equal(53f, march.fieldOfView);
    }

    [Fact]
    public void FindersCycleTargetsAndFindUnits()
    {
        Build();
        Frames(3);
        Vector3 crab1 = UnitAt("5*5", "10*1").position, crab2 = UnitAt("5*5", "10*2").position;

        // Monsters within one level of bossLv (4) come first, then by level, and calls cycle through them.
        Assert.Equal(new[] { crab2, crab1, crab2 }, new[] { map.MonsterTypePos(1), map.MonsterTypePos(1), map.MonsterTypePos(1) });
        // The other types map to one unit each: 2 and 3 to the two resource islands, 5 to the
        // treasure ship.
        Assert.Equal(UnitAt("4*5", "1*1").position, map.MonsterTypePos(2));
        Assert.Equal(UnitAt("4*5", "1*2").position, map.MonsterTypePos(3));
        Assert.Equal(UnitAt("6*5", "3*1").position, map.MonsterTypePos(5));

        // MyPos answers the player's tile object, not the unit.
        Assert.Same(map.transform.Find("5*5").gameObject, map.MyPos());
        Assert.Same(UnitAt("5*5", "10*2"), map.NewMonsterInfo("2"));
        map.NewMonsterPos("1");
        Assert.Equal(crab1, Last("Location")[0]);
        // GetUnit matches both the tile's mapId and the unit's id; the same id under m45 finds
        // nothing.
        Assert.Same(UnitAt("5*5", "10*2"), map.GetUnit("m55", 102));
        Assert.Null(map.GetUnit("m45", 102));
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void MarchGoesFightsComesBackAndEndsOnTheServerClock()
    {
        Build();
        Frames(3);
        // A third of the way: 1000 s of the 3000 left gone, over a 6000 s route.
        map.ShowMarchInfo(March(MarchState.goTo, Now() - 1000));
        Transform line = map.transform.Find("LineRoot/m1");
        Frames(1);
        Transform fleet = line.GetChild(line.childCount - 1);
        // Now-1000 with cdTime 3000 leaves 2000 s of the 6000 s route, so the fleet sits 2000/6000
        // of the way from To back to From.
        Near(Vector3.Lerp(To, From, 2000f / 6000f), fleet.position);
        LineRenderer lr = line.GetComponent<LineRenderer>();
        // The line runs from base to target, both shifted by Side.
        Assert.Equal(new[] { From, To }, new[] { lr.GetPosition(0), lr.GetPosition(1) });
        Assert.Equal(Color.green, lr.material.GetColor("_Color"));
        AudioSource sound = fleet.GetComponent<AudioSource>();
        // Clip, looping, a hearing distance of 19 and full volume.
        Assert.Equal(new object[] { "Sail", true, 19f, 1f }, new object[] { sound.clip.name, sound.loop, sound.maxDistance, sound.volume });
        Frames(3);
        // The ship with id 1 from shipSimpleMsg is built under the fleet after a few frames.
        Assert.NotNull(fleet.Find("1"));
        Assert.Equal(9, fleet.GetComponentsInChildren<Entity>().Count(e => e.name.StartsWith("7_")));
        // 21 frames of half a second each give the fleet time to speak.
        Frames(21, 0.5f);
        Assert.Equal(new object[] { "m1", "Ahoy" }, Last("MarchText"));

        // The fight: the fleet sits at the target without its line, the flagship attacks with its fire sound.
        map.ShowMarchInfo(March(MarchState.fight, Now()));
        Frames(3);
        // With a fight stamped now, the fleet stands at the target.
        Near(To, fleet.position);
        Assert.False(lr.enabled);
        Assert.Equal(new object[] { "Cannon", false, 19f, 1f }, new object[] { sound.clip.name, sound.loop, sound.maxDistance, sound.volume });

        // Back: the route turns round and the line can be tapped again.
        map.ShowMarchInfo(March(MarchState.back, Now() - 2000));
        Frames(1);
        // 1000 s are left of the back trip, so it sits 1000/6000 from From; the back route lies on
        // the other side, hence twice Side the other way.
        Near(Vector3.Lerp(From, To, 1000f / 6000f) - 2 * Side, fleet.position);
        Assert.True(lr.enabled);
        Tap(Vector3.Lerp(To, From, 0.3f) - 2 * Side);
        // This is the first ShowMarch call of this test, so the tap on the back route registered.
        Assert.Equal(1, Count("ShowMarch"));

        // The end: once its time is up the march is dropped.
        map.ShowMarchInfo(March(MarchState.back, Now() - 3000));
        Frames(1);
        Assert.Null(map.transform.Find("LineRoot/m1"));
        Assert.Empty(map.marchInfoList);

        // Marches the server no longer lists in view are cleared; an arrived one is removed.
        double now = Now();
        map.ShowMarchInfo(March(MarchState.goTo, now, id: "m2"));
        map.ShowMarchInfo(March(MarchState.goTo, now, id: "m3"));
        map.ShowMarchInfo(March(MarchState.goTo, now, id: "m4"));
        // Only m3 and m4 are listed as still in view.
        map.marchInMap.AddRange(new[] { "m3", "m4" });
        // m2 is not in marchInMap, so it is cleared.
        map.ClearMarchOutMap();
        // m4 has arrived and is removed as well, leaving m3.
        map.ShowMarchInfo(March(MarchState.arrive, now, id: "m4"));
        Frames(1);
        Assert.Equal(new[] { "m3" }, map.marchInfoList.Keys);
        Assert.Equal(new[] { "m3" }, map.transform.Find("LineRoot").Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void UnitsShowOnlyInViewWithPooledIconsUnderDriftingClouds()
    {
        Build();
        Frames(3);
        // Clouds start 10 left of the centre on the March layer, drift right at 0.4 a second and
        // go once 30 right of it.
        GameObject cloud = map.transform.Cast<Transform>().Single(t => t.name.StartsWith("Object_Cloud_0")).gameObject;
        // The cloud is drawn on the March layer.
        Assert.Equal(LayerMask.NameToLayer("March"), cloud.layer);
        Assert.Equal(Home.x - 10f + 0.12f, cloud.transform.position.x, 3);
        // Ten one-second frames at 0.4 a second move it 4 to the right.
        Frames(10, 1f);
        Assert.Equal(Home.x - 6f + 0.12f, cloud.transform.position.x, 3);
        // After 100 more seconds it is far past 30 right of the centre and has been destroyed.
        Frames(100, 1f);
        Assert.True(cloud == null);

        // In view: the player and both monsters; the resource islands are not.
        Transform ui = Singleton<UIManager>.Instance.uiRoot.transform;
        Func<Transform[]> icons = () => ui.Cast<Transform>().Where(t => t.name.StartsWith("IslandHeadUI")).ToArray();
        Assert.Equal(3, icons().Count(t => t.gameObject.activeSelf));
        // The resource island is out of view, so its model is not loaded.
        Assert.Null(Child(UnitAt("4*5", "1*1"), "WorldBuilding/Building_Resource_01"));

        // Over to the resource island: its model comes, the others' models go, and the icons are reused.
        FlyTo(new Vector3(147f, 0f, 157f));
        Frames(2);
        Assert.NotNull(Child(UnitAt("4*5", "1*1"), "WorldBuilding/Building_Resource_01"));
        Assert.Null(Child(UnitAt("5*5", "0*1"), "WorldBuilding/Building_Player_02"));
        // The three icons are kept and reused rather than added to, and only the island's icon is
        // shown.
        Assert.Equal(3, icons().Length);
        Assert.Equal(1, icons().Count(t => t.gameObject.activeSelf));
    }

    [Fact]
    public void HeadIconsLeaveThePoolAndTheTablesWhenGone()
    {
        // A second DestroyIcon destroys a pooled icon, which then is not handed out again.
        GameObject icon = map.CreateIcon();
        map.DestroyIcon(icon);
        map.DestroyIcon(icon);
        Frames(1);
        // The destroyed icon left the pool, so CreateIcon hands out another object.
        GameObject next = map.CreateIcon();
        Assert.True(icon == null && next != null);

        // A tile's island tables all go with it, also side by side.
        foreach (string key in new[] { "4*5/1*1", "4*5/1*2", "5*5/0*1" }) IslandHeadUIScript.SetDicData(key, Table());
        // Every key under 4*5 goes, including the two side by side; 5*5's stays.
        IslandHeadUIScript.RemoveParam("4*5");
        Assert.Equal(new[] { "5*5/0*1" }, IslandHeadUIScript._ParamsJson.KeysArray);
    }

    [Fact]
    public void ExecuteMarksEveryIslandOfTheLayout()
    {
        // Points divide by 51.2: 512 → 10, 1024 → 20, 256 → 5 and 768 → 15.
        Resource("StaticData/WorldMap.txt", "[{\"playerIslandNum\":2,\"playerPoint1\":[512,1024],\"playerPoint2\":[1024,512]," +
            "\"resouceIslandNum\":1,\"resoucePoint1\":[256,256],\"centerKingdom1\":[768,768],\"bossIslandNum\":1,\"boss1\":[512,256]}]");
        GameObject layout = new GameObject("Layout", typeof(ShowGridUnit));
        // The Cube child is the template each mark is cloned from.
        new GameObject("Cube").transform.parent = layout.transform;

        layout.SendMessage("loadWorldMapMapJson");
        // The template itself is hidden once the marks are made.
        Assert.False(layout.transform.Find("Cube").gameObject.activeSelf);
        Vector3[] marks = layout.transform.Cast<Transform>().Where(t => t.name == "Cube(Clone)" && t.gameObject.activeSelf).Select(t => t.localPosition).ToArray();
        // Marks follow the layout's order: the two players, the resource island, the centre
        // kingdom, then the boss.
        Assert.Equal(new[] { new Vector3(10f, 0f, 20f), new Vector3(20f, 0f, 10f), new Vector3(5f, 0f, 5f), new Vector3(15f, 0f, 15f), new Vector3(10f, 0f, 5f) }, marks);
    }

    [Fact]
    public void AClosedOverlayLetsNoTapThroughAnOpenScreen()
    {
        Resource("UI/NoticeUI.prefab", "{\"name\":\"NoticeUI\"}");
        Build();
        Frames(5);
        Singleton<UIManager>.Instance.Push("MarchInfoUI");
        // NoticeUI is shown and closed at once over the open MarchInfoUI.
        Singleton<UIManager>.Instance.ShowUI("NoticeUI");
        Singleton<UIManager>.Instance.CloseUI("NoticeUI", false);
        Tap(Home);
        // MarchInfoUI still covers the map, so the tap reaches no unit.
        Assert.Equal(0, Count("OnClickBtn"));
    }

    [Fact]
    public void FindNextWithNoneInViewAnswersZero()
    {
        // Before any tile is built, any type finds nothing and answers zero.
        Assert.Equal(new[] { Vector3.zero, Vector3.zero }, new[] { map.MonsterTypePos(1), map.MonsterTypePos(5) });
        Build();
        Frames(3);
        // No unit in view is of type 4.
        Assert.Equal(Vector3.zero, map.MonsterTypePos(4));
        Assert.Equal(UnitAt("4*5", "1*1").position, map.MonsterTypePos(2));
    }

    [Fact]
    public void AMarchTakesTheLayoutOfEachNewState()
    {
        Build();
        Frames(3);
        map.ShowMarchInfo(March(MarchState.goTo, Now() - 1000));
        Frames(4);
        Transform line = map.transform.Find("LineRoot/m1"), fleet = line.GetChild(line.childCount - 1);
        map.ShowMarchInfo(March(MarchState.fight, Now()));
        // Thirty frames give the fight layout time to move its Target child onto the monster.
        Frames(30);
        Near(To, fleet.Find("Target").position);
        map.ShowMarchInfo(March(MarchState.back, Now() - 2000));
        Frames(1);
        // After the back state the pirate 7_0 takes a new place in the fleet.
        Near(new Vector3(-0.9f, 0f, -0.5f), fleet.Find("7_0").localPosition);
    }

    [Fact]
    public void AnUnknownIslandIdLeavesTheRestOfTheTileHandled()
    {
        Build();
        Frames(3);
        // Monster unitid 99 has no island entry, while 10*1 now comes with resourceId 2.
        map.ConstructSingle(GameData.StrToJson("{\"worldMapMsg\":" + Tile(5, 5, Unit(UnitType.player, 1, 100, 0, "Me"),
            Unit(UnitType.monster, 99, 106, 1), Unit(UnitType.monster, 1, 101, 2)) + "}"));
        Frames(1);
        // The unknown unit is skipped and 10*2, left out of the reply, is still removed.
        Assert.Null(map.transform.Find("5*5/10*2"));
        Assert.Equal(2, UnitAt("5*5", "10*1").resourceId);
    }

    /// <summary>What the engine logs to the error console while run goes (a handler's exception is logged, not thrown).</summary>
    protected static string Errors(Action run)
    {
        TextWriter console = Console.Error;
        StringWriter log = new StringWriter();
        // Console.Error is swapped for a string writer and put back in finally, even when run
        // throws.
        Console.SetError(log);
        try { run(); } finally { Console.SetError(console); }
        return log.ToString();
    }

    [Fact]
    public void ATapOnARootColliderAndAFightWithItsIslandGoneThrowNothing()
    {
        Build();
        Frames(3);
        // The ground's collider sits at the scene root, outside the map's tree.
        new GameObject("Ground", typeof(BoxCollider)).transform.position = new Vector3(161f, 0f, 150f);
        Assert.DoesNotContain("Exception", Errors(() => Tap(new Vector3(161f, 0.5f, 150f))));
        JsonObject march = March(MarchState.fight, Now());
        // No unit on the map has id 999.
        march.TrySet("islandId", 999);
        map.ShowMarchInfo(march);
        Assert.DoesNotContain("Exception", Errors(() => Frames(5)));
    }

    [Fact]
    public void AScrollLeftFromRowTwoAsksForRowOne()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        try
        {
            WebManager.host = "127.0.0.1";
            WebManager.port = ((IPEndPoint)server.LocalEndpoint).Port;
            // Rows 1..3 are built.
            Build(1);
            Frames(3);
            // Tiles of row r start at x = 30r, so 61 lies in row 2, just past its edge at 60.
            map.SetCenter(new Vector3(61f, 0f, 155f));
            // Moving 2 left takes the centre to 59, inside row 1, so the game asks for row 1 with
            // direction 0.
            map.MoveCenter(new Vector3(-2f, 0f, 0f));
            Assert.True(server.Server.Poll(5000000, SelectMode.SelectRead), "no tile request");
            using TcpClient client = server.AcceptTcpClient();
            client.GetStream().ReadTimeout = 5000;
            Assert.Equal("{\"cmd\":\"CS_loadWorldMapMsg\",\"data\":{\"row\":1,\"col\":5,\"direction\":0,\"countyId\":3}}", new StreamReader(client.GetStream()).ReadLine());
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AMonsterEmptiedAndRefilledShowsItsModelAgain()
    {
        Build();
        Frames(3);
        string player = Unit(UnitType.player, 1, 100, 0, "Me");
        // The monster comes with resourceNum 0 and drops its model.
        map.ConstructSingle(GameData.StrToJson("{\"worldMapMsg\":" + Tile(5, 5, player, Unit(UnitType.monster, 1, 101, 1, num: 0)) + "}"));
        Frames(2);
        Assert.Empty(UnitAt("5*5", "10*1").transform.Cast<Transform>());
        map.ConstructSingle(GameData.StrToJson("{\"worldMapMsg\":" + Tile(5, 5, player, Unit(UnitType.monster, 1, 101, 1)) + "}"));
        Frames(2);
        // With resourceNum 1 again the crab model is loaded back.
        Assert.NotNull(Child(UnitAt("5*5", "10*1"), "Monster/Monster_Crab_01"));
    }
}
