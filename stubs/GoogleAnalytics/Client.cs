// Plain stand-in for the analytics client: prints each event hit instead of sending it.
using UnityEngine;

namespace GoogleAnalytics
{
    public static class Client
    {
        public static void SendEventHit(string category, string action, string label = null, long value = -1)
        {
            EngineHost.Print("GA event " + category + " / " + action + (label == null ? "" : " / " + label) + (value < 0 ? "" : " / " + value));
        }
    }
}
