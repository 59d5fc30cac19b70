/*
 * Each time it is enabled, this loading screen fills a bar and a percentage over a random 7 to 9
 * seconds. It then sets the player's title from saved prefs and asks Director to load the saved
 * game mode. A Boost button emits BoostScale once per showing and is enabled only when the saved
 * TotalScore is at least 200.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Bratenor.Game;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using Bratenor.Game.Signal;
using Bratenor.Game.Core;

namespace Bratenor.Gulp.UI
{
    public class LoadingScreenController : UIScreen
    {
        public Image LoadingImageFill;
        public Text LoadingText;
        public Button Boost;
        private Coroutine m_Loading;
        private void OnEnable()
        {
            m_Loading = StartCoroutine(StartLoading());
            Boost.onClick.AddListener(() => {
                Signal.Instance.Emit(SignalIdentifiers.GamePlay.BoostScale);
                Boost.interactable = false;
                 });

            // Reset on every enable, because the click handler disables the button after one use.
            Boost.interactable = true;
            if(PlayerPrefs.GetInt("TotalScore")< 200)
            {
                Boost.interactable = false;
            }
        }

        private void OnDisable()
        { 
            // Stopping the coroutine on disable means loading starts again from zero the next time
            // the screen is shown.
            StopCoroutine(m_Loading);
            Boost.onClick.RemoveAllListeners();
        }

        private IEnumerator StartLoading()
        {
            float timer = 0;    

    
            // The int overload excludes the maximum, so maxTime is 7, 8 or 9.
            var maxTime = Random.Range(7, 10);
            while(timer < (maxTime- 0.05))
            {
                timer += Time.deltaTime;
                // F0 rounds to a whole number: with a timer of 4 and a maxTime of 8 the text shows
                // 50%.
                LoadingText.text = ((timer / (maxTime)) * 100).ToString("F0") + "%";
                LoadingImageFill.fillAmount = timer / (maxTime);
                yield return null;
            }

            Director.Instance.Player.Title = PlayerPrefs.GetString("PlayerTitle");
            Director.Instance.LoadGameScene(PlayerPrefs.GetInt("CurrentGameMode"));
}

}
}
