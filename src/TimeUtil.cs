/*
 * Time helpers measured against the game's server time rather than the local clock. Remaining time
 * until an end moment is floored at zero. It can also be expressed as a fraction of a start-to-end
 * span, or formatted as hours:minutes:seconds rounded to the nearest second.
 */
using System;
using Data;

public static class TimeUtil
{
    public static TimeSpan getTimeRemaining(DateTime eTime)
    {
        DateTime curTime = GameData.gameData.ServerTime;

        if (curTime > eTime)
            return new TimeSpan(0);
        else
            return eTime - curTime;
    }


    public static string getTimeRemainingStr(DateTime eTime)
    {
        return getTimeStr(getTimeRemaining(eTime).TotalMilliseconds);
    }

    /// <summary>
    /// Fraction of the span still left. For a 10-minute span with 6 minutes remaining the result is
    /// 0.6; once the end has passed it is 0. Before the start it exceeds 1, e.g. 15 minutes left
    /// gives 1.5. An empty or reversed span returns 0 before any division.
    /// </summary>
    public static float getTimeRemainingPercent(DateTime sTime, DateTime eTime)
    {
        if (eTime <= sTime)
            return 0;
        else
            return (float)(getTimeRemaining(eTime).TotalMilliseconds / (eTime - sTime).TotalMilliseconds);
    }

    public static TimeSpan getTotalTime(DateTime sTime, DateTime eTime)
    {
        if (eTime <= sTime)
            return new TimeSpan(0);
        else
            return eTime - sTime;
    }

    public static string getTimeStr(double ms)
    {
        int itMS = 1 * 1000;
        int itMin = itMS * 60;
        int itHour = itMin * 60;

        // Adding half a second makes the truncating divisions round: 1499 ms gives "00:00:01" and
        // 1500 ms gives "00:00:02". Hours are padded to two digits but not capped, so 100 hours
        // prints "100:00:00".
        ms += 500d;

        int hour = (int)(ms / itHour);
        int min = (int)((ms - hour * itHour) / itMin);
        int sec = (int)((ms - hour * itHour - min * itMin) / itMS);

        string ret;
        string minStr;
        string secStr;

        ret = hour.ToString();
        minStr = "0" + min.ToString();
        secStr = "0" + sec.ToString();

        minStr = minStr.Substring(minStr.Length - 2, 2);
        secStr = secStr.Substring(secStr.Length - 2, 2);

        ret = ret.Length < 2 ? "0" + ret : ret;

        return ret + ":" + minStr + ":" + secStr;
    }
}
