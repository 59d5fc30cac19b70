/*
 * Settings screen that copies AudioManager's music, effects and vibration flags onto its toggles
 * when enabled and writes toggle changes back. Its buttons also go back, restore purchases and
 * swap toggle sprites.
 */
using Bratenor.Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Gulp.UI
{
	public class SettingsViewController : UIScreen
	{
		public Toggle GraphicsToggle, VibrationToggle, MusicToggle, SFXToggle;
		public Button RpButton;

		public Sprite ToggleOn, ToggleOff;

		private void OnEnable()
		{
			// The toggles read "on" when sound plays, so each shows the inverse of its mute flag.
			MusicToggle.isOn = !AudioManager.instance.m_MuteMusic;
			SFXToggle.isOn = !AudioManager.instance.m_MuteEffect;

			VibrationToggle.isOn = AudioManager.instance.m_Vibration;
		}

		/// <summary>
		/// The sprite is chosen from the toggle's own state, so one handler serves every toggle
		/// passed in.
		/// </summary>
		public void OnToggleValueChange(Toggle toggle)
		{
			if (toggle.isOn)
			{
				toggle.targetGraphic.gameObject.GetComponent<Image>().sprite = ToggleOn;
			}
			else
			{
				toggle.targetGraphic.gameObject.GetComponent<Image>().sprite = ToggleOff;
			}
		}
		public void OnGraphicsToggled()
		{
		}
		public void OnVibrationToggled()
		{
			AudioManager.instance.m_Vibration = VibrationToggle.isOn;
		}
		public void OnMusicToggled()
		{
			Debug.Log("Muting the Music.");
			AmplitudeManager.instance.LogEvent("Music toggled");
			// Each change also logs an analytics event before music is muted or unmuted to match
			// the toggle.
			if (MusicToggle.isOn)
			{
				AudioManager.instance.UnMuteMusic();
			}
			else
			{
				AudioManager.instance.MuteMusic();
			}
		}


		public void OnSFXToggled()
		{
			Debug.Log("Muting Effects.");
			AmplitudeManager.instance.LogEvent("SFX toggled");
			// Like music: on unmutes all effects and off mutes them.
			if (SFXToggle.isOn)
				AudioManager.instance.UnMuteAllEffects();
			else
				AudioManager.instance.MuteAllEffects();
		}

		public void OnExitButtonClicked()
		{
			UIManager.Instance.Back();
		}
		
		public void OnRestorePurchaseClicked()
		{
			IAPManager.instance.RestorePurchases();
		}
	}
}
