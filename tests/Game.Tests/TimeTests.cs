/*
 * Tests GameTime against a server time set in a chosen time zone, along with its duration and day
 * formats and TimerManager's countdown timers. InZone switches the process time zone through TZ
 * and resets the private server offset by reflection. It restores both even when the body fails,
 * so later tests see the original zone and offset.
 */
using System;
using Scorpio;
using SimpleJson;
using UnityEngine;
using Xunit;

public class TimeTests : EngineTest
{
    /// <summary>Runs body with the device in the given time zone and a fresh server-time offset.</summary>
    static void InZone(string zone, Action body)
    {
        var offset = typeof(GameTime).GetField("_serverTimeOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        string tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", zone);
        // Clears the cached local zone so TimeZoneInfo.Local picks up the new TZ.
        TimeZoneInfo.ClearCachedData();
        offset.SetValue(null, 0.0);
        try { body(); }
        finally
        {
            offset.SetValue(null, 0.0);
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void ServerTimeFollowsTheServerInAnyZoneAndFormats()
    {
        InZone("Asia/Tokyo", () =>
        {
            // Confirms the zone switch took effect before any local-time result is relied on.
            Assert.Equal(TimeSpan.FromHours(9), TimeZoneInfo.Local.BaseUtcOffset);
            // 03:10 UTC is 12:10 in Tokyo.
            long server = new DateTimeOffset(2024, 3, 5, 3, 10, 0, TimeSpan.Zero).ToUnixTimeSeconds();
            GameTime.UpdateServerTime(new JsonObject { { "curServerTime", server } });

            // Allows up to 5 s for time passing during the test.
            Assert.InRange(GameTime.GetCurServerScecond() - server, 0, 5);
            Assert.InRange(GameTime.GetCurServerMillisecond() - server * 1000.0, 0, 5000);
            DateTime now = GameTime.CurServerDateTime();
            // Truncates to the minute before comparing, so elapsed seconds do not matter.
            Assert.Equal(new DateTime(2024, 3, 5, 12, 10, 0), now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMinute)));
            Assert.Equal("2024年03月05日12时", GameTime.TimeCompare((int)server));
            // LeftTime counts the seconds until the given local time. 12:30 is 1200 s ahead of
            // 12:10, and 15:00 is 10200 s ahead. 12:05 has already passed, so it wraps to the next
            // day: 86400 − 300 = 86100.
            Assert.InRange(GameTime.LeftTime(12, 30, 0), 1190, 1200);
            Assert.InRange(GameTime.LeftTime(12, 5, 0), 86100 - 10, 86100);
            Assert.InRange(GameTime.LeftTime(15, 0, 0), 10200 - 10, 10200);
        });
    }

    [Fact]
    public void DurationsFormat()
    {
        Assert.Equal("01:02:05", GameTime.SecToTimeStr(3725));
        // Negative durations clamp to zero.
        Assert.Equal("00:00:00", GameTime.SecToTimeStr(-5));
        Assert.Equal("01时：02分：05秒", GameTime.SecToTimeStrChinese(3725));
        Assert.Equal("01:02:05", GameTime.SecToDaysStr(3725));
        // 90000 s is 25 h, yet it shows as 2 days, so a partial day counts up.
        Assert.Equal("2天", GameTime.SecToDaysStr(90000));
        Assert.Equal("1天01时00分", GameTime.SecToIapTimeStr(90000));
        Assert.Equal("01时02分05秒", GameTime.SecToIapTimeStr(3725));
        // 129600 s is 36 h, which is 1.5 days.
        Assert.Equal(1.5, GameTime.SecToDaysNew(129600));

        DateTime now = DateTime.Now;
        Assert.InRange(GameTime.GetVitality(false, now.AddHours(-1).ToString("s"), now.AddHours(1).ToString("s")), 3590, 3600);
        Assert.InRange(GameTime.GetVitality(true, now.AddHours(-1).ToString("s"), now.AddHours(1).ToString("s")), -82800, -82790);
        Assert.Equal((int)now.DayOfWeek, GameTime.GetDayOfWeekInt());
    }

    [Fact]
    public void TimersTickTheirWidgetsThenCallBackWithTheirTable()
    {
        var bar = new GameObject("Bar");
        var slider = bar.AddComponent<UISlider>();
        var label = new GameObject("Time").AddComponent<UILabel>();
        var island = new GameObject("Island").AddComponent<UILabel>();
        var table = Table("id", 7);
        object got = null;
        int gone = 0;
        // The build timer has 2.5 s left of 10. After one 0.5 s frame the label shows 2 s and the
        // slider (10 − 2) / 10 = 0.8.
        TimerManager.Register(2.5f, 10f, new ScriptFunction(Launch.Script, args => got = args[0]), "build", bar, label, table);
        TimerManager.Register(1f, 1f, new ResManager.tableDelegate(t => gone++), "gone", null, null, null);
        // The island label shows 61 − 0.5 = 60.5 s as 00:01:00.
        TimerManager.Register(61f, 100f, null, "island", bar, null, null, island);
        // Unregistered before any frame, so its callback never runs.
        TimerManager.UnRegister("gone");

        Frames(1, 0.5f);
        Assert.Equal("00:00:02", label.text);
        Assert.Equal(0.8f, slider.value, 3);
        Assert.Equal("00:01:00", island.text);
        Frames(4, 0.5f);
        Assert.Equal("00:00:00", label.text);
        // The label reaches zero after 2.5 s, but the callback fires one frame later, at 3 s.
        Assert.Null(got);
        Frames(1, 0.5f);
        Assert.Same(table, got);
        // A finished timer is removed from timerList.
        Assert.False(TimerManager.timerList.ContainsKey("build"));
        Assert.Equal(0, gone);
        // Removes the island timer, which is still running when the test ends.
        TimerManager.UnRegister("island");
    }
}
