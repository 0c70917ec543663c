using System;

public static class ServerTime
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static double GetTimestamp()
    {
        return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }
}
