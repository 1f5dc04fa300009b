/*
 * Plays a scripted opening cutscene. It spawns several posed units and a marching army, then runs
 * a timed chain of camera moves, speaker dialogue panels and fading captions, and finally swaps to
 * the character creation UI. Start requests the UI through a UIManager callback, which fills the
 * widget fields and queues the first caption. Update drives everything per frame: `time` counts
 * down to the next step, `stepsId` picks what that step does, and captions in `animationString`
 * fade in, hold and fade out. When the caption queue empties, `time` is reset to 1 so the steps
 * resume, which is how steps parked at 9999 wait for a caption.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Start looks up objects named Main Camera, UI Root and Effect_Login_New_03 with GameObject.Find,
/// so the scene must contain them or the GetComponent calls throw.
/// </summary>
public class Op : MonoBehaviour
{
    #region Field

    /// <summary>
    /// Countdown before the current caption's next fade phase; 99999 parks the caption logic until
    /// a new caption appears.
    /// </summary>
    private float animationTime = 99999f;
    /// <summary>
    /// True while the caption fades in, false while it fades out.
    /// </summary>
    private bool animationBool = true;
    /// <summary>
    /// Alpha of the black background during the step 9 fade; it rises from 0 to 1 over two seconds.
    /// </summary>
    private float bgint;
    private float latseep;
    /// <summary>
    /// Queue of captions. Update shows only the head in bgLabel and removes it after it fades out.
    /// </summary>
    private readonly List<string> animationString = new List<string>();

    /// <summary>
    /// Current step of the sequence, running from -2 to 15. The dialogue steps advance it inside
    /// plotUpdate; the other steps advance it in Update.
    /// </summary>
    private int stepsId = -2;

    /// <summary>
    /// Countdown to the next step. 9999 parks a step until the caption queue empties and sets it
    /// back to 1.
    /// </summary>
    private float time = 1f;
    private readonly float startOpTime = 8f;
    private readonly float endOpTime = 8f;
    /// <summary>
    /// Step delays: index 0 after step -1, 1 after step 2, 2 after step 8, 3 after the step 9 fade.
    /// </summary>
    private readonly float[] mobileTime = { 2.5f, 2.5f, 1.8f, 1f };
    private readonly float npcTime = 2.3f;
    /// <summary>
    /// Camera move durations in seconds, passed to CameraPos at steps -1, 2 and 9.
    /// </summary>
    private readonly float[] mobileCamera = { 1.5f, 2f, 4f };
    private readonly float[] cameraDepth = { 20f, 15f, 20f };
    /// <summary>
    /// Current caption alpha, changed by 0.012 per frame.
    /// </summary>
    private float captionAlpha;
    private Camera camera;
    private bool isEnd;
    /// <summary>
    /// Set by Skill so that step 9, which runs every frame, starts its camera move only once.
    /// </summary>
    private bool isOne;
    /// <summary>
    /// Direction of the field-of-view change: true widens, false narrows.
    /// </summary>
    private bool isAdd;
    private bool isMobile;
    /// <summary>
    /// Target field of view. CameraPos overwrites it, and Update eases the camera toward it.
    /// </summary>
    private float fieldOfView = 25f;
    /// <summary>
    /// Bg
    /// </summary>
    private UISprite plotBg;

    private UILabel labelObj;

    private GameObject plotUI;

    /// <summary>
    /// BgSpriteL
    /// </summary>
    private GameObject plotObj;

    /// <summary>
    /// 名称
    /// </summary>
    private UILabel plotLabel01;

    /// <summary>
    /// 白字
    /// </summary>
    private UILabel plotLabel02;

    /// <summary>
    /// 头像
    /// </summary>
    private UITexture plotTexture;

    private string oldTexture = string.Empty;

    /// <summary>
    /// Bg.Label
    /// </summary>
    private UILabel bgLabel;

    private UILabel bgLabel1;
    /// <summary>
    /// Indices 0 to 2 are march targets; 3 to 6 are camera positions.
    /// </summary>
    private List<Vector3> pos = new List<Vector3>();
    /// <summary>
    /// Spawned units keyed by resource path. Only the first object per path is kept.
    /// </summary>
    private Dictionary<string, GameObject> heroList = new Dictionary<string, GameObject>();
    /// <summary>
    /// 剧情特效
    /// </summary>
    private GameObject effectObj;


    private SpawnFireBall effect;

    #endregion

    #region Callback

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        Time.timeScale = 1;
        UIManager.Instance.Push("OpUI");

        // March targets for Lich (0), Balanar (1) and this object's army (2), used in step 9.
        pos.Add(new Vector3(-50.7f, 2.6f, -84.4f));
        pos.Add(new Vector3(-47.3f, 2.6f, -87.2f));
        pos.Add(new Vector3(-40f, 2.5f, -96f));

        // Camera positions: 6 is the start, and 3, 4, 5 are used by steps -1, 2 and 9.
        pos.Add(new Vector3(-105f, 85f, -105f));
        pos.Add(new Vector3(-152f, 85f, -149f));
        pos.Add(new Vector3(-140f, 85f, -137f));
        pos.Add(new Vector3(-72f, 85f, -75f));
        AddUnitHero("Hero/Hero_Abaddon_01", Vector3.one, new Vector3(0, -137, 0), new Vector3(-54.1f, 2.62f, -91.31f), true);
        AddUnitHero("Hero/Hero_Lich_01", Vector3.one, new Vector3(0, -137, 0), new Vector3(-58.15f, 2.6f, -91.79f), true);
        AddUnitHero("Hero/Hero_Balanar_01", Vector3.one, new Vector3(0, -137, 0), new Vector3(-54.09f, 2.6f, -95.18f), true);
        AddUnitHero("Hero/Hero_OmniKnight_01", new Vector3(1.5f, 1.5f, 1.5f), new Vector3(0, 33.54f, 0), new Vector3(-21.19f, 8.8f, -53.56f), true);
        AddUnitHero("Monster/Monster_Infantry_01", new Vector3(1.5f, 1.5f, 1.5f), new Vector3(0, 72.99f, 0), new Vector3(-17.67f, 8.81f, -57.8f), true);
        // Passing false turns this unit into the 65-strong army parented to this object, which
        // step 9 moves.
        AddUnitHero("Hero/Hero_AnubArak_01", Vector3.one, new Vector3(0, -137, 0), new Vector3(-60.31f, 2.62f, -98.25f), false);

        transform.localScale = Vector3.one;
        transform.eulerAngles = new Vector3(0, -135, 0);
        transform.localPosition = new Vector3(-58f, 2.5f, -114.5f);
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        camera.gameObject.transform.localPosition = pos[6];
        camera.fieldOfView = fieldOfView;
        // Runs once the OpUI object is ready. Every widget field is assigned here, and the first
        // caption is queued only after bgLabel exists.
        ResManager.comDelegate uiDel = (go, com) =>
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            plotObj = go.transform.Find("BgSpriteL").gameObject;
            plotTexture = plotObj.transform.Find("Texture").GetComponent<UITexture>();
            plotLabel01 = plotObj.transform.Find("Name/Label").GetComponent<UILabel>();
            plotLabel02 = plotObj.transform.Find("Label").GetComponent<UILabel>();
            plotBg = go.transform.Find("Bg").GetComponent<UISprite>();
            bgLabel = plotBg.transform.Find("Label").GetComponent<UILabel>();
            bgLabel1 = plotBg.transform.Find("Label1").GetComponent<UILabel>();
            effectObj = go.transform.Find("UI_Effect_33").gameObject;
            // The background starts as opaque black and covers the scene while the first caption
            // plays.
            plotBg.color = new Color(0f, 0f, 0f, 1f);
			UIButton skip = go.transform.Find("Skip").GetComponent<UIButton>();
            UIEventListener.Get(skip.gameObject).onClick = Skip;
            if (GameObject.Find("UI Root").transform.Find("LoadingUI(Clone)"))
            {
                GameObject.Find("UI Root").transform.Find("LoadingUI(Clone)").gameObject.SetActive(false);
            }

            Util.SetActive(go, true);
            Util.SetActive(plotBg, true);
            Util.SetActive(bgLabel, true);
            Util.SetActive(plotObj, false);
            Util.SetActive(bgLabel1, false);
            Util.SetActive(effectObj, false);

			animationString.Add("来自洛丹伦的堕落王子正带领他的天灾军团向联盟进发，一场史诗级的战役即将开启，愿圣光与你同在，我的勇士，为了国王的荣誉战斗吧！");
		};
        UIManager.Instance.Push("OpUI", uiDel);

        string musicName = StaticDataManager.Instance.GetString("GameParams", "animation");
        MusicManager.Instance.PlayMusic(musicName);

        // The fire effect's start and end poses are set here; Skill enables it at step 8.
        effect = GameObject.Find("Effect_Login_New_03").GetComponent<SpawnFireBall>();
        effect.posA = new Vector3(-96, 40, -141);
        effect.PosB = new Vector3(-110, 30, -121);
        effect.rotA = new Vector3(-5, 220, 0);
        effect.rotB = new Vector3(-10, 220, 0);
    }

    /// <summary>
    /// Places the label at startPos, then has iTween move it to endPos in local space with linear
    /// easing after the given delay.
    /// </summary>
    private void LabelPos(UILabel Label,Vector3 startPos,Vector3 endPos,float time,float delay)
    {
        Label.transform.localPosition = startPos;
        Hashtable tw = new Hashtable();
        tw.Add("position", endPos);
        tw.Add("time", time);
        tw.Add("delay", delay);
        tw.Add("speed", 100f);
        tw.Add("islocal", true);
        tw.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(Label.gameObject, tw);
    }

    void AddUnitHero(string name, Vector3 scale, Vector3 angles, Vector3 pos, bool isAnimation)
    {
        // Deferred until ResManager reports the unit preloaded, so heroList fills in
        // asynchronously.
        ResManager.voidDelegate cb = () =>
        {
            GameObject obj = UnityEngine.Object.Instantiate(ResManager.Instance.GetUnit(name)) as GameObject;
            obj.transform.localScale = scale;
            obj.transform.eulerAngles = angles;
            obj.transform.localPosition = pos;
            if (isAnimation)
            {
                PlayAnimation(obj, "Attack");
            }
            else
            {
                // Makes 65 clones under this transform, laid out by Pos in 13 rows of 5. The
                // source object is then hidden and serves only as the template.
                for (int i = 0; i < 65; i++)
                {
                    GameObject heroObj = UnityEngine.Object.Instantiate(obj) as GameObject;
                    heroObj.transform.parent = this.transform;
                    heroObj.transform.localPosition = Pos(i);
                }

                Util.SetActive(obj, false);
            }
            
            if (!heroList.ContainsKey(name))
            {
                heroList.Add(name,obj);
            }
        };
        ResManager.Instance.PreLoadUnit(name, cb);
    }

    Vector3 Pos(int i)
    {
        // The grid has 5 units per row, 3 apart. For example, i = 7 gives (3, 0, 6).
        int xIndex = i / 5;
        int zIndex = i % 5;
        return new Vector3(xIndex * 3, 0, zIndex * 3);
    }
    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Both countdowns run every frame. Step 9 never resets `time`, so once it goes negative
        // that branch repeats each frame.
        time -= Time.deltaTime;
        animationTime -= Time.deltaTime;
        if (time < 0)
        {
            // Ends the dialogue: hides the panel, shows the caption label and queues the closing
            // caption. Step 15 waits for that caption to finish.
            if (stepsId == 14)
            {
                time = 9999;
                Util.SetActive(plotObj, false);
                Util.SetActive(bgLabel, true);
                animationString.Add("卡丹纳 沦陷了...");
                stepsId++;
            }
            else if (stepsId == 15)
            {
                // Leaves the cutscene by popping the current UI and pushing character creation.
                time = 9999;
                UIManager.Instance.Pop();
                UIManager.Instance.Push("CreateRoleUI");
            }
            else if (stepsId == -2)
            {
                // Parks until the opening caption has faded out and reset `time` to 1.
                time = 9999;
                stepsId++;
            }
            else if (stepsId == -1)
            {
                // Removes the black cover and caption, then sends the camera to pos[3] while
                // narrowing the field of view toward 20.
                time = mobileTime[0];
                stepsId++;
                Util.SetActive(bgLabel, false);
                Util.SetActive(plotBg, false);
                CameraPos(pos[3], cameraDepth[0], mobileCamera[0], 0,false);
            }
            else if (stepsId == 2)
            {
                time = mobileTime[1];
                stepsId++;
                CameraPos(pos[4], cameraDepth[0], mobileCamera[1], 0, false);
            }
            else if (stepsId == 8)
            {
                // Starts the attack moment; 1.8 seconds later step 9 takes over.
                time = mobileTime[2];
                stepsId++;
                Skill();
            }
            else if(stepsId == 9)
            {
                // Moves this object's army toward pos[2] at 5 units per second, and Lich and
                // Balanar toward pos[0] and pos[1] at 3.
                if (isOne)
                {
                    isOne = false;
                    CameraPos(this.pos[5], cameraDepth[0], mobileCamera[2], 0, false);
                }

                Vector3 pos = transform.position;
                MarchSpeed(gameObject,pos, this.pos[2], 5);
                for (int i = 1; i < 3; i++)
                {
                    string key = "Hero/Hero_Lich_01";
                    if (i == 2)
                    {
                        key = "Hero/Hero_Balanar_01";
                    }
                    PlayAnimation(heroList[key], "Walk");
                    Vector3 pos1 = heroList[key].transform.position;
                    MarchSpeed(heroList[key], pos1, this.pos[i - 1], 3);
                    // Distance is measured from the position before this frame's move. Within 6
                    // units, the fire effect ends and the fade to black begins.
                    if (Vector3.Distance(pos1, this.pos[i - 1]) < 6)
                    {
                        effect.End();
                        isEnd = true;
                    }
                }
                
            }
            else
            {
                // Dialogue steps 0, 1, 3 to 7 and 10 to 13; plotUpdate shows the line and advances
                // stepsId.
                time = npcTime;
                plotUpdate(stepsId);
            }
        }
        if(isEnd)
        {
            // Half of deltaTime per frame makes a two-second fade. After that, step 10 starts one
            // second later.
            bgint += Time.deltaTime/2;
            if (bgint > 1)
            {
                bgint = 1;
                time = mobileTime[3];
                stepsId++;
                isEnd = false;
            }

            plotBg.color = new Color(0, 0, 0, bgint);
        }

        if (isMobile)
        {
            if (isAdd)
            {
                // Changes by a fixed 0.05 per frame and clamps at the target. For example, going
                // from 25 to 20 takes 100 frames.
                camera.fieldOfView+=0.05f;
                if (camera.fieldOfView > fieldOfView)
                {
                    camera.fieldOfView = fieldOfView;
                    isMobile = false;
                }
            }
            else
            {
                camera.fieldOfView-=0.05f;
                if (camera.fieldOfView < fieldOfView)
                {
                    camera.fieldOfView = fieldOfView;
                    isMobile = false;
                }
            }
        }
        // A new head caption resets the fade. The Count check comes first, so bgLabel is read only
        // after the UI callback has set it.
        if (animationString.Count > 0 && bgLabel.text != animationString[0])
        {
            bgLabel.text = animationString[0];
            bgLabel.color = new Color(1, 1, 1, 0);
            captionAlpha = 0;
            animationBool = true;
            animationTime = 1;
        }
        if (animationTime < 0)
        {
            if (animationBool)
            {
                // Fading from 0 takes 84 frames to exceed 1. The caption then holds for one second
                // before fading out.
                captionAlpha += 0.012f;
                if (captionAlpha > 1.0f)
                {
                    captionAlpha = 1.0f;
                    animationBool = false;
                    animationTime = 1;
                }
                // Shows the UI effect once during the first caption; clearing the field keeps it
                // from being reactivated.
                if (captionAlpha > 0.3f&& effectObj!=null)
                {
                    Util.SetActive(effectObj, true);
                    effectObj = null;
                }
            }
            else
            {
                captionAlpha -= 0.012f;
                if (captionAlpha < 0)
                {
                    animationTime = 99999;
                    // Dropping the last caption sets `time` to 1, which resumes a step parked at
                    // 9999.
                    animationString.RemoveAt(0);
                    if (animationString.Count == 0)
                    {
                        time = 1;
                    }
                }
            }
            bgLabel.color = new Color(1, 1, 1, captionAlpha);
        }

    }

    /// <summary>
    /// pos:坐标 depth:镜头深 time:时间 delay:延时
    /// </summary>
    private void CameraPos(Vector3 pos, float depth, float time, float delay,bool isend)
    {
        isMobile = true;
        this.fieldOfView = depth;
        // Decides whether Update widens or narrows the field of view toward the new target.
        this.isAdd = this.fieldOfView > this.camera.fieldOfView ? true : false;
        Util.SetActive(plotObj, false);
        Hashtable tw = new Hashtable();
        tw.Add("position", pos);
        tw.Add("time", time);
        tw.Add("delay", delay);
        tw.Add("islocal", true);
        tw.Add("easetype", iTween.EaseType.linear);
        // iTween moves the camera in local space with linear easing, over `time` seconds after
        // `delay`.
        iTween.MoveTo(this.camera.gameObject, tw);
    }

    private void CameraEnd(int num)
    {

    }


    private void MarchSpeed(GameObject obj,Vector3 start,Vector3 end, float speed)
    {
        // MoveTowards never overshoots the target. For example, speed 5 at a deltaTime of 0.02
        // moves 0.1 units.
        obj.transform.position = Vector3.MoveTowards(start, end, speed * Time.deltaTime);
    }

    private void PlayAnimation(GameObject heroObj, string aniName)
    {
        EntityAnimation entityAnimation = heroObj.GetComponent<EntityAnimation>();
        // The playing check uses the requested name, before Walk is mapped to Move and Idle to
        // Attack.
        if (!entityAnimation.aniCom.IsPlaying(aniName))
        {
            if (aniName == "Walk")
            {
                aniName = "Move";
            }
            else if (aniName == "Idle")
            {
                aniName = "Attack";
            }
            entityAnimation.SyncState(aniName);
        }
    }


    /// <summary>
    /// 动画跳过
    /// </summary>
    private void Skip(GameObject go)
    {
        // time is 0, which is not below zero. On the next frame deltaTime makes it negative, and
        // step 15 leaves for character creation. The caption and the step 9 fade stop, so
        // neither sets time again afterwards.
        time = 0;
        stepsId = 15;
        isEnd = false;
        animationString.Clear();
        animationTime = 99999;

    }

    private void Skill()
    {
        // The background is made transparent but active, so the step 9 fade can raise its alpha to
        // black.
        isOne = true;
        effect.enabled = true;
        plotBg.color = new Color(0f, 0f, 0f, 0f);
        Util.SetActive(plotBg, true);
        Util.SetActive(plotObj, false);
        // The heroList indexer throws if Abaddon has not finished loading by step 8.
        heroList["Hero/Hero_Abaddon_01"].GetComponent<EntityAnimation>().DoAnimationOnce("Win");
    }

    private void plotUpdate(int steps)
    {
        
        // Eleven lines, used in order: steps 0 and 1 take 0 and 1, steps 3 to 7 take 2 to 6, and
        // steps 10 to 13 take 7 to 10.
        string[] str = new string[17];

        str[0] = "是，是堪达斯王子。他带着末日大军已攻到城下了。";
        str[1] = "圣光将驱逐黑暗，我们必须守住我们的王国和家园！！";

        str[2] = "我知道你会回来的，堪达斯王子。";
        str[3] = "是的，但在这片土地上，你应该改称我为国王。";
        str[4] = "现在，为了这个国家的安全，我们需要剿灭剩余的最后人类。";
        str[5] = "但是，我的国王，人类已经开始放弃他们的村庄，准备逃往峡谷。";
        str[6] = "那么，我们就在他们逃跑之前杀死他们！";
        str[7] = "我们…我们守不住了。";
        str[8] = "堪达斯，原本卡丹纳的希望却堕落成了王国的送葬人。";
        str[9] = "我真心的希望地狱留有你的位置，堪达斯！";
        str[10] = "我们走，跟随茱莉安娜撤离卡丹纳！";

        bool isLeft = true;
        string texture;
        string name = string.Empty;
        Util.SetActive(plotObj, true);
        // Picks the speaker name and portrait from the step. Steps not listed (4, 5, 7) use the
        // last branch, and isLeft false mirrors the layout.
        if (steps == 0 || steps == 10)
        {
            isLeft = false;
            name = "铜炉";
            texture = "Icon_Paint_Hero_Zeus_01";
        }
        else if (steps == 3||steps == 6)
        {
            isLeft = false;
            name = "绝望魔王";
            texture = "Icon_Paint_Hero_Balanar_01";
        }
        else if (steps == 1 || steps == 11|| steps == 12 ||steps == 13)
        {
            name = "乌斯尔";
            texture = "Icon_Paint_Hero_OmniKnight_01";
        }
        else
        {
            name = "堪达斯";
            texture = "Icon_Paint_Hero_Abaddon_01";
        }

        // An extra SetUITexture call with an empty name is made only when the portrait differs
        // from the previous step's.
        if (oldTexture != texture)
        {
            Singleton<UIManager>.Instance.SetUITexture(plotTexture, "", null);
        }

        oldTexture = texture;
        // Reads the stepsId field, which equals `steps` because Update passes it. For example,
        // step 5 shows str[4] and step 12 shows str[9].
        if (stepsId < 2)
        {
            plotLabel02.text = str[stepsId];
        }
        else if (stepsId < 8)
        {
            plotLabel02.text = str[stepsId - 1];
        }
        else
        {
            plotLabel02.text = str[stepsId - 3];
        }

        // Keeps the portrait's current height and changes only its horizontal side.
        float localPosy = plotTexture.transform.localPosition.y;
        if (isLeft)
        {
            plotLabel01.transform.localPosition = new Vector3(-158, 17, 0);
            plotLabel02.transform.localPosition = new Vector3(-40, 102, 0);
            plotTexture.transform.localPosition = new Vector3(-200, localPosy, 0);
            plotTexture.transform.localScale = new Vector3(1, 1, 1);
            plotTexture.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            plotLabel01.transform.localPosition = new Vector3(-280, 17, 0);
            plotLabel02.transform.localPosition = new Vector3(-320, 102, 0);
            plotTexture.transform.localPosition = new Vector3(215, localPosy, 0);
            plotTexture.transform.localScale = new Vector3(-1, 1, 1);
            plotTexture.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }

        // Replaces the scale set in either branch, so the right-side mirroring comes from the 180
        // degree rotation alone.
        plotTexture.transform.localScale = Vector3.one;

        Singleton<UIManager>.Instance.SetUITexture(plotTexture, texture, null);
        plotLabel01.text = name;
        // Advancing here moves Update to the next step when `time`, set to npcTime, runs out.
        stepsId += 1;
    }

    #endregion
}
