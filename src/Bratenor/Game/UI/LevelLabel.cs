/*
 * Floats the object it sits on 400 units straight up over five seconds at a steady rate, then
 * destroys that object. Start caches the transform and starts the coroutine, which moves the
 * object once per frame.
 */
using System.Collections;
using UnityEngine;

namespace Bratenor.Game.UI
{
    public class LevelLabel : MonoBehaviour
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
            var timeElapsed = 0f;
            var totalTime = 5f;


            var targetPosition = new Vector3(TextTransform.position.x, TextTransform.position.y + 400, TextTransform.position.z);
            var initialPosition = TextTransform.position;

            // timeElapsed is a 0-to-1 fraction: each frame adds deltaTime / 5, so at 60 fps about
            // 300 frames pass, and Lerp clamps the last frame's overshoot to the target.
            while (timeElapsed < 1)
            {
                timeElapsed += Time.deltaTime / totalTime;
                TextTransform.position = Vector3.Lerp(initialPosition, targetPosition, timeElapsed);

                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
