using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single persistent analytics sender; events go out through the Amplitude SDK.
/// </summary>
public class AmplitudeManager : MonoBehaviour {
    public static AmplitudeManager instance;

	void Awake ()
	{
		if(instance==null)
		{
			instance =this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void LogEvent (string eventName)
	{
		Amplitude.Instance.logEvent(eventName);
	}

	public void LogEvent (string eventName, string property, int value)
	{
		Amplitude.Instance.logEvent(eventName, new Dictionary<string, object> { { property, value } });
	}
}
