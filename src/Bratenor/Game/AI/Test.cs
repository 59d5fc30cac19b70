/*
 * Builds a sample tree in Start and drives it. RepeatUntilFail loops a RandomSelector over three
 * leaves, the root coroutine runs with a null context, and Update forwards OnUpdate each frame.
 * Every leaf waits five seconds, logs and succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using Rand = System.Random;

namespace Bratenor.Game.AI
{
    public class Test : MonoBehaviour
    {
        public ActionNode m_Root;

        void Start()
        {
            // The Inverter turns EatPlayer's success into failure, and the selector then moves on
            // to the next child. In any order the selector therefore succeeds, after 5 s, or after
            // 10 s when the Inverter comes first. Since the selector never fails, RepeatUntilFail
            // keeps looping.
            m_Root = new RepeatUntilFail()
            {
                Child = new RandomSelector()
                {
                    new FindNearestPoint(),
                    new MoveToDestination(),
                    new Inverter()
                    {
                        Child = new EatPlayer()
                    }
                }
            };
                
            // The leaves shown here never read Context, so a null context is passed.
            StartCoroutine(m_Root.Run(null));
        }
        
        void Update ()
        {
            // Unity calls Start before the first Update, so m_Root is already built here.
            m_Root.OnUpdate();
        }
    }

    class EatPlayer : ActionNode
    {
        public EatPlayer() { }

        protected override System.Collections.IEnumerator OnRun()
        {
            yield return new WaitForSeconds(5f);

            Debug.Log("EatPlayer DONE");

            Success();
        }

        public override void OnUpdate()
        {
        }
    }

    class MoveToDestination : ActionNode
    {
        public MoveToDestination() { }

        protected override System.Collections.IEnumerator OnRun()
        {
            yield return new WaitForSeconds(5f);

            Debug.Log("MoveToDestination DONE");

            Success();
        }

        public override void OnUpdate()
        {
        }
    }

    class FindNearestPoint : ActionNode
    {
        public FindNearestPoint() { }

        protected override System.Collections.IEnumerator OnRun()
        {
            yield return new WaitForSeconds(5f);

            Debug.Log("FindNearestPoint DONE");

            Success();
        }

        public override void OnUpdate()
        {
        }
    }
}
