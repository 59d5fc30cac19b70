// Stand-in for the base class of a UI tween library; the scripts use none of its members.
using UnityEngine;

public class UITweener : MonoBehaviour
{
}
