/*
 * Moves the object up by a quarter of the screen height over two seconds, fast at first and
 * slowing near the end, then destroys it.
 */
using System.Collections;
using UnityEngine;

namespace Bratenor.Game.UI
{
    public class LevelUpLabel : MonoBehaviour
    {
        public GameObject Canvas;

        private Transform TextTransform;

        // Use this for initialization
        private void Start()
        {
            TextTransform = GetComponent<Transform>();

            StartCoroutine(PlayAnimation());
        }

        private IEnumerator PlayAnimation()
        {
            float timeElapsed = 0;
            float totalTime = 2;

            // Screen.height / 4 is integer division: a height of 1080 gives 270, and so does 1081.
            var targetPosition = new Vector3(TextTransform.position.x, TextTransform.position.y + Screen.height / 4, TextTransform.position.z);

            while (timeElapsed < totalTime)
            {
                timeElapsed += Time.deltaTime;
                // Each frame lerps from the current position with a growing fraction, so the steps
                // shrink as the label nears the target. Once timeElapsed reaches 2 the fraction is
                // 1 and the label lands exactly on the target.
                TextTransform.position = Vector3.Lerp(TextTransform.position, targetPosition, timeElapsed / totalTime);

                yield return null;
            }

            Destroy(gameObject);

        }
    }
}
