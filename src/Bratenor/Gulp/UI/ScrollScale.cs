/*
 * While enabled, listens to the ScrollSnap on the same object for page changes. OnPageChanged
 * receives the index of the page in focus.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Bratenor.Gulp.UI
{
    public class ScrollScale : MonoBehaviour
    {
        private ScrollSnap scrollSnap;

        private void Awake()
        {
            // Fetched in Awake, which runs before OnEnable, so the subscription below can use it.
            scrollSnap = GetComponent<ScrollSnap>();
        }

        private void OnEnable()
        {
            scrollSnap.onPageChange += OnPageChanged;
        }

        private void OnDisable()
        {
            // Unsubscribing on disable stops a disabled object from receiving page changes.
            scrollSnap.onPageChange -= OnPageChanged;
        }

        private void OnPageChanged(int pageInFocus)
        {
        }
    }
}
