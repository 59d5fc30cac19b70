/*
 * Base class for UI panels. Show activates the object and sets the parent Canvas sorting order to
 * 1 for dialogs or 0 for full-screen panels, so dialogs draw above. Hide deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Game.UI
{
    public class UIScreen : MonoBehaviour
    {
        public enum UIType
        {
            FULL_SCREEN,
            DIALOG
        }

        public UIType type;
        public UIName screenName;
        public bool isDefaultUI;

        public void Show()
        {
            gameObject.SetActive(true);
            if (type == UIType.DIALOG)
            {
                // GetComponentInParent searches this object and its ancestors, and a Canvas must
                // be found there.
                gameObject.GetComponentInParent<Canvas>().sortingOrder = 1;
            }
            else
            {
                gameObject.GetComponentInParent<Canvas>().sortingOrder = 0;
            }

        }

        public void Hide()
        {
            gameObject.SetActive(false);

            // Hiding a dialog leaves the sorting order as it was.
            if (type == UIType.FULL_SCREEN)
            {
                gameObject.GetComponentInParent<Canvas>().sortingOrder = 0;
            }
        }
    }
}
