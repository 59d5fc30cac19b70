/*
 * Tracks every UIScreen in the loaded scenes and which of them are showing. PopulateList must run
 * once before the other calls: it collects the screens into AllScreens and deactivates them.
 * UIOnDisplay works as a stack whose last entry is the top screen. Showing a full-screen screen
 * clears the stack before pushing it, showing a dialog pushes it on top, and HideUI or Back
 * removes entries. The default screen comes from the static DefaultScreen set by SetAsDefault, or
 * from each screen's isDefaultUI flag when DefaultScreen is NONE.
 */
using System.Collections.Generic;
using System.Linq;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Game.UI
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so a script reading it before this object wakes gets null, and a second
        /// UIManager replaces the first.
        /// </summary>
        public static UIManager Instance = null;
        public List<UIScreen> AllScreens = new List<UIScreen>();
        public List<UIScreen> UIOnDisplay = new List<UIScreen>();
        public List<string> PanelNames = new List<string>();
        /// <summary>
        /// Static, so every instance shares it and it keeps its value when a scene reloads.
        /// </summary>
        public static UIName DefaultScreen;
        public bool ListPopulated;
        private List<UIScreen> AllScreensIncludingPrefabs = new List<UIScreen>();


        private void Awake()
        {
            Instance = this;
        }

        public void ShowDefaultUI()
        {
            // Without PopulateList, AllScreens is empty and there would be nothing to show.
            if (!ListPopulated)
            {
                Debug.LogError("List not populated and Enums are not created");
                return;
            }

            // Both branches append to UIOnDisplay without clearing the entries already in it.
            if (DefaultScreen == UIName.NONE)
            {
                // Every screen flagged isDefaultUI is shown and pushed, so more than one can end
                // up on display, and every other screen is hidden.
                foreach (var screen in AllScreens)
                {
                    if (screen != null)
                    {
                        if (screen.isDefaultUI)
                        {
                            screen.Hide();
                            screen.Show();
                            UIOnDisplay.Add(screen);
                        }
                        else
                        {
                            screen.Hide();
                        }
                    }
                }
            }
            else
            {
                foreach (var screen in AllScreens)
                {
                    if (screen.screenName == DefaultScreen)
                    {
                        screen.Show();
                        UIOnDisplay.Add(screen);
                    }
                    else
                    {
                        screen.Hide();
                    }
                }
            }
        }

        private void ClearDisplayUI()
        {
            // Hides and drops the bottom entry until the list is empty. Remove deletes the first
            // match, which is the entry at index 0.
            while (UIOnDisplay.Count > 0)
            {
                UIOnDisplay[0].Hide();
                UIOnDisplay.Remove(UIOnDisplay[0]);
            }
        }

        private void DisableInteractionOnOthers()
        {
            // Turns off the buttons on every displayed screen except the last one. With zero or
            // one entries the loop does nothing.
            for (int i = 0; i < UIOnDisplay.Count - 1; i++)
            {

                var buttonsScript = UIOnDisplay[i].GetComponentsInChildren<Button>();

                foreach (var button in buttonsScript)
                {
                    button.interactable = false;
                }

            }
        }

        private void EnableInteractionOnOthers()
        {
            // Re-enables buttons on the top screen only. The list must not be empty, or the index
            // is -1 and this throws.
            var buttonsScript = UIOnDisplay[UIOnDisplay.Count - 1].GetComponentsInChildren<Button>();

            foreach (var button in buttonsScript)
            {
                button.interactable = true;
            }
        }

        public void PopulateList()
        {
            if (!ListPopulated)
            {
                // FindObjectsOfTypeAll also returns inactive objects and prefab assets. Only
                // objects whose scene is valid, meaning they sit in a loaded scene, are kept.
                AllScreensIncludingPrefabs = Resources.FindObjectsOfTypeAll(typeof(UIScreen)).Cast<UIScreen>().ToList();
                foreach (var s in AllScreensIncludingPrefabs)
                {
                    if (s.gameObject.scene.IsValid())
                        AllScreens.Add(s);
                }

                // PanelNames stays parallel to AllScreens, index for index.
                foreach (var screen in AllScreens)
                {
                    PanelNames.Add(screen.gameObject.name);
                    screen.gameObject.SetActive(false);
                }

                // Because of this flag, later calls do nothing, so screens loaded afterwards are
                // never added.
                ListPopulated = true;
            }
        }

        public void ShowUI(GameObject a_screen)
        {
            // Objects without a UIScreen component are ignored.
            var screen = a_screen.GetComponent<UIScreen>();
            if (screen != null)
            {

                ShowUI(screen.screenName);
            }
        }

        public void ShowUI(UIName menuType)
        {
            Debug.Log("ShowUI : " + menuType);
            var screen = GetScreen(menuType);
            if (screen != null)
            {
                // A full-screen screen replaces everything on display, while a dialog stacks on
                // top. An unknown name does nothing, and showing a screen already in the list adds
                // it a second time.
                if (screen.type == UIScreen.UIType.FULL_SCREEN)
                {
                    ClearDisplayUI();
                    screen.Show();
                    UIOnDisplay.Add(screen);
                }
                else if (screen.type == UIScreen.UIType.DIALOG)
                {
                    screen.Show();
                    UIOnDisplay.Add(screen);
                }
            }
        }

        public void Back()
        {
            // Only a dialog on top is closed. With a full-screen screen on top, or an empty list,
            // nothing changes.
            if (UIOnDisplay.Count > 0)
            {
                if (UIOnDisplay[UIOnDisplay.Count - 1].type == UIScreen.UIType.DIALOG)
                {
                    HideUI(UIOnDisplay[UIOnDisplay.Count - 1].screenName);
                }
                else
                {
                    Debug.Log("Show exit pop here if user is on default screen");
                }
            }
        }

        public void HideUI(UIName menuLoc)
        {
            // The name must belong to a screen in AllScreens; otherwise screen is null and Hide
            // throws.
            UIScreen screen = GetScreen(menuLoc);
            UIOnDisplay.Remove(screen);
            screen.Hide();

            // After a dialog closes, the buttons on the new top screen are made interactable
            // again.
            if (screen.type == UIScreen.UIType.DIALOG && UIOnDisplay.Count > 0)
            {
                EnableInteractionOnOthers();
            }
        }

        public GameObject getCurrentScreenObj()
        {
            // Throws when nothing is on display.
            return UIOnDisplay[UIOnDisplay.Count - 1].gameObject;
        }

        public GameObject getScreenObj(UIName panel)
        {
            foreach (var screen in AllScreens)
            {
                if (screen.screenName == panel)
                {
                    return screen.gameObject;
                }
            }
            return null;
        }

        public UIScreen GetScreen(UIName menuLoc)
        {
            foreach (var screen in AllScreens)
            {
                if (screen.screenName == menuLoc)
                {
                    return screen;
                }


            }
            return null;
        }

        public void SetAsDefault(UIName panel)
        {
            // DefaultScreen is stored even when no screen matches the name. In that case every
            // screen's isDefaultUI ends up false.
            DefaultScreen = panel;
            var defaultScreen = GetScreen(panel);
            if (defaultScreen == null)
            {
                Debug.LogError("No UIScreen exists with that name");
            }

            foreach (var screen in AllScreens)
            {
                if (screen == defaultScreen)
                {
                    screen.isDefaultUI = true;
                }
                else
                {
                    screen.isDefaultUI = false;
                }
            }
        }
    }
}
