// Stand-in for the Amplitude analytics SDK: each event is printed as a log line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    static readonly Amplitude s_Instance = new Amplitude();

    public static Amplitude Instance
    {
        get { return s_Instance; }
    }

    public void logEvent(string eventName)
    {
        Debug.Log("Amplitude: " + eventName);
    }

    public void logEvent(string eventName, IDictionary<string, object> properties)
    {
        Debug.Log("Amplitude: " + eventName + " {" + string.Join(", ", properties.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
