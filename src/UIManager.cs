/*
 * Keeps a stack of named UI screens under the NGUI "UI Root" and opens, hides, destroys and reuses
 * their instances, alongside screen-fit, quality, tween and screenshot helpers. Push and Pop edit
 * uiQueue, whose last entry is the top screen, and call ShowUI or CloseUI. ShowUI reuses an
 * instance from UIs or creates one through InitUI. CloseUI parks the instance in UIRecycle, after
 * which HideUI returns it to UIs inactive or DestroyUI removes it. The queue may also hold the
 * tokens "hideall" and "destroyall", which mark where every screen below was hidden or destroyed
 * and which Pop undoes. Update ends the short input block raised by ShowUICollider, prunes
 * destroyed extras from AnotherUIs, and turns the main camera off while a queued screen has a
 * fullscreen panel; Init or Init_Simple must run first, because new objects are parented under
 * uiRoot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using XLua;
using Scorpio;

public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Instance created by CreateIcon("NewUserUI"). It never enters uiQueue or UIs, so the hideall,
    /// destroyall and popall paths of Push and DestroyUI("NewUserUI") destroy it through this
    /// field.
    /// </summary>
    public GameObject NewUserUI;

    /// <summary>
    /// Child named "UICollider" of the UI root, found only by Init_Simple. ShowUI activates it to
    /// block input for a moment, and ShowUICollider and HideUICollider skip it while it is null.
    /// </summary>
    private Transform uiCollider;
    /// <summary>
    /// Realtime at which the collider was last shown, or 0 when no timeout is pending. Update hides
    /// the collider once 0.65 s have passed.
    /// </summary>
    private float uiColliderTime = 0f;
    //-------------------------------------------------ui-----------------------
    public UIRoot uiRoot;

    /// <summary>
    /// Screen that Cut pushes when the queue becomes empty; RegHome replaces it. Pop and
    /// PopAllExceptHomeUI test the literal "HomeUI", not this field.
    /// </summary>
    private string homeUIName = "HomeUI";
    /// <summary>
    /// Live screen instances by name, at most one per name. ConfirmUI is never added, so several
    /// copies of it may exist. Entries may be inactive after HideUI.
    /// </summary>
    public Dictionary<string, GameObject> UIs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Open-screen stack: the last element is the top, Push keeps each name at most once, and
    /// NewUserUI is never stored. Besides screen names it may hold the tokens "hideall" and
    /// "destroyall".
    /// </summary>
    private List<string> uiQueue = new List<string>();

    /// <summary>
    /// Instances detached from UIs by CloseUI while they are being closed. HideUI moves one back
    /// into UIs and DestroyUI destroys it, so an entry normally lives only for the span of one
    /// close.
    /// </summary>
    private Dictionary<string, GameObject> UIRecycle = new Dictionary<string, GameObject>();
    /// <summary>
    /// Untracked extras from CreateUI and CreateIcon; Update drops entries whose objects were
    /// destroyed.
    /// </summary>
    public List<GameObject> AnotherUIs = new List<GameObject>();
    /// <summary>
    /// Lazily created cache of text assets read by GetDataPath, keyed by resource path.
    /// </summary>
    Dictionary<string, string> m_dataPath;

    /// <summary>
    /// Turns a completion callback into ResManager.comDelegate. A comDelegate is returned as is,
    /// and a ScriptFunction is wrapped so it is called with (go, com). Any other type, LuaFunction
    /// included, yields null, so such a callback is dropped silently.
    /// </summary>
    static ResManager.comDelegate ToComDelegate(object onFinish)
    {
        if (onFinish == null)
        {
            return null;
        }
        if (onFinish.GetType() == typeof(ResManager.comDelegate))
        {
            return (ResManager.comDelegate)onFinish;
        }
        if (onFinish.GetType() == typeof(ScriptFunction))
        {
            ScriptFunction scriptFunc = (ScriptFunction)onFinish;
            return delegate(GameObject go, ScriptObject com)
            {
                scriptFunc.call(new object[] { go, com });
            };
        }
        return null;
    }

    /// <summary>
    /// Same conversion for parameterless callbacks: a voidDelegate passes through, a ScriptFunction
    /// is wrapped and called with no arguments, and anything else yields null.
    /// </summary>
    static ResManager.voidDelegate ToVoidDelegate(object done)
    {
        if (done == null)
        {
            return null;
        }
        if (done.GetType() == typeof(ResManager.voidDelegate))
        {
            return (ResManager.voidDelegate)done;
        }
        if (done.GetType() == typeof(ScriptFunction))
        {
            ScriptFunction scriptFunc = (ScriptFunction)done;
            return delegate()
            {
                scriptFunc.call(new object[0]);
            };
        }
        return null;
    }

    /// <summary>
    /// Throttles the game when the window loses focus: 1 frame per second and a 0.1 s physics step.
    /// Regaining focus restores 60 fps and a 0.025 s step (40 steps per second). This overrides any
    /// frame rate set by InitQuality.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            Application.targetFrameRate = 60;
            Time.fixedDeltaTime = 0.025f;
        }
        else
        {
            Application.targetFrameRate = 1;
            Time.fixedDeltaTime = 0.1f;
        }
    }

    void Start ()
    {
        GameSettings.InitSettings();
    }

    void Update ()
    {
        GameSettings.UpdateSettings();

        // Ends the brief input block raised by ShowUI after 0.65 s of real time, so a paused
        // timescale does not keep it up. uiColliderTime is non-zero only after ShowUICollider
        // found the collider, so uiCollider is set here.
        if(uiColliderTime != 0 && Time.realtimeSinceStartup - uiColliderTime >= 0.65f)
        {
            uiCollider.gameObject.SetActive(false);
            uiColliderTime = 0f;
        }

        // Removes destroyed extras in place. i advances only when nothing was removed, so the
        // element shifted into slot i is still checked.
        int i = 0;
        while (i < AnotherUIs.Count)
        {
            if (AnotherUIs[i] == null)
            {
                AnotherUIs.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        // hasFullUI becomes true if a queued screen currently tracked in UIs has a fullscreen
        // UIPanel, whether or not that screen is active; the scan stops at the first one found.
        // Tokens and names without a live instance are skipped.
        bool hasFullUI = false;
        for(int j = 0; j < uiQueue.Count; j++)
        {
            string uiName = uiQueue[j];
            if(UIs.ContainsKey(uiName))
            {
                GameObject go = UIs[uiName];
                UIPanel panel = go.GetComponent<UIPanel>();
                if(panel != null)
                {
                    hasFullUI = panel.fullscreen || hasFullUI;
                }
                if(hasFullUI)
                {
                    break;
                }
            }
        }
        // The flags are written only when they disagree with the result, for example when the
        // camera is enabled while a fullscreen panel is queued, so nothing is rewritten every
        // frame. The world camera and the build-head updates stay off while a fullscreen screen is
        // queued.
        if(GameData.cameraMain)
        {
            if(hasFullUI == GameData.cameraMain.enabled)
            {
                GameData.cameraMain.enabled = !hasFullUI;
            }
            if(hasFullUI == GameData.updateBuildHead)
            {
                GameData.updateBuildHead = !hasFullUI;
            }
        }
    }

    public void HideLoading(float t)
    {
    }

    /// <summary>
    /// Destroyed extras become null to Unity's checks, and Update then removes them from the list.
    /// </summary>
    public void DeleteDetect()
    {
        for (int i = 0; i < AnotherUIs.Count; i++)
        {
            if (AnotherUIs[i].name.Contains("DetectUI"))
            {

                GameObject.Destroy(AnotherUIs[i]);
            }
        }
    }

    /// <summary>
    /// Same as DeleteDetect for extras whose name contains "ResourcesEffect".
    /// </summary>
    public void DeleteResourcesEffect()
    {
        for (int i = 0; i < AnotherUIs.Count; i++)
        {
            if (AnotherUIs[i].name.Contains("ResourcesEffect"))
            {
                GameObject.Destroy(AnotherUIs[i]);
            }
        }
    }

    //设置全局的分辨率
    public void InitView()
    {
        // Centres a 9:16 portrait viewport in the camera. The rect width is pixelHeight*9/16 using
        // integer division, so a 1920x1080 camera gets width 607 and x of (1920-607)/2 = 656.5.
        // The variable named height holds that width.
        float width = Camera.main.pixelWidth * 1f;
        float height = Camera.main.pixelHeight * 9 / 16 * 1f;
        Rect rect = new Rect((width - height) / 2f, 0f, height, Camera.main.pixelHeight);
        Camera.main.pixelRect = rect;
        Debug.Log("Camera.main.pixelRect:" + Camera.main.pixelRect);
        Debug.Log("Camera.main.aspect:" + Camera.main.aspect);

        // Quality level 2 is stored as the default on first run, then applied through InitQuality.
        if (!PlayerPrefs.HasKey("QualityLv"))
        {
            PlayerPrefs.SetInt("QualityLv", 2);
        }
        int qualityLv = PlayerPrefs.GetInt("QualityLv");
        InitQuality(qualityLv);
    }

    /// <summary>
    /// Maps a quality level to a render height, frame rate and Unity quality index. Level 1 gives
    /// 960 rows, 30 fps and index 3; level 2 gives 1280 rows, 30 fps and index 4; any other value
    /// gives 1920 rows, 60 fps and index 5. The width keeps the current display's aspect, so a
    /// 2340x1080 display at level 2 runs full screen at (int)(2.1667*1280) = 2773x1280.
    /// </summary>
    public void InitQuality(int value)
    {
        Resolution resolution = Screen.currentResolution;
        float ratio = (resolution.width * 1f) / resolution.height;
        int quality = 5;
        int fps = 60;
        float height = 1920f;
        if (value == 1)
        {
            quality = 3;
            height = 960f;
            fps = 30;
        }
        else if (value == 2)
        {
            quality = 4;
            height = 1280f;
            fps = 30;
        }
        int width = (int)(ratio * height);
        Application.targetFrameRate = fps;
        Screen.SetResolution(width, (int)height, true);
        // false skips the expensive changes, such as anti-aliasing, when switching level.
        QualitySettings.SetQualityLevel(quality, false);
    }

    
    /// <summary>
    /// Binds uiRoot and picks the NGUI virtual resolution against a 5:3 reference ratio, then finds
    /// and hides the UICollider, which Init does not do.
    /// </summary>
    public void Init_Simple()
    {
        GameObject rootObj = GameObject.Find("UI Root");
        uiRoot = rootObj.GetComponent<UIRoot>();

        Vector2 screenSize = NGUITools.screenSize;
        float ratio = screenSize.x / screenSize.y;
        float ratioSelf = 1.6666666f;
        Singleton<UIManager>.Instance.uiRoot.manualWidth = (int)screenSize.x;
        Singleton<UIManager>.Instance.uiRoot.manualHeight = (int)screenSize.y;

        // Screens wider than 5:3 fix the height at 660 and fit height, so 1920x1080 (ratio 1.778)
        // gives 1173x660. Narrower screens fix the width at 1066 and fit width, so 1024x768 (ratio
        // 1.333) gives 1066x799.
        if(ratio > ratioSelf)
        {
            uiRoot.manualWidth = (int)(660f * ratio);
            uiRoot.manualHeight = 660;
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }
        else
        {
            uiRoot.manualWidth = 1066;
            uiRoot.manualHeight = (int)(1066f / ratio);
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
        }

        uiCollider = rootObj.transform.Find("UICollider");
        uiCollider.gameObject.SetActive(false);
        uiColliderTime = 0f;
    }

    //设置ui画幅的宽，让ui能适配适配全宽度飘
    public void Init()
    {
        // Same virtual-resolution setup as Init_Simple, without looking up uiCollider. After this
        // alone, the input block in ShowUI does nothing.
        GameObject rootObj = GameObject.Find("UI Root");
        uiRoot = rootObj.GetComponent<UIRoot>();

        Vector2 screenSize = NGUITools.screenSize;
        float ratio = screenSize.x / screenSize.y;
        float ratioSelf = 1.6666666f;
        Singleton<UIManager>.Instance.uiRoot.manualWidth = (int)screenSize.x;
        Singleton<UIManager>.Instance.uiRoot.manualHeight = (int)screenSize.y;

        if(ratio > ratioSelf)
        {
            uiRoot.manualWidth = (int)(660f * ratio);
            uiRoot.manualHeight = 660;
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }
        else
        {
            uiRoot.manualWidth = 1066;
            uiRoot.manualHeight = (int)(1066f / ratio);
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
        }
    }

    /// <summary>
    /// Fixes the UI design width at 720 and derives the height from the camera aspect, so aspect
    /// 0.5625 gives floor(720/0.5625) = 1280.
    /// </summary>
    public void SetUIWH()
    {
        GameData.UIWidth = 720;
        GameData.UIHeight = Mathf.FloorToInt(GameData.UIWidth / Camera.main.aspect);
        GameData.Log("Set UIWidth & UIHeight:" + GameData.UIHeight + "," + GameData.UIWidth);
        GameData.screenWidth = Screen.width;
        GameData.screenHeight = Screen.height;



        // World-space view size of the orthographic camera. The height is then recomputed from the
        // width at 16:9, so orthographicSize 5 and aspect 2 give width 20 and a final height of
        // 11.25.
        GameData.sceneHeight = Camera.main.orthographicSize * 2f;
        GameData.sceneWidth = GameData.sceneHeight * Camera.main.aspect;


        GameData.sceneHeight = GameData.sceneWidth * 9f / 16f;
    }

    public void BackToLogin()
    {
        Singleton<MusicManager>.Instance.Stop();
        Singleton<MusicManager>.Instance.StopSound();
        Singleton<MusicManager>.Instance.StopCV();

        // Keeps only the children named Camera, Splash, UICollider, BorderUI and LinkAgain. The
        // rest are first collected by child index and destroyed in a second pass, so the walk over
        // the children is not disturbed.
        int length = GameObject.Find("UI Root").transform.childCount;
        Transform[] toDestroy = new Transform[length];
        for (int i = 0; i < length; i++)
        {
            Transform tr = GameObject.Find("UI Root").transform.GetChild(i);
            if (tr.name != "Camera" && tr.name != "Splash" && tr.name != "UICollider" && tr.name != "BorderUI"
               && tr.name != "LinkAgain")
            {
                toDestroy[i] = GameObject.Find("UI Root").transform.GetChild(i);
            }
        }

        for (int i = 0; i < length; i++)
        {
            if (toDestroy[i] != null)
            {
                // Deactivated first because Destroy only takes effect at the end of the frame.
                toDestroy[i].gameObject.SetActive(false);
                GameObject.Destroy(toDestroy[i].gameObject);
            }
        }

        // The tracking collections are emptied to match. AnotherUIs is left for Update to prune
        // once its objects are gone.
        UIs.Clear();
        UIRecycle.Clear();
        uiQueue.Clear();
    }

    public void RegHome(string name)
    {
        homeUIName = name;
    }

    public void Cut(string name)
    {
        Cut(name, true, null);
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void Cut(string name, bool isDestroy, object onFinish)
    {
        // Closes the named screen wherever it sits in the queue, not only on top, and falls back
        // to the home screen when nothing is left. onFinish runs against the instance before it
        // closes. If name is not queued nothing closes, but an empty queue still gets the home
        // screen.
        ResManager.comDelegate func = ToComDelegate(onFinish);

        if (uiQueue.Contains(name))
        {
            CloseUI(name, isDestroy, func);
            uiQueue.Remove(name);
        }
        if (uiQueue.Count == 0)
        {
            Push(homeUIName, null);
        }
    }

    public void PopAllExceptHomeUI()
    {
        // The camera is re-enabled at once; Update disables it again next frame if a fullscreen
        // screen is still queued.
        if(GameData.cameraMain)
        {
            GameData.cameraMain.enabled = true;
        }
        // Pops until HomeUI or NewUserUI is on top or the queue is empty. Pop(bool, object) refuses
        // to remove those two, so the loop ends there.
        string topName = uiQueue.Count > 0 ? uiQueue[uiQueue.Count - 1] : null;
        
        while (topName != null && topName != "HomeUI" && topName != "NewUserUI")
        {
            Pop();
            topName = uiQueue.Count > 0 ? uiQueue[uiQueue.Count - 1] : null;
        }
    }

    public void PopBattleEnd()
    {
        if(GameData.cameraMain)
        {
            GameData.cameraMain.enabled = true;
        }
        // Removes these entries by name wherever they are. Removing "hideall" this way does not
        // re-show the screens it hid, unlike popping it with Pop(bool, object).
        Pop("BattleUI");
        Pop("BattleResultUI");
        Pop("BattlePauseUI");
        Pop("hideall");
    }

    public void PushAll()
    {
        if(GameData.cameraMain)
        {
            GameData.cameraMain.enabled = true;
        }
        // Re-shows every queued entry except NewUserUI, bottom to top, without changing the queue.
        int uiCount = uiQueue.Count;
        for (int i = 0; i < uiCount; i++)
        {
            if (uiQueue[i] != "NewUserUI")
            {
                ShowUI(uiQueue[i]);
            }
        }
    }

    public void Pop(string name)
    {
        if (uiQueue.Contains(name))
        {
            // Named removal: the entry leaves the queue before its screen is destroyed, and no
            // home fallback or refreshTag call follows.
            uiQueue.Remove(name);

            CloseUI(name, true, null);
        }
    }

    public void Pop()
    {
        Pop(true, null);
    }

    public void ShowTips(string tip)
    {
        // Each tip is a new instance kept out of UIs and AnotherUIs, and TempTip receives the root
        // transform. SetParent with false keeps the prefab's local position and scale.
        GameObject uiGo = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUIObj("ErrorTips"));
        uiGo.transform.SetParent(uiRoot.transform, false);
        uiGo.GetComponent<TempTip>().ShowTips(tip, uiRoot.transform);
    }

    public void ShowResourceTips(string tip)
    {
        GameObject uiGo = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUIObj("GetResourceTips"));
        uiGo.transform.SetParent(uiRoot.transform, false);
        uiGo.GetComponent<TempTip>().ShowTips(tip, uiRoot.transform);
    }

    public TweenPosition SetTweenPositionAnim(GameObject obj, float x, float y)
    {
        // Moves obj by (x, y) in local space from where it is now, over 0.15 s with a bounce,
        // once. The tween is returned so the caller can adjust it.
        Vector3 fromPos = obj.transform.localPosition;
        Vector3 toPos = new Vector3(obj.transform.localPosition.x + x, obj.transform.localPosition.y + y, obj.transform.localPosition.z);
        TweenPosition tp = TweenPosition.Begin(obj, 0.15f, toPos);
        tp.from = fromPos;
        tp.to = toPos;

        tp.method = UITweener.Method.BounceIn;
        tp.style = UITweener.Style.Once;
        return tp;
    }

    /// <summary>
    /// type == 3 往返循环类型，其它为单次直线类型
    /// </summary>
    public void SetTweenPositionAnim(GameObject obj, float x, float y, float _time, int type = 1)
    {
        Vector3 fromPos = obj.transform.localPosition;
        Vector3 toPos = new Vector3(obj.transform.localPosition.x + x, obj.transform.localPosition.y + y, obj.transform.localPosition.z);
        TweenPosition tp = TweenPosition.Begin(obj, _time, toPos);
        tp.from = fromPos;
        tp.to = toPos;
        tp.method = UITweener.Method.Linear;
        // type 3 plays back and forth endlessly between the current and the offset position; any
        // other value moves once.
        if (type == 3)
        {
            tp.style = UITweener.Style.PingPong;
        }
        else
        {
            tp.style = UITweener.Style.Once;
        }
    }

    public void SetTweenPositionAnim(float x, float y, float _time, GameObject obj)
    {
        // Unlike the other overloads, x and y are an absolute local target; z is kept.
        Vector3 fromPos = obj.transform.localPosition;
        Vector3 toPos = new Vector3(x, y, obj.transform.localPosition.z);
        TweenPosition tp = TweenPosition.Begin(obj, _time, toPos);
        tp.from = fromPos;
        tp.to = toPos;
        tp.method = UITweener.Method.Linear;
        tp.style = UITweener.Style.Once;
    }

    //向上
    public void SetiTweenMoveY(GameObject _obj, float _addY)
    {
        Hashtable _hash = new Hashtable();

        _hash.Add("time", 0.5f);
        _hash.Add("easeType", iTween.EaseType.linear);

        // Uses world-space y, not local, so the offset is in world units; the move takes 0.5 s.
        _addY = _obj.transform.position.y + _addY;

        _hash.Add("y", _addY);

        iTween.MoveTo(_obj, _hash);
    }
    //创建物体的缩放
    public void SetTweenScaleAnim(GameObject obj, float x, float y, float z, float _time)
    {
        // The target scale is absolute, starting from the current local scale.
        Vector3 fromScale = obj.transform.localScale;
        Vector3 toScale = new Vector3(x, y, z);
        TweenScale ts = TweenScale.Begin(obj, _time, toScale);
        ts.from = fromScale;
        ts.to = toScale;
        ts.method = UITweener.Method.Linear;
        ts.style = UITweener.Style.Once;
    }

    //渐隐渐现
    public void SetTweenAlphaAnim(GameObject obj, float startalpha, float endalpha, float _time)
    {
        // The alpha starts at startalpha, not at its current value, so it jumps there when the
        // tween begins.
        TweenAlpha ta = TweenAlpha.Begin(obj, _time, endalpha);
        ta.from = startalpha;
        ta.to = endalpha;
        ta.method = UITweener.Method.Linear;
        ta.style = UITweener.Style.Once;
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void Pop(bool isDestroy, object onFinish)
    {
        // Pops the top screen unless it is HomeUI or NewUserUI, which are never popped this way.
        // Popping a "hideall" or "destroyall" token re-shows every real screen still queued and
        // recreates ones that were destroyed. For example, [HomeUI, BagUI, hideall, ShopUI] closes
        // ShopUI, then the token now on top is popped too, which shows HomeUI and BagUI and leaves
        // [HomeUI, BagUI].
        ResManager.comDelegate func = ToComDelegate(onFinish);

        if (uiQueue.Count == 0)
            return;
        string topName = uiQueue[uiQueue.Count - 1];
        if (topName == "HomeUI" || topName == "NewUserUI")
            return;
        uiQueue.RemoveAt(uiQueue.Count - 1);

        if (topName == "hideall" || topName == "destroyall")
        {
            for (int i = 0; i < uiQueue.Count; i++)
            {
                if (uiQueue[i] != "hideall" && uiQueue[i] != "destroyall" && uiQueue[i] != "NewUserUI")
                    ShowUI(uiQueue[i]);
            }
        }
        else
        {
            CloseUI(topName, isDestroy, func);
        }

        // A token exposed on top is unwound at once with a hide-mode pop, and the recursion
        // repeats for stacked tokens, so no token is left on top after this returns.
        if (uiQueue.Count == 0)
        {

        }
        else if (uiQueue[uiQueue.Count - 1] == "hideall" || uiQueue[uiQueue.Count - 1] == "destroyall")
        {
            Pop(false, null);
        }
        // With one entry left, the script global refreshTag is fetched from GameData.scriptEnv and
        // run if defined. The recursive pop above may already have run it.
        if (uiQueue.Count == 1)
        {
            Action refreshTag;
            GameData.scriptEnv.Get("refreshTag", out refreshTag);
            if(refreshTag != null)
                refreshTag.Invoke();
        }
    }

    public void Push(string name)
    {
        Push(name, null);
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void Push(string name, object onFinish)
    {
        // Handles three commands besides plain names. "hideall" hides every queued screen and puts
        // the token on top. "destroyall" destroys every queued screen, every extra whose name
        // lacks "Loading" and NewUserUI, then adds the token if it is absent. "popall" destroys
        // all real queued screens and empties the queue without adding a token. onFinish is used
        // only for plain names.
        ResManager.comDelegate func = ToComDelegate(onFinish);

        GameData.Log("Push!!!! " + name);

        if (name == "hideall")
        {
            if (uiQueue.Contains(name))
            {
                uiQueue.Remove(name);
            }

            // CloseUI leaves uiQueue untouched, so walking the queue by index while closing stays
            // stable.
            for (int i = 0; i < uiQueue.Count; i++)
            {
                CloseUI(uiQueue[i], false, null);
            }

            if (NewUserUI != null)
            {
                GameObject.Destroy(NewUserUI);
            }
        }
        else if (name == "destroyall")
        {
            for (int i = 0; i < uiQueue.Count; i++)
            {
                CloseUI(uiQueue[i], true, null);
            }

            for (int i = 0; i < AnotherUIs.Count; i++)
            {
                if (AnotherUIs[i] == null)
                {
                    continue;
                }

                if (AnotherUIs[i].name.Contains("Loading"))
                {
                    continue;
                }

                GameObject.Destroy(AnotherUIs[i]);
            }

            if (NewUserUI != null)
            {
                GameObject.Destroy(NewUserUI);
            }
        }
        else
        {
            if (name == "popall")
            {
                for (int i = 0; i < uiQueue.Count; i++)
                {
                    if (uiQueue[i] != "hideall" && uiQueue[i] != "destroyall")
                    {
                        GameData.Log("popall!!!!!:" + uiQueue[i]);
                        CloseUI(uiQueue[i], true, null);
                    }
                }
                uiQueue.Clear();

                if (NewUserUI != null)
                {
                    GameObject.Destroy(NewUserUI);
                }
                uiQueue.Clear();
                return;
            }
            else
            {   
                // Together these lines leave exactly one copy of name at the end of the queue. For
                // example, Push("BagUI") on [HomeUI, BagUI, ShopUI] gives [HomeUI, ShopUI, BagUI]
                // and reactivates the existing BagUI. NewUserUI is shown but never queued.
                if (!uiQueue.Contains(name) && name != "NewUserUI")
                {
                    uiQueue.Add(name);
                }

                //开始一个新的界面
                uiQueue.Remove(name);
                if (name != "NewUserUI")
                {
                    uiQueue.Add(name);
                }

                ShowUI(name, func);
                return;
            }
        }

        // Only the hideall and destroyall paths reach this point.
        if (!uiQueue.Contains(name))
        {
            uiQueue.Add(name);
        }
    }

    public void CloseUI(string name, bool isDestroy)
    {
        CloseUI(name, isDestroy, null);
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void CloseUI(string name, bool isDestroy, object onFinish)
    {
        // ResLoadingUI is only deactivated, whatever isDestroy says, and onFinish is not called
        // for it.
        if (name == "ResLoadingUI")
        {
            HideUI("ResLoadingUI");
            return;
        }

        ResManager.comDelegate func = ToComDelegate(onFinish);

        // Closing ends any pending input block from ShowUI.
        HideUICollider();
        if (UIs.ContainsKey(name))
        {
            // onFinish sees the still-open instance and the Table of its ScriptComponent before
            // the instance is closed.
            if (func != null)
            {
                func(UIs[name], UIs[name].GetComponent<ScriptComponent>().Table);
            }
            GameObject go = UIs[name];
            ScriptComponent sc = go.GetComponent<ScriptComponent>();
            bool isPlayAnim = false;
            // Screens with a ScriptComponent leave UIs through UIRecycle. Any older object parked
            // under the same name is destroyed immediately and this one takes its place, then
            // AniOut hides or destroys it unless the name is exempt. HideUI puts it back into UIs
            // inactive; DestroyUI destroys it.
            if (sc != null)
            {
                //进入ui动画 * 把UI取走 
                string end_call_back = string.Empty;
                if (isDestroy)
                {
                    end_call_back = "DestroyUI";
                }
                else
                {
                    end_call_back = "HideUI";
                }

                go.SetActive(true);

                //回收
                if (UIRecycle.ContainsKey(name))
                {
                    GameObject.DestroyImmediate(UIRecycle[name]);
                    UIRecycle[name] = go;
                }
                else
                {
                    UIRecycle.Add(name, go);
                }

                UIs.Remove(name);

                if (AniOut(name, go, isDestroy))
                {
                    isPlayAnim = true;
                }
            }

            // Exempt screens and screens without a ScriptComponent are hidden or destroyed here.
            // Screens without a ScriptComponent are still in UIs and are handled in place.
            if (!isPlayAnim)
            {
                if (isDestroy)
                {
                    DestroyUI(name);
                }
                else
                {
                    HideUI(name);
                }
            }
        }
        // NewUserUI is not in UIs, so it gets its own pass. DestroyUI also destroys the NewUserUI
        // field, while hiding acts only if a tracked instance of that name exists.
        if (name == "NewUserUI")
        {
            if (isDestroy)
            {
                DestroyUI(name);
            }
            else
            {
                HideUI(name);
            }
        }
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void CloseUINoAni(string name, bool isDestroy, object onFinish)
    {
        // Same steps as CloseUI, but HideUI or DestroyUI is called directly instead of through
        // AniOut. AniOut likewise only hides or destroys, so both methods reach the same state.
        if (name == "ResLoadingUI")
        {
            HideUI("ResLoadingUI");
            return;
        }

        ResManager.comDelegate func = ToComDelegate(onFinish);

        HideUICollider();
        if (UIs.ContainsKey(name))
        {
            if (func != null)
            {
                func(UIs[name], UIs[name].GetComponent<ScriptComponent>().Table);
            }
            GameObject go = UIs[name];
            ScriptComponent sc = go.GetComponent<ScriptComponent>();
            if (sc != null)
            {
                //进入ui动画 * 把UI取走 
                string end_call_back = string.Empty;
                if (isDestroy)
                {
                    end_call_back = "DestroyUI";
                }
                else
                {
                    end_call_back = "HideUI";
                }

                go.SetActive(true);
                //回收
                if (UIRecycle.ContainsKey(name))
                {
                    GameObject.DestroyImmediate(UIRecycle[name]);
                    UIRecycle[name] = go;
                }
                else
                {
                    UIRecycle.Add(name, go);
                }
                UIs.Remove(name);
            }

            if (isDestroy)
            {
                DestroyUI(name);
            }
            else
            {
                HideUI(name);
            }
        }
        if (name == "NewUserUI")
        {
            if (isDestroy)
            {
                DestroyUI(name);
            }
            else
            {
                HideUI(name);
            }
        }
    }

    /// <summary>
    /// 某些界面出现需要播放动画
    /// </summary>
    bool AniIn(GameObject uiGo)
    {
        
        // Screens whose object name contains one of these names appear without animation, and
        // false is returned. Others are centred, set to a third of their size and scaled to 1 over
        // 0.3 s with easeOutBack in local space. The tween ignores the timescale, so it also plays
        // while the game is paused.
        if (uiGo.name.Contains("LoginUI") || uiGo.name.Contains("BattleUI") || uiGo.name.Contains("HomeUI")
            || uiGo.name.Contains("NoticeUI") || uiGo.name.Contains("CloudCoverUI"))
        {
            return false;
        }
        Util.SetLocalPosition(uiGo, 0, 0, 0);
        Util.SetLocalScale(uiGo, 0.33f, 0.33f, 0.33f);
        Hashtable parm = new Hashtable();
        parm.Add("x", 1);
        parm.Add("y", 1);
        parm.Add("z", 1);
        parm.Add("time", 0.3f);
        parm.Add("islocal", true);
        parm.Add("easetype", "easeOutBack");
        parm.Add("ignoretimescale", true);
        iTween.ScaleTo(uiGo, parm);
        return true;
    }

    /// <summary>
    /// 某些界面隐藏需要播放动画
    /// </summary>
    bool AniOut(string uiName, GameObject uiGo, bool isDestroy)
    {
        // Matches the registry name rather than the object name. Exempt screens return false so
        // the caller closes them; for all others the close happens here and true is returned.
        if (uiName.Contains("LoginUI") || uiName.Contains("BattleUI") || uiName.Contains("HomeUI")
            || uiName.Contains("NoticeUI") || uiName.Contains("CloudCoverUI"))
        {
            return false;
        }

        if (isDestroy)
        {
            DestroyUI(uiName);
        }
        else
        {
            HideUI(uiName);
        }

        return true;
    }

    /// <summary>
    /// 界面动画结束执行的回调函数
    /// </summary>
    public void DelayFunc(object todo, float delay)
    {
        // WaitForSeconds uses scaled time, so a zero timescale postpones the call.
        StartCoroutine(DelayIE(todo, delay));
    }

    IEnumerator DelayIE(object todo, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (todo != null)
        {
            // A comDelegate or ScriptFunction is called with (null, null). A voidDelegate, which
            // ToComDelegate rejects, is called directly. Any other type is ignored.
            ResManager.comDelegate func = ToComDelegate(todo);

            if (func == null && todo.GetType() == typeof(ResManager.voidDelegate))
            {
                ((ResManager.voidDelegate)todo)();
            }

            if (func != null) func(null, null);
        }
    }

    /// <summary>
    /// 隐藏ui，用于回收再利用
    /// </summary>
    void HideUI(string name)
    {
        // A parked instance is deactivated and returned to UIs, replacing any entry of that name,
        // which ends its close. Otherwise a live entry is just deactivated in place.
        if (UIRecycle.ContainsKey(name))
        {
            UIRecycle[name].SetActive(false);
            if (UIs.ContainsKey(name))
            {
                UIs[name] = UIRecycle[name];
            }
            else
            {
                UIs.Add(name, UIRecycle[name]);
            }

            UIRecycle.Remove(name);
        }
        else
        {
            if (UIs.ContainsKey(name))
            {
                UIs[name].SetActive(false);
            }
        }
    }

    void DestroyUI(string name)
    {
        // Destroys the parked instance if there is one, otherwise the live one, never both in one
        // call. Deactivating first hides it this frame, since Destroy is deferred.
        if (UIRecycle.ContainsKey(name))
        {
            UIRecycle[name].SetActive(false);
            GameObject.Destroy(UIRecycle[name]);
            UIRecycle.Remove(name);
        }
        else if (UIs.ContainsKey(name))
        {
            UIs[name].SetActive(false);
            GameObject.Destroy(UIs[name]);
            UIs.Remove(name);
        }
        if (name == "NewUserUI")
        {
            GameObject.Destroy(NewUserUI);
        }
    }

    public void ShowLocalResLoadingUI()
    {
        // Reuses the loading screen if it is tracked. A new one is renamed to a random number from
        // 1 to 9999999, so name-based checks such as IsTop do not match it, while UIs still keys
        // it as "ResLoadingUI".
        if (UIs.ContainsKey("ResLoadingUI"))
        {
            UIs["ResLoadingUI"].SetActive(true);
            GameData.Log("Has ResLoadingUI......");
            return;
        }

        InitUI("ResLoadingUI");
        UIs["ResLoadingUI"].SetActive(true);
        UIs["ResLoadingUI"].name = UnityEngine.Random.Range(1, 10000000).ToString();
    }

    public GameObject GetUI(string name)
    {
        // Returns null when the name is not tracked; a tracked but hidden instance is still
        // returned.
        if (UIs.ContainsKey(name))
            return UIs[name];

        return null;
    }

    public void GetUI(string name, object onFinish)
    {
        // There are three outcomes. A tracked and active screen calls back with the instance and
        // its script table. A tracked but inactive screen calls nothing. An untracked name calls
        // back with (null, null).
        ResManager.comDelegate func = ToComDelegate(onFinish);

        if (UIs.ContainsKey(name))
        {
            if (func != null && UIs[name].activeSelf)
            {
                func(UIs[name], UIs[name].GetComponent<ScriptComponent>().Table);
            }
        }
        else
        {
            if (func != null)
            {
                func(null, null);
            }
        }
    }

    public string GetDataPath(string path)
    {
        // Each path is loaded from Resources once; later calls return the cached string.
        if(m_dataPath == null)
        {
            m_dataPath = new Dictionary<string, string>();
        }
        if(m_dataPath.ContainsKey(path))
        {
            return m_dataPath[path];
        }
        string text = Resources.Load<TextAsset>(path).text;

        m_dataPath[path] = text;
        return text;
    }

    public void ShowUI(string name)
    {
        ShowUI(name, null);
    }

    //用于临时用，确保使用新界面
    public void ShowUIUnique(string name,  object onFinish)
    {
        // Destroying first makes ShowUI build a fresh instance instead of reactivating the old
        // one. If a parked copy exists in UIRecycle, only that copy is destroyed by this call.
        DestroyUI(name);
        ShowUI(name, onFinish);
    }

    /// <summary>
    /// OnFinish(GameObject go, ScriptObject com)
    /// </summary>
    public void ShowUI(string name, object onFinish)
    {
        // Opens a screen by name. ResLoadingUI goes through ShowLocalResLoadingUI, and an empty
        // name is logged and ignored. Any other name is reactivated from UIs or created by InitUI,
        // and onFinish gets the instance and its script table after activation.
        ResManager.comDelegate func = ToComDelegate(onFinish);

        if (name == "ResLoadingUI")
        {
            ShowLocalResLoadingUI();
            if (func != null)
            {
                func(UIs["ResLoadingUI"], UIs["ResLoadingUI"].GetComponent<ScriptComponent>().Table);
            }
            return;
        }

        if (name == string.Empty)
        {
            GameData.Log("UISetName NULL");
            return;
        }

        // Opening any screen except these two blocks input through the collider until Update's
        // 0.65 s timeout or the next CloseUI.
        if (name != "RoleInfoUI" && name != "MessageUI")
        {
            ShowUICollider();
        }

        if (UIs.ContainsKey(name))
        {
            UIs[name].SetActive(true);
            ScriptComponent sc = UIs[name].GetComponent<ScriptComponent>();
            if (func != null)
            {
                func(UIs[name], sc.Table);
            }

            GameData.Log("Has " + name + "......");
        }
        else
        {
            GameObject go = InitUI(name);
            // InitUI returns null for a missing prefab, an unset uiRoot or a name already tracked;
            // the callback is then skipped.
            if (go == null)
            {
                return;
            }
            go.SetActive(true);
            ScriptComponent sc = go.GetComponent<ScriptComponent>();
            if (func != null)
            {
                func(go, sc.Table);
            }
        }
    }

    public void ShowUICollider()
    {
        // Update measures the timeout from this start time. Without a collider, neither the
        // collider nor the time is changed.
        if(uiCollider != null)
        {
            uiCollider.gameObject.SetActive(true);
            uiColliderTime = Time.realtimeSinceStartup;
        }
    }

    public void HideUICollider()
    {
        if (uiCollider != null)
        {
            uiCollider.gameObject.SetActive(false);
            uiColliderTime = 0f;
        }
    }

    public void SetUITexture(UITexture texUI, string iconName, object Done = null)
    {
        // Also accepts an XLua LuaFunction, which ToVoidDelegate does not convert.
        ResManager.voidDelegate func = ToVoidDelegate(Done);
        if (func == null && Done != null && Done.GetType() == typeof(LuaFunction))
        {
            LuaFunction luaFunc = (LuaFunction)Done;
            func = delegate()
            {
                luaFunc.Call(new object[0]);
            };
        }

        // Every ".png" occurrence is stripped, so "icon.png" and "icon" load the same icon.
        iconName = iconName.Replace(".png", string.Empty);

        // Empty and "0" mean no icon: the texture is cleared and Done runs immediately.
        if (iconName == string.Empty || iconName == "0")
        {
            if (texUI != null)
            {
                texUI.mainTexture = null;
            }
            if (func != null)
            {
                func();
            }
            return;
        }

        // Runs after the icon has loaded. texUI is checked again because the widget may have been
        // destroyed by then, and Unity's null check covers destroyed objects.
        ResManager.voidDelegate onLoaded = delegate()
        {
            if (texUI != null)
            {
                texUI.mainTexture = Singleton<ResManager>.Instance.GetIcon(iconName);
            }
            if (func != null)
            {
                func();
            }
        };

        // The icon is queued first, and BeginLoad then starts loading.
        Singleton<ResManager>.Instance.PreLoadIcon(iconName, onLoaded);
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    public void SetUITexture3D(UITexture texUI, string monsterId, object Done = null)
    {
        ResManager.voidDelegate func = ToVoidDelegate(Done);

        // Empty or "0" clears the texture and runs Done at once. Otherwise the unconverted Done
        // object is handed to ModelManager, and BeginLoad starts loading.
        if (monsterId == string.Empty || monsterId == "0")
        {
            if (texUI != null)
            {
                texUI.mainTexture = null;
            }
            if(func != null) 
            { 
                func(); 
            }
            return;
        }

        SceneSingleton<ModelManager>.Instance.ModelToUITexture_Simple(monsterId, "Monster", texUI, Done);
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    /// <summary>
    /// 同步界面已经废置，有问题
    /// OnFinish(GameObject go, ScriptObject com)  List<GameObject> al
    /// </summary>
    private void InitUISync(string name, ResManager.goDelegate func)
    {
        StartCoroutine(Singleton<ResManager>.Instance.GetUIObjSync(name, delegate()
        {
            //UIRootResources
            GameObject go = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUIObj(name));
            go.transform.parent = uiRoot.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            // ConfirmUI is left out of UIs, so each call yields a separate untracked instance.
            if (name != "ConfirmUI")
            {
                if (UIs.ContainsKey(name))
                {
                    GameObject.Destroy(go);
                }
                else
                {
                    UIs.Add(name, go);
                }
            }
            func(go);
        }));
    }

    /// <summary>
    /// !!!直接调用,一次性
    /// </summary>
    public GameObject InitUI(string name)
    {
        // Instantiates the prefab under uiRoot and registers it in UIs. Assigning transform.parent
        // keeps world values, so local scale and position are reset afterwards. If the name is
        // already tracked, the new copy is destroyed and null is returned. ConfirmUI is returned
        // unregistered, so the queue and close methods do not reach it.
        GameObject prefab = Singleton<ResManager>.Instance.GetUIObj(name);
        if (uiRoot != null && prefab != null)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.parent = uiRoot.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            if (name != "ConfirmUI")
            {
                if (UIs.ContainsKey(name))
                {
                    GameObject.Destroy(go);
                    return null;
                }

                UIs.Add(name, go);
            }
            return go;
        }
        else
        {
            GameData.LogError("***UIManager***Error: No " + name + " Obj");
            return null;
        }
    }

    public GameObject CreateUI(string name)
    {
        // Extras are listed only in AnotherUIs, so Push and Pop never manage them. They go away
        // through DeleteDetect, DeleteResourcesEffect, Push("destroyall") or by being destroyed
        // elsewhere.
        if (Singleton<ResManager>.Instance.GetUIObj(name) != null)
        {
            GameObject go = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUIObj(name));
            go.transform.parent = uiRoot.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            AnotherUIs.Add(go);
            return go;
        }
        else
        {
            GameData.LogError("***UIManager***Error: No " + name + " Obj");
            return null;
        }
    }

    public GameObject CreateIcon(string name)
    {
        // Returns null without a uiRoot, unlike CreateUI. An instance named NewUserUI is also kept
        // in the NewUserUI field for later destruction.
        if (!uiRoot) return null;
        GameObject prefab = Singleton<ResManager>.Instance.GetUIObj(name);
        if (prefab != null)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.parent = uiRoot.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            AnotherUIs.Add(go);
            if(name == "NewUserUI")
            {
                NewUserUI = go;
            }
            return go;
        }
        else
        {
            GameData.LogError("***UIManager***Error: No " + name + " Obj");
            return null;
        }
    }

    public bool IsOpen(string name)
    {
        // True only for a tracked instance that is itself active; parent objects are not
        // considered.
        if (UIs.ContainsKey(name))
        {
            return UIs[name].activeSelf;
        }
        return false;
    }

    public int OpenUICount()
    {
        // Counts active entries in UIs only; extras in AnotherUIs and queue tokens are not
        // included.
        int count = 0;
        foreach (KeyValuePair<string, GameObject> p in UIs)
        {
            if (p.Value.activeSelf == true)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 是否最顶上的界面
    /// </summary>
    public bool IsTop(string name)
    {
        // Finds the active tracked screen with the highest UIPanel depth, skipping the five listed
        // names, and tests whether its object name contains name. For example, BagUI at depth 10
        // and ShopUI at depth 20 make IsTop("ShopUI") true and IsTop("BagUI") false. With equal
        // depths the first one found is kept, and with no candidate the result is false.
        int maxDepth = -1000000;
        GameObject maxObj = null;
        foreach (KeyValuePair<string, GameObject> p in UIs)
        {
            if (p.Value.activeSelf == true && p.Key != "NoticeUI" && p.Key != "ItemEffectUI" && p.Key != "MessageUI" && p.Key != "GuideUI" && p.Key != "NewUserUI")
            {
                int depth = p.Value.GetComponent<UIPanel>().depth;
                if (depth > maxDepth)
                {
                    maxDepth = depth;
                    maxObj = p.Value;
                }
            }
        }
        if (maxObj == null)
        {
            return false;
        }

        return maxObj.name.Contains(name);
    }

    public void ScreenShot(float x, float y, float width, float height, UITexture uiTex, Camera cam)
    {
        if (cam == null)
        {
            return;
        }
        
        // Renders the camera once into a new texture, freeing an earlier screenshot on uiTex. uvRect
        // is in 0..1 units, so (0, 0, 0.5, 0.5) shows the lower-left quarter.
        if (uiTex.mainTexture is RenderTexture old && old.name == "ScreenShot")
        {
            GameObject.Destroy(old);
        }
        // Uses a 16-bit depth buffer at the camera's pixel size. The camera renders once, and its
        // target is reset so it draws to the screen again.
        RenderTexture rt = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 16) { name = "ScreenShot" };
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = null;

        uiTex.mainTexture = rt;
        uiTex.uvRect = new Rect(x, y, width, height);
    }

    /// <summary>
    /// 摄像机截图
    /// </summary>
    public void ScreenShot(GameObject go, UITexture uiTex, Camera cam)
    {
        if(cam == null)
        {
            return;
        }
        // Only objects with a SphereCollider are framed; otherwise nothing changes.
        SphereCollider sphereColl = go.GetComponent<SphereCollider>();
        if(sphereColl == null)
        {
            return;
        }

        // Projects the collider's bounds corners to screen pixels and converts them to 0..1 uv
        // values, taking the smaller coordinate per axis because projection can swap them. For
        // example, corners at (480, 270) and (1440, 810) on a 1920x1080 screen give uvRect (0.25,
        // 0.25, 0.5, 0.5).
        Vector3 crystalMin = cam.WorldToScreenPoint(sphereColl.bounds.min);
        Vector3 crystalMax = cam.WorldToScreenPoint(sphereColl.bounds.max);

        float minX = crystalMin.x < crystalMax.x ? crystalMin.x / Screen.width : crystalMax.x / Screen.width;
        float minY = crystalMin.y < crystalMax.y ? crystalMin.y / Screen.height : crystalMax.y / Screen.height;
        float width = Mathf.Abs(crystalMax.x - crystalMin.x) / Screen.width;
        float height = Mathf.Abs(crystalMax.y - crystalMin.y) / Screen.height;

        if (uiTex.mainTexture is RenderTexture old && old.name == "ScreenShot")
        {
            GameObject.Destroy(old);
        }
        RenderTexture rt = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 16) { name = "ScreenShot" };
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = null;

        uiTex.mainTexture = rt;
        uiTex.uvRect = new Rect(minX, minY, width, height);
    }

    /// <summary>
    /// 替换 UITexture3D
    /// </summary>
    public GameObject SetCharacterTexture(string name, GameObject parentObj)
    {
        // Loads a character model. When parentObj is given, the model is parented there and gets a
        // UISortBehavior ordered against parentObj's UISprite, else the nearest UISprite above it,
        // else parentObj's UITexture. Without parentObj the model is returned unparented and
        // unsorted.
        GameObject objcharacter = Singleton<Engine.CharacterManager>.Instance.Load(name, true);
        if (parentObj != null)
        {
            objcharacter.transform.parent = parentObj.transform;
            UISortBehavior sortBehavior = objcharacter.AddComponent<UISortBehavior>();
            UISprite sprite = parentObj.GetComponent<UISprite>();
            if (sprite == null)
            {
                sprite = objcharacter.GetComponentInParent<UISprite>();
            }
            if (sprite == null)
            {
                UITexture texture = parentObj.GetComponent<UITexture>();
                if (parentObj != null) 
                    sortBehavior.widgetInFrontOfMe = texture;
            }
            else
            {
                if (parentObj != null) 
                    sortBehavior.widgetInFrontOfMe = sprite;
            }
        }
        return objcharacter;
    }

    public void UseCharacterShader(GameObject obj, string name)
    {
        // Needs the UISortBehavior added by SetCharacterTexture and an Engine.Character on obj.
        obj.GetComponent<UISortBehavior>().alwaysUpdate = true;//临时
        obj.GetComponent<Engine.Character>().useShader(name);
    }

    /// <summary>
    /// 判断 是否为 不为空
    /// </summary>
    public bool ifGameObjeHave(UnityEngine.Object obj)
    {
        // Uses Unity's overloaded ==, so a destroyed object also counts as absent.
        return obj == null ? false : true;
    }

    //得到鼠标或手指的位置
    public Vector3 GetTouchPosition()
    {
        UIRoot uiRoot = GameObject.Find("UI Root").GetComponent<UIRoot>();

        // Android returns the first touch, or zero when there is no touch. The Windows editor
        // returns the mouse position, and every other platform, including other editors, returns
        // zero.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
                return Input.GetTouch(0).position;
            else
                return Vector3.zero;
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return Input.mousePosition;
        }

        return Vector3.zero;
    }

    public void ChangePanelOffSet(UIPanel panel, float x, float y)
    {
        // Shifts what a clipped panel shows, for example to scroll its content; the panel itself
        // is not moved.
        panel.clipOffset = new Vector2(x, y);
    }

    public void ChangePanelOffSet(GameObject _panel, float x, float y)
    {
        UIPanel panel = _panel.GetComponent<UIPanel>();
        panel.clipOffset = new Vector2(x, y);
    }

    /// <summary>
    /// Moves the object 10 world units up after 0.3 s, and at the same time scales it to 1.3 over
    /// 0.3 s ("scale" wins over the x, y and z values).
    /// </summary>
    public void SetYuanITweenAnim(GameObject _obj)
    {
        Hashtable _hash = new Hashtable();
        _hash.Add("time", 0.5f);
        _hash.Add("delay", 0.3f);
        _hash.Add("easeType", iTween.EaseType.easeOutCirc);

        float _addY = _obj.transform.position.y + 10;

        _hash.Add("y", _addY);

        iTween.MoveTo(_obj, _hash);

        Hashtable _hash2 = new Hashtable();
        // The scale step starts immediately and ends as the move begins; the move itself lasts 0.5
        // s with easeOutCirc.
        _hash2.Add("time", 0.3);
        _hash2.Add("easeType", iTween.EaseType.linear);
        _hash2.Add("scale", new Vector3(1.3f, 1.3f, 1.3f));
        _hash2.Add("x", 1);
        _hash2.Add("y", 1);
        _hash2.Add("z", 1);

        iTween.ScaleTo(_obj, _hash2);
    }

}
