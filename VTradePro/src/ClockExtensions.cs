/*
 * Extension methods that sort the clock's current time of day into fixed windows: before noon,
 * 9:15 to 9:30 inclusive, and from 16:06 onward.
 */
using System;
using VTradePro.Global;

public static class ClockExtensions
{
    public static bool IsEarlyTrading(this IClock clock)
    {
        return clock.Now.TimeOfDay < new TimeSpan(12, 0, 0);
    }
    public static bool IsEarlyMakeMatch(this IClock clock)
    {
        var dateTime = clock.Now;
        return dateTime.TimeOfDay >= new TimeSpan(9, 15, 0) && dateTime.TimeOfDay <= new TimeSpan(9, 30, 0);   
    }

    public static bool IsEveningMakeMatch(this IClock clock)
    {
        return clock.Now.TimeOfDay >= new TimeSpan(16, 6, 0);
    }
}
