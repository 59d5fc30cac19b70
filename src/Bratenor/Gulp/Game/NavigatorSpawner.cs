/*
 * Adds an on-screen pointer for each AI agent when play starts and hides all the pointers when the
 * round ends. It listens for signals only while enabled. GameStarted builds one BotNavigator per
 * agent of the GameController found in Start, and both TimeUp and GameOver deactivate the pointer
 * canvas.
 */
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Gulp.Game
{
    public class NavigatorSpawner : MonoBehaviour, ISignal
    {
        #region Public Members
        public BotNavigator NavigatorPrefab;
        public Canvas PointersCanvas;
        #endregion

        /// <summary>
        /// Found once in Start. CreateNavigators reads it, so GameStarted has to arrive after Start
        /// has run.
        /// </summary>
        private GameController controller;

        private void OnEnable()
        {
            Signal.Instance.Register<GamePlayInfo>(SignalIdentifiers.GamePlay.GameStarted, this, CreateNavigators);
            Signal.Instance.Register(SignalIdentifiers.Player.TimeUp, this, OnGameOver);
            Signal.Instance.Register(SignalIdentifiers.GamePlay.GameOver, this, OnGameOver);
        }

        private void OnDisable()
        {
            // Returns early when no Signal instance remains to unregister from.
            if (Signal.Instance == null)
                return;
            Signal.Instance.Unregister(SignalIdentifiers.GamePlay.GameStarted, this);
            Signal.Instance.Unregister(SignalIdentifiers.Player.TimeUp, this);
            Signal.Instance.Unregister(SignalIdentifiers.GamePlay.GameOver, this);
        }

        private void Start()
        {
            controller = FindObjectOfType<GameController>();
        }

        private void CreateNavigators(GamePlayInfo gamePlayInfo)
        {
            // Nothing is created unless agents are spawned at the start of play.
            if (!gamePlayInfo.SpawnAgentsAtFirst)
                return;

            foreach (var agent in controller.Agents)
            {
                // Each navigator is parented to the pointer canvas and tracks its agent's
                // transform. It shows the agent's Title and BotColor on both its label and its
                // Image, and is named after the agent.
                BotNavigator botNavigator = Instantiate(NavigatorPrefab, PointersCanvas.transform);
                botNavigator.CurrentTarget = agent.transform;
                botNavigator.BotName.text = agent.Title;
                botNavigator.BotName.color = agent.BotColor;
                botNavigator.AssignedBot = agent;
                botNavigator.GetComponent<Image>().color = agent.BotColor;
                botNavigator.name = agent.Title + "_Navigator";
            }
        }

        private void OnGameOver()
        {
            // Hiding the canvas hides every navigator, since all of them are its children.
            PointersCanvas.gameObject.SetActive(false);
        }


        private Color GetRandomColor()
        {
            return new Color(Random.Range(0, 1.0f), Random.Range(0, 1.0f), Random.Range(0, 1.0f));
        }
    }
}
