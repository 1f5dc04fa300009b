/*
 * Keeps the music, sound and shadow switches as ints, loads them from PlayerPrefs with a default
 * of 1, saves them back through the properties, and applies the shadow switch to a stored
 * directional light. Each UpdateSettings call counts one frame and turns the count into an FPS
 * sample every half second. After BeginCheckFPS arms a check, ten samples are averaged, and an
 * average under 30 opens a confirmation UI whose callback turns shadows off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏设置数据
/// </summary>
public static class GameSettings
{
    /// <summary>
    /// 计算FPS
    /// </summary>
    
    private static float f_LastInterval;

    private static float f_Fps;

    /// <summary>
    /// 背景音乐是否打开
    /// </summary>
    public static int musicOn = 1;

    /// <summary>
    /// 声音是否打开
    /// </summary>
    public static int soundOn = 1;

    /// <summary>
    /// 阴影是否打开
    /// </summary>
    public static int shadowOn = 1;

    /// <summary>
    /// 背景音乐是否打开
    /// </summary>
    public static int MusicOn
    {
        get
        {
            return musicOn;
        }
        // Saves under the "Music" key, which InitSettings reads back on the next start.
        set
        {
            musicOn = value;
            PlayerPrefs.SetInt("Music", value);
        }
    }

    public static int SoundOn
    {
        get
        {
            return soundOn;
        }
        set
        {
            soundOn = value;
            PlayerPrefs.SetInt("Sound", value);
        }
    }

    public static int ShadowOn
    {
        get
        {
            return shadowOn;
        }
        set
        {
            shadowOn = value;
            PlayerPrefs.SetInt("Shadow", value);
        }
    }

    /// <summary>
    /// 初始化基础设置
    /// </summary>
    public static void InitSettings()
    {
        // Starts the FPS window now, so the first sample covers only frames counted after this
        // call.
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;

        musicOn = PlayerPrefs.GetInt("Music", 1);
        soundOn = PlayerPrefs.GetInt("Sound", 1);
        shadowOn = PlayerPrefs.GetInt("Shadow", 1);

        // Re-applies the loaded shadow switch to any light stored earlier; does nothing while none
        // is stored.
        SetDirectionalLight(directionalLight);
    }

    /// <summary>
    /// 游戏中设置
    /// </summary>
    public static void ChangeSettings(SimpleJson.JsonObject json)
    {
        if (json.ContainsKey("Music"))
        {
            MusicOn = System.Convert.ToInt32(json.TryGet("Music"));
        }

        if (json.ContainsKey("Sound"))
        {
            SoundOn = System.Convert.ToInt32(json.TryGet("Sound"));
        }

        if (json.ContainsKey("Shadow"))
        {
            ShadowOn = System.Convert.ToInt32(json.TryGet("Shadow"));
            // Only a shadow change needs the light updated; music and sound are just stored and
            // saved.
            SetDirectionalLight(directionalLight);
        }
    }

    /// <summary>
    /// 更新设置
    /// </summary>
    public static void UpdateSettings()
    {
        UpdateFPS();
        CheckFPS();
    }

    /// <summary>
    /// 开始检查FPS画质
    /// </summary>
    public static void BeginCheckFPS()
    {
        // Once any shadow value has been saved through ShadowOn, the check is not armed again.
        if (PlayerPrefs.HasKey("Shadow"))
        {
            return;
        }
        // A non-negative start time arms CheckFPS; clearing the list drops samples left from an
        // earlier check.
        beginCheckTime = Time.realtimeSinceStartup;
        fpsList.Clear();
    }

    /// <summary>
    /// 开始检查FPS
    /// </summary>
    private static void CheckFPS()
    {
        if (beginCheckTime < 0)
        {
            return;
        }

        // Nothing is decided before ten samples exist; samples averaging 24 FPS open the prompt,
        // 45 do not.
        if (fpsList.Count >= 10)
        {
            float all = 0f;
            for (int i = 0; i < fpsList.Count; i++)
            {
                all += fpsList[i];
            }

            if (all / fpsList.Count < 30)
            {
                // Runs once the ConfirmUI object is ready, handing its script's Init these
                // arguments plus the closed callback.
                ResManager.comDelegate FPSCheck = (GameObject go, Scorpio.ScriptObject com) =>
                {
                    ResManager.voidDelegate closed = () =>
                    {
                        // Saving 0 also writes the "Shadow" key, so BeginCheckFPS will not arm the
                        // check again.
                        ShadowOn = 0;
                        if (directionalLight != null)
                        {
                            directionalLight.shadows = LightShadows.None;
                        }
                    };

                    ScriptComponent script = go.GetComponent<ScriptComponent>();
                    script.CallScorpioScriptFunction("Init", "162511", "162512", null, "162491", closed, null, null);
                };

                Singleton<UIManager>.Instance.ShowUI("ConfirmUI", FPSCheck);
            }
            // Disarmed whatever the average, so each armed check gives one decision.
            beginCheckTime = -1f;
            fpsList.Clear();
        }
    }

    /// <summary>
    /// 设置主光源
    /// </summary>
    public static void SetDirectionalLight(Light l)
    {
        directionalLight = l;
        if (directionalLight != null)
        {
            // Only the value 1 gives hard shadows; any other value turns them off.
            if (ShadowOn == 1)
            {
                directionalLight.shadows = LightShadows.Hard;
            }
            else
            {
                directionalLight.shadows = LightShadows.None;
            }
        }
    }

    private static Light directionalLight = null;
    /// <summary>
    /// 刷新间隔
    /// </summary>
    private static float f_UpdateInterval = 0.5f;
    /// <summary>
    /// 记录帧数
    /// </summary>
    private static int i_Frames = 0;
    /// <summary>
    /// 开始检查帧数
    /// </summary>
    private static float beginCheckTime = -1f;
    /// <summary>
    /// 帧数list
    /// </summary>
    private static List<float> fpsList = new List<float>();
    private static Rect fpsRect = new Rect(10, 70, 200, 200);
    private static Rect resolutionRect = new Rect(100, 70, 200, 200);

    private static void UpdateFPS()
    {
        //计算帧数
        ++i_Frames;
        // Example: 31 frames counted when 0.52 s have passed since the last sample gives about
        // 59.6 FPS.
        if (Time.realtimeSinceStartup > (f_LastInterval + f_UpdateInterval))
        {
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);

            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;

            // Samples are kept only while a check is armed and the UI manager holds exactly one
            // UI.
            if (beginCheckTime > 0f && Singleton<UIManager>.Instance.UIs.Count == 1)
            {
                fpsList.Add(f_Fps);
            }
        }
    }
}
