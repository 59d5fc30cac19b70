/*
 * Declares a Toggle subclass whose Start and Update methods contain no code.
 */
using Bratenor.Game.Core;
using UnityEngine;
using UnityEngine.UI;

public class ToggleSwitch : Toggle
{

    void Start()
    {

    }

    void Update()
    {

    }
}
