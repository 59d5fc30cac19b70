/*
 * Loads the scene at build index 1 asynchronously and mirrors its progress on a fill bar and a
 * percentage label until the load completes.
 */
using System.Collections;
using Bratenor.Game.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bratenor.Gulp.UI
{
    public class LoadingViewController : UIScreen
    {
        public Image LoadingBar;
        public Text LoadingText;

        private void Start()
        {
            StartCoroutine(LoadScene(LoadingBar));
        }

        // Async loading
        private IEnumerator LoadScene(Image loadingBar)
        {
            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(1);

            while (!asyncOperation.isDone)
            {
                // The fill and the label both follow the operation's 0–1 progress value, and the
                // label truncates it to a whole percent.
                loadingBar.fillAmount = asyncOperation.progress;
                LoadingText.text = "Loading   " + ((int)(asyncOperation.progress * 100)).ToString() + "%";
                yield return null;
            }
        }
    }
}
