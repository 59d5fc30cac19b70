/*
 * Counts a respawn delay down from 7.2 seconds once per frame after naming who ate the player. The
 * label shows whole seconds rounded up, and the bar fills time / 7, so 3.7 s left shows "4" and
 * 0.53. Back is called when the time drops below -0.2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bratenor.Game.UI;
using UnityEngine.UI;
using Bratenor.Gulp.Game;

namespace Bratenor.Gulp.UI
{
	public class RespawnViewController : UIScreen
	{

		public Image LoadingBar;
		public Text LoadingTime;
        public Text AgentName;
        void OnEnable()
        {
            AgentName.text = Director.Instance.Player.AgentWhoAte+" got you!";
            StartCoroutine(StartRespawnTime());
        }

        IEnumerator StartRespawnTime () {
            float timeElapsed = 7.2f;
            while(timeElapsed > -0.2f)
            {
                timeElapsed -= Time.deltaTime;
                LoadingTime.text = Mathf.Ceil(timeElapsed).ToString();
                LoadingBar.fillAmount = timeElapsed / 7f;
                yield return null;
            }
            UIManager.Instance.Back();
        }
    }
}
