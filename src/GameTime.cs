/*
 * Converts between device time, server time and epoch-second values, and formats durations for
 * display. UpdateServerTime records, from the first server reply carrying curServerTime, the gap
 * in milliseconds between the server clock and device UTC; the server-time getters,
 * CurServerDateTime and LeftTime add that gap to the device clock. The other methods turn epoch
 * seconds into local DateTime values, split second counts into days, hours, minutes and seconds,
 * and compare the device clock with parsed time strings.
 */
using System;
using UnityEngine;

/// <summary>
/// 时间相关
/// </summary>
public static class GameTime
{
    private static DateTime DateTime_1970 = DateTime.Parse("1970-1-1");
    //此处存储的是时间误差
    private static double _serverTimeOffset = 0;

    /// <summary>
    /// 设置时间刻度
    /// </summary>
    public static void SetTimeScale(float timeScale)
    {
        GameData.timeScale = timeScale;
        Time.timeScale = timeScale;
    }

    public static void UpdateServerTime(SimpleJson.JsonObject ret)
    {
        object result = ret.TryGet("curServerTime");
        // Only the first value is kept: once the offset is nonzero, later replies leave it
        // unchanged.
        if (result != null && _serverTimeOffset == 0)
        {
            // curServerTime is taken as seconds since 1970, hence the multiply by 1000 below.
            double time = Convert.ToDouble(result);
            // Offset = server time in ms minus the device's UTC time in ms, so UTC time plus this
            // offset gives server time.
            _serverTimeOffset = (time * 1000) - (DateTime.UtcNow - DateTime_1970).TotalMilliseconds;
        }
    }

    /// <summary>
    /// 获取当前的服务器时间，精确到秒
    /// </summary>
    /// <returns></returns>
    public static double GetCurServerScecond()
    {
        // Device UTC milliseconds since 1970 plus the stored offset; before any offset is set this
        // is just the device clock.
        double serverTimer = (DateTime.UtcNow - DateTime_1970).TotalMilliseconds + _serverTimeOffset;
        return serverTimer / 1000.0f;
    }

    /// <summary>
    /// 获取当前的服务器时间，精确到毫秒
    /// </summary>
    /// <returns></returns>
    public static double GetCurServerMillisecond()
    {
        double serverTimer = (DateTime.UtcNow - DateTime_1970).TotalMilliseconds + _serverTimeOffset;
        return serverTimer;
    }

    /// <summary>
    /// 根据服务器时间返回系统时间
    /// </summary>
    public static DateTime CurServerDateTime()
    {
        double serverTime = GetCurServerMillisecond();
        return CaculateOffsetDateTime_MS(serverTime);
    }

    public static DateTime CaculateOffsetDateTime_MS(double ms)
    {
        // ToLocalTime treats this unspecified-kind value as UTC, so the result is the epoch moment
        // shown in the device's time zone.
        DateTime ctime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        ctime = ctime.AddMilliseconds(ms).ToLocalTime(); //转换为当地时区的时间
        return ctime;
    }

    public static DateTime CaculateOffsetDateTime_S(int s)
    {
        DateTime ctime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        ctime = ctime.AddSeconds(s).ToLocalTime(); //转换为当地时区的时间
        return ctime;
    }

    public static string TimeCompare(int s)
    {
        DateTime dt = CaculateOffsetDateTime_S(s);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // D2 only sets a minimum width, so the year prints in full while month, day and hour get a
        // leading zero.
        sb.Append(string.Format("{0:D2}", dt.Year));
        sb.Append("年");
        sb.Append(string.Format("{0:D2}", dt.Month));
        sb.Append("月");
        sb.Append(string.Format("{0:D2}", dt.Day));
        sb.Append("日");
        sb.Append(string.Format("{0:D2}", dt.Hour));
        sb.Append("时");
        return sb.ToString();
    }

    public static string SecToTimeStr(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int day = 0;
        int hour = 0;
        int minute = 0;
        // Example: 3725 seconds gives 62 minutes and 5 seconds, then 1 hour 2 minutes, "01:02:05";
        // hours are not split into days, so 90000 gives "25:00:00".
        if (sec >= 60)
        {
            minute = sec / 60;
            sec = sec % 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
            minute = minute % 60;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(string.Format("{0:D2}", hour));
        sb.Append(":");
        sb.Append(string.Format("{0:D2}", minute));
        sb.Append(":");
        sb.Append(string.Format("{0:D2}", sec));
        return sb.ToString();
    }

    /// <summary>
    /// Same split as SecToTimeStr, with a unit character after each part and full-width colons
    /// between them.
    /// </summary>
    public static string SecToTimeStrChinese(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int day = 0;
        int hour = 0;
        int minute = 0;
        if (sec >= 60)
        {
            minute = sec / 60;
            sec = sec % 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
            minute = minute % 60;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(string.Format("{0:D2}", hour));
        sb.Append("时");
        sb.Append("：");
        sb.Append(string.Format("{0:D2}", minute));
        sb.Append("分");
        sb.Append("：");
        sb.Append(string.Format("{0:D2}", sec));
        sb.Append("秒");
        return sb.ToString();
    }

    public static string SecToDaysStr(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int day = 0;
        int hour = 0;
        int minute = 0;
        if (sec >= 60)
        {
            minute = sec / 60;
            sec = sec % 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
            minute = minute % 60;
        }
        if (hour >= 24)
        {
            day = hour / 24;
            hour = hour % 24;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // With at least one whole day only the day count plus one is shown: 86400 seconds gives
        // "2天", while 86399 gives "23:59:59".
        if (day > 0)
        {
            if (day + 1 < 10)
            {
                sb.Append(string.Format("{0:D1}", day + 1));
                sb.Append("天");
            }
            else
            {
                sb.Append(string.Format("{0:D2}", day + 1));
                sb.Append("天");
            }
            return sb.ToString();
        }
        sb.Append(string.Format("{0:D2}", hour));
        sb.Append(":");
        sb.Append(string.Format("{0:D2}", minute));
        sb.Append(":");
        sb.Append(string.Format("{0:D2}", sec));
        sb.Append(string.Empty);
        return sb.ToString();
    }

    public static string SecToIapTimeStr(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int day = 0;
        int hour = 0;
        int minute = 0;
        if (sec >= 60)
        {
            minute = sec / 60;
            sec = sec % 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
            minute = minute % 60;
        }
        if (hour >= 24)
        {
            day = hour / 24;
            hour = hour % 24;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // With days the seconds are dropped: 90061 seconds gives "1天01时01分"; under a day it shows
        // hours, minutes and seconds.
        if (day > 0)
        {
            if (day < 10)
            {
                sb.Append(string.Format("{0:D1}", day));
                sb.Append("天");
            }
            else
            {
                sb.Append(string.Format("{0:D2}", day));
                sb.Append("天");
            }
            sb.Append(string.Format("{0:D2}", hour));
            sb.Append("时");
            sb.Append(string.Format("{0:D2}", minute));
            sb.Append("分");
            return sb.ToString();
        }
        sb.Append(string.Format("{0:D2}", hour));
        sb.Append("时");
        sb.Append(string.Format("{0:D2}", minute));
        sb.Append("分");
        sb.Append(string.Format("{0:D2}", sec));
        sb.Append("秒");
        return sb.ToString();
    }

    /// <summary>
    /// Because the divisions are floating point, the result is sec / 86400 when that is at least 1
    /// and 0 below one day; 129600 gives 1.5.
    /// </summary>
    public static double SecToDaysNew(double sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        double day = 0;
        double hour = 0;
        double minute = 0;
        if (sec >= 60)
        {
            minute = sec / 60;
            sec = sec % 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
            minute = minute % 60;
        }
        if (hour >= 24)
        {
            day = hour / 24;
            hour = hour % 24;
        }
        return day;
    }

    public static string GetCurrentTime()
    {
        DateTime now = DateTime.Now;
        int hour = now.Hour;
        int minute = now.Minute;
        // Hour is unpadded and there is no separator: 9:05 gives "905", 14:30 gives "1430". Uses
        // the device clock, not server time.
        return hour.ToString() + string.Format("{0:D2}", minute);
    }

    /// <summary>
    /// Returns a signed number of seconds measured on the device clock; a time-only string parses
    /// to today's date.
    /// </summary>
    public static double GetVitality(bool isTrue, string time1, string time2)
    {
        DateTime pTime = DateTime.Parse(time1);
        DateTime rTime = DateTime.Parse(time2);

        if (DateTime.Now > pTime && DateTime.Now < rTime)
        {
            if (isTrue)
            {
                // Seconds until one day after time1, negative while that moment is still ahead; a
                // positive result is negated.
                TimeSpan ts1 = DateTime.Now.Subtract(pTime.AddDays(1));
                double value = ts1.TotalSeconds;
                return value <= 0 ? value : (value * -1);
            }
            else
            {
                // Seconds left until time2, as a positive value.
                TimeSpan ts1 = DateTime.Now.Subtract(rTime);
                double value = Math.Abs(ts1.TotalSeconds);
                return value;
            }
        }
        else
        {
            // Outside the interval the target is time1 if not yet passed, otherwise time1 plus one
            // day; the result is never positive. Example: 10:00 with time1 at 12:00 gives -7200.
            TimeSpan ts1 = DateTime.Now > pTime ? DateTime.Now.Subtract(pTime.AddDays(1)) : DateTime.Now.Subtract(pTime);
            double value = ts1.TotalSeconds;
            return value <= 0 ? value : value * -1;
        }
    }

    public static bool IsLastTime(int time, string time1, string time2)
    {
        // True when the local time of these epoch seconds is after time1 or before time2.
        DateTime targetTime = CaculateOffsetDateTime_S(time);
        DateTime lTime = DateTime.Parse(time1);
        DateTime nTime = DateTime.Parse(time2);
        if (targetTime > lTime || targetTime < nTime)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static double LeftTime(int targetHour, int minute, int second)
    {
        DateTime nowTime = CurServerDateTime();
        DateTime toTime;
        // If the target time has already been reached today, the countdown runs to that time
        // tomorrow.
        if (nowTime.TimeOfDay >= new TimeSpan(targetHour, minute, second))
        {
            DateTime tDate = nowTime.AddDays(1);
            toTime = new DateTime(tDate.Year, tDate.Month, tDate.Day, targetHour, minute, second);
        }
        else
        {
            toTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, targetHour, minute, second);
        }

        // Example: server time 23:00 with target 05:00:00 runs to tomorrow's 05:00, 21600 seconds;
        // any fraction of a second is kept.
        TimeSpan timeSpan = toTime - nowTime;

        return timeSpan.TotalMilliseconds / 1000d;
    }

    public static bool checkTwoDateod(float ltTime, float ntTime)
    {
        // Convert.ToInt32 rounds each float to the nearest whole second.
        DateTime nTime = CaculateOffsetDateTime_S(Convert.ToInt32(ntTime));
        DateTime lTime = CaculateOffsetDateTime_S(Convert.ToInt32(ltTime));

        // Only month and day are compared, so the same calendar day in different years counts as
        // the same; true means the days differ.
        if (nTime.Month == lTime.Month && nTime.Day == lTime.Day)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public static int GetDayOfWeekInt()
    {
        // DayOfWeek numbers Sunday as 0 through Saturday as 6, from the device's local date.
        int wd = Convert.ToInt32(System.DateTime.Now.DayOfWeek);
        return wd;
    }

    public static DateTime addWeekTime(int hour, int minute, int count)
    {
        // Today plus count days (negative goes back) at hour:minute:00 local time; the current
        // time of day is discarded.
        DateTime ltTime = DateTime.Now.AddDays(count);
        int y = ltTime.Year;
        int M = ltTime.Month;
        int d = ltTime.Day;
        DateTime tTime = new DateTime(y, M, d, hour, minute, 0);
        return tTime;
    }
}
