/*
 * Binds a MonoBehaviour's lifecycle to Lua functions looked up by path in GameData.scriptEnv,
 * under the name held in luaScript. Initialize fetches the functions, any of which may be absent,
 * and hands the GameObject to a Lua loadObject function when there is one. Each Unity event then
 * calls its function only if it was found. Awake initializes from the luaScript value set at that
 * moment, unless Initialize has already run.
 */
using UnityEngine;
using XLua;

public class LuaComponent : MonoBehaviour
{
    public delegate void LuaLoadBool(bool isPause);

    /// <summary>
    /// Marked for XLua so a Lua function can be fetched as this delegate type.
    /// </summary>
    [CSharpCallLua]
    public delegate void LuaLoadGameObject(GameObject gameobject);

    #region Lua主动去调这些函数
    private const string StringOnEnable = "OnEnable";
    private const string StringAwake = "Awake";
    private const string StringStart = "Start";
    private const string StringUpdate = "Update";
    private const string StringOnDestroy = "OnDestroy";
    private const string StringOnDisable = "OnDisable";
    private const string StringOnApplicationQuit = "OnApplicationQuit";
    private const string StringOnApplicationFocus = "OnApplicationFocus";
    private const string StringOnApplicationPause = "OnApplicationPause";

    private System.Action onEnable;
    private System.Action awake;
    private System.Action start;
    private System.Action update;
    private System.Action onDestroy;
    private System.Action onDisable;
    private System.Action onApplicationQuit;
    private System.Action onApplicationFocus;
    private LuaLoadBool onApplicationPause;
    #endregion

    public string luaScript;
    /// <summary>
    /// Set at the end of Initialize; stops Awake from initializing twice and makes a repeat
    /// Initialize run OnEnable itself.
    /// </summary>
    bool inited = false;

    /// <summary>
    /// 初始化几个函数
    /// </summary>
    public void Initialize()
    {

        onEnable = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".onEnable");
        awake = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".awake");
        start = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".start");
        update = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".update");
        onDestroy = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".onDestroy");
        onDisable = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".onDisable");
        onApplicationQuit = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".onApplicationQuit");
        onApplicationFocus = GameData.scriptEnv.GetInPath<System.Action>(luaScript + ".onApplicationFocus");
        onApplicationPause = GameData.scriptEnv.GetInPath<LuaLoadBool>(luaScript + ".onApplicationPause");

        // Called from Awake (not yet inited), Unity's own OnEnable follows; a caller's later
        // Initialize comes after that call, so OnEnable runs here.
        if (inited)
            OnEnable();
        // When present, loadObject receives this GameObject once per Initialize call.
        LuaLoadGameObject luaLoad = GameData.scriptEnv.GetInPath<LuaLoadGameObject>(luaScript + ".loadObject");
        if(luaLoad!=null)
        luaLoad(this.gameObject);
        inited = true;
    }
    /// <summary>
    /// 应用程序退出
    /// </summary>
    private void OnApplicationQuit()
    {

        if (onApplicationQuit != null)
            onApplicationQuit();
    }

    /// <summary>
    /// 应用获得或失去焦点
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        // The focus flag is not passed on to Lua.
        if (onApplicationFocus != null)
            onApplicationFocus();
    }

    /// <summary>
    /// 应用挂起
    /// </summary>
    /// <param name="pause"></param>
    private void OnApplicationPause(bool pause)
    {

        if (onApplicationPause != null)
        {
            onApplicationPause(pause);
        }
    }

    private void Awake()
    {
        if (!inited)
        {
            Initialize();
        }
        // Runs after the lookups above, so the Lua awake function is found even on the first
        // Awake.
        if (awake != null)
            awake();
    }

    void OnEnable()
    {
        if (onEnable != null)
            onEnable();
    }
    void OnDisable()
    {
        if (onDisable != null)
            onDisable();
    }
    void Start()
    {
        if (start != null)
            start();
    }

   void Update()
    {
        if (update != null)
            update();
    }

   void OnDestroy()
    {
        if (onDestroy != null)
            onDestroy();
    }
}
