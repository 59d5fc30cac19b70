// Stand-in for the UI extensions' ScrollSnap, a paged scroller: it opens on _startingPage and
// raises onPageChange with the new page when the page changes.
using System;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public int _startingPage;
        public event Action<int> onPageChange;

        public int CurrentPage { get; private set; }

        void OnEnable()
        {
            CurrentPage = _startingPage;
        }

        /// <summary>
        /// Turns to the page, as a swipe does.
        /// </summary>
        public void ChangePage(int page)
        {
            if (page == CurrentPage)
                return;
            CurrentPage = page;
            if (onPageChange != null)
                onPageChange(page);
        }
    }
}
