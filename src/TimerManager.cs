/*
 * Runs named countdown timers that drive UI and fire a callback. Register stores a TimerItem under
 * an id and replaces any earlier timer with that id. Update lowers each timer's leftTime by frame
 * time and refreshes its island label, or its slider and time text. On a later frame, once
 * leftTime is zero or below, Update unregisters the timer and then calls its callback with the
 * stored ScriptTable.
 */
using UnityEngine;
using System.Collections.Generic;
using Scorpio;

/// <summary>
/// totalTime is used only to compute the slider fraction.
/// </summary>
public class TimerItem
{
    public GameObject slider;
    public float leftTime;
    public float totalTime;
    public float delayTime;
    public object callback;
    public ScriptTable table;
    public string key;
    public UILabel timeText;
    public UILabel islandLabel;
    public TimerItem(float time, float totaltime, object callback, GameObject slider, UILabel timeTxt, ScriptTable table, UILabel islandLabel)
    {
        this.leftTime = time;
        this.totalTime = totaltime;
        this.callback = callback;
        this.slider = slider;
        this.table = table;
        this.timeText = timeTxt;
        this.islandLabel = islandLabel;
    }
}

public class TimerManager : Singleton<TimerManager>
{
    /// <summary>
    /// Static, so timers can be registered and removed without holding the instance; all callers
    /// share one table.
    /// </summary>
    public static Dictionary<string, TimerItem> timerList = new Dictionary<string, TimerItem>();

    void Update()
    {
        // A copy of the keys, so a finished timer's removal does not stop the others this frame.
        foreach (string key in new List<string>(timerList.Keys))
        {
            if (!timerList.TryGetValue(key, out TimerItem item))
            {
                continue;
            }
            // The last decrement can push leftTime below zero, which is why the displayed seconds
            // are clamped at 0. Expiry is handled on the next frame, not on this one.
            if (item.leftTime > 0)
            {
                item.leftTime -= Time.deltaTime;
                // When an island label is present it takes precedence, and the slider and time
                // text are left alone.
                if (item.islandLabel != null)
                {
                    int secs = (int)item.leftTime;
                    item.islandLabel.text = GameTime.SecToTimeStr(secs < 0 ? 0 : secs);
                }
                else if (item.slider != null)
                {
                    UISlider uislider = item.slider.GetComponent<UISlider>();
                    if (uislider)
                    {
                        // The fraction shows elapsed time. For example, totalTime 10 and leftTime
                        // 2.5 give 0.75.
                        uislider.value = 1 - item.leftTime / item.totalTime;
                    }
                    if (item.timeText != null)
                    {
                        int secs = (int)item.leftTime;
                        item.timeText.text = GameTime.SecToTimeStr(secs<0?0:secs);
                    }
                }
            }
            else
            {
                ResManager.tableDelegate cb = null;
                if (item.callback == null)
                {
                    cb = null;
                }
                else if (item.callback.GetType() == typeof(ResManager.tableDelegate))
                {
                    cb = (ResManager.tableDelegate)item.callback;
                }
                else if (item.callback.GetType() == typeof(ScriptFunction))
                {
                    // A script function is wrapped so it can be called like a tableDelegate with
                    // the same table. A callback of any other type is never called.
                    cb = (ret) =>
                    {
                        ((ScriptFunction)item.callback).call(ret);
                    };
                }
                // Removing the timer before calling back lets the callback register the same id
                // again without that new timer being deleted.
                UnRegister(key);
                if (cb != null)
                {
                    cb(item.table);
                }
            }
        }
    }

    public static void Register(float leftTime, float totalTime, object callback, string timerId,
        GameObject slider, UILabel timeTxt, ScriptTable st, UILabel islandLabel = null)
    {
        // The instance's Update ticks timerList, so it is created with the first timer.
        _ = Instance;
        // A replaced timer is dropped without its callback being called.
        if (timerList.ContainsKey(timerId))
        {
            timerList.Remove(timerId);
        }
        TimerItem item = new TimerItem(leftTime, totalTime, callback, slider, timeTxt, st, islandLabel);
        timerList.Add(timerId, item);
    }

    public static void UnRegister(string timerId)
    {
        // An unknown id is ignored.
        if (timerList.ContainsKey(timerId))
        {
            timerList.Remove(timerId);
        }
    }
}
