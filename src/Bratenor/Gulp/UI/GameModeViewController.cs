/*
 * A mode-selection screen holding three mode buttons and an exit button. SetScale highlights the
 * focused mode button by scaling it to 1.2 and resetting the other two to 1; the exit button is
 * never scaled. ExitClicked calls UIManager.Back, which closes a screen only when a dialog is on
 * top.
 */
using System;
using UnityEngine;
using Bratenor.Game.UI;
using UnityEngine.UI;
using Bratenor.Gulp.Game;
using Bratenor.Game.Core;
using Bratenor.Game;

namespace Bratenor.Gulp.UI
{
    public class GameModeViewController : UIScreen
    {
        public Button ClassicButton;
        public Button BattleRoyaleButton;
        public Button ExitButton;
        public Button TimeTrialButton;
        public event Action<int> ModeButtonPressed;

        void ClassicClicked()
        {
            
        }
        
        void BattleClicked()
        {
            
        }
        void TimeTrialClicked()
        {

        }

        void ExitClicked()
        {
            UIManager.Instance.Back();
        }

        void SetScale(string focusedButtonName)
        {
            // Cases match GameObject names, so renaming a button in the scene stops its highlight
            // without any error. An unmatched name leaves all scales as they are.
            switch(focusedButtonName)
            {
                case "ClassicMode_Button":
                    ClassicButton.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    BattleRoyaleButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                    TimeTrialButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                break;
                
                case "BattleMode_Button":
                    BattleRoyaleButton.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    ClassicButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                    TimeTrialButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                break;
                
                // This name selects TimeTrialButton.
                case "SoloMode_Button":
                    TimeTrialButton.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    BattleRoyaleButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                    ClassicButton.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                break;

                default:
                break;
            }
        }
    }
}
