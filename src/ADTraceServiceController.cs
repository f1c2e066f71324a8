using System;
using System.Collections.Generic;

/// <summary>
/// Client of the ad-trace service: reports game events of this device (login, purchase) so the
/// service can attribute them. Reports are fire-and-forget; a failed one is dropped.
/// </summary>
public static class ADTraceServiceController
{
    public static string ServerHost { get; private set; }

    static RestServiceClient client { get; set; }

    /// <summary>
    /// Must run before any report; reports made earlier are dropped.
    /// </summary>
    public static void Init(string host)
    {
        ServerHost = host.TrimEnd('/');
        client = new RestServiceClient();
        client.Timeout = 30;
    }

    /// <summary>
    /// value is the event's figure, such as a purchase's price; "" when the event has none.
    /// </summary>
    public static async void sendGameDeviceEvent(string eventName, string value)
    {
        if (client == null)
        {
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["event"] = eventName;
        data["value"] = value;
        try
        {
            await client.PostJson(ServerHost + "/api/gameDeviceEvent", new Dictionary<string, string>(), data);
        }
        catch (Exception e)
        {
            DebugLog.Log("AD trace report \"" + eventName + "\" dropped: " + e.Message);
        }
    }
}
