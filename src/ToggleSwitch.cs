using Bratenor.Game.Core;
using Bratenor.Game.Core.AssetManagement;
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
