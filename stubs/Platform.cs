// Stand-ins for the platform services: the ad banner (AdManagerV3: no banner is shown), analytics
// (DWATTHelper, DWATTLight: the events are logged), and the device's local notifications
// (LocalPushNotification: the scheduled pushes are kept in a list).
using System.Collections.Generic;
using UnityEngine;

public static class AdManagerV3
{
    public static float GetBannerHeightInPixel() { return 0f; }
}

public static class DWATTHelper
{
    public static void startStageEvent(string stage) { Debug.Log("[Analytics] stage start " + stage); }

    public static void endStageEvent(bool success, int starCount) { Debug.Log(string.Format("[Analytics] stage end {0} {1}", success, starCount)); }

    public static void logEvent(string name, params object[] values)
    {
        Debug.Log(string.Format("[Analytics] {0} {1}", name, string.Join(" ", values)));
    }
}

public static class DWATTLight
{
    public static void logEvent(string name, string value, string tag) { Debug.Log(string.Format("[Analytics] {0} {1} {2}", name, value, tag)); }
}

public static class LocalPushNotification
{
    /// <summary>The pushes scheduled on the device.</summary>
    public static readonly List<string> Scheduled = new List<string>();

    public static void RegisterDailyPush()
    {
        Scheduled.Remove("daily");
        Scheduled.Add("daily");
    }

    public static void RemoveAllPush() { Scheduled.Clear(); }
}
