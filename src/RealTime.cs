/*
 * Static accessors for real elapsed time and frame delta that ignore Time.timeScale.
 */
using UnityEngine;

public class RealTime : MonoBehaviour{
    public static float time{
        get{
            return Time.unscaledTime;
        }
    }
    public static float deltaTime{
        get{
            return Time.unscaledDeltaTime;
        }
    }
}
