// Stand-in for the GameAnalytics (GA) Unity SDK, written for this project from the game's calls:
// design events are written to the log; nothing is sent.
using UnityEngine;

public class GA
{
    public static GA_API API { get; } = new GA_API();

    public class GA_API
    {
        public GA_Design Design = new GA_Design();
    }

    public class GA_Design
    {
        public void NewEvent(string eventName) { Debug.Log("GA event: " + eventName); }
    }
}
