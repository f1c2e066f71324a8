using System;

/// <summary>
/// Time helpers for server-given times.
/// </summary>
public static class TimeProc
{
    /// <summary>
    /// The realms keep one clock for every player: UTC+8, the servers' home time.
    /// </summary>
    private static readonly TimeSpan m_tsRealmOffset = TimeSpan.FromHours(8);

    /// <summary>
    /// Gives the wall-clock time of the realm for a server time, so every player sees the same
    /// cutoff whatever the device's zone. A time without a zone is taken as realm time already.
    /// </summary>
    public static DateTime ToRealmTimeZone(DateTime time)
    {
        if (time.Kind == DateTimeKind.Unspecified)
        {
            return time;
        }
        return DateTime.SpecifyKind(time.ToUniversalTime() + m_tsRealmOffset, DateTimeKind.Unspecified);
    }
}
