using System;
using System.Diagnostics;
using System.Net.Http;

/// <summary>
/// The time from a time server: the Date header of its HTTP answer, moved on by the time since it
/// was got. The server is the TIME_SERVER_URL setting; unset, no network is tried.
/// </summary>
public static class IdleTime
{
    private static DateTime serverTime;
    private static readonly Stopwatch sinceSet = new Stopwatch();
    private static bool timeSet = false;

    public static bool SetTime()
    {
        timeSet = false;
        string url = Environment.GetEnvironmentVariable("TIME_SERVER_URL");
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        try
        {
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(2);
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.Headers.Date.HasValue)
                    {
                        serverTime = response.Headers.Date.Value.LocalDateTime;
                        sinceSet.Restart();
                        timeSet = true;
                    }
                }
            }
        }
        catch (Exception)
        {
            // No answer in time: the caller falls back to the system clock.
        }
        return timeSet;
    }

    public static DateTime GetTime()
    {
        return serverTime + sinceSet.Elapsed;
    }

    public static bool TimeSet()
    {
        return timeSet;
    }
}
