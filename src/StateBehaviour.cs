/*
 * Sets the animator's canAbsorb bool to false while the attached state is active, and back to true
 * when the state exits.
 */
using UnityEngine;

public class StateBehaviour : StateMachineBehaviour
{
    public static bool isPlaying = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("canAbsorb", false);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("canAbsorb", true);
    }
}
