/*
 * Checks the behaviour-tree node types by running small hand-built trees as a coroutine on a
 * MonoBehaviour in the samples scene, then reading each node's Status and each leaf's run count.
 * Leaf is a controllable action that takes one frame per run, Endless is a task that never
 * finishes, and Run reports whether the tree completed within the wait. Children are added with
 * collection initialisers, so their listed order is the order a composite holds them in.
 */
using System;
using System.Collections;
using Bratenor.Game.AI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TreeTests
    {
        /// <summary>
        /// Test action that counts each run, waits one frame, then succeeds unless Succeeds is
        /// false or this is run number FailsOnRun. With FailsOnRun left at 0 it never matches,
        /// since Runs is at least 1 by the time of the check.
        /// </summary>
        class Leaf : ActionNode
        {
            public bool Succeeds = true;
            public int FailsOnRun;
            public int Runs;

            protected override IEnumerator OnRun()
            {
                Runs++;
                yield return null;
                if (Succeeds && Runs != FailsOnRun)
                    Success();
                else
                    Failed();
            }
        }

        /// <summary>
        /// A task whose coroutine never ends, so its status can change only through OnUpdate.
        /// </summary>
        class Endless : Task<IContext>
        {
            protected override IEnumerator OnRun()
            {
                while (true)
                    yield return null;
            }
        }

        static Leaf Ok()
        {
            return new Leaf();
        }

        static Leaf Fail()
        {
            return new Leaf { Succeeds = false };
        }

        /// <summary>
        /// Runs the node as a coroutine of the samples scene for a second; false while it still runs.
        /// </summary>
        static bool Run(ActionNode node, float seconds = 1)
        {
            Play.Samples();
            bool done = false;
            // The node runs with a null context, and Track sets done only after the node's
            // coroutine has finished.
            Play.Find<Test>("BehaviourTree").StartCoroutine(Track(node.Run(null), () => done = true));
            Play.Type("wait " + seconds);
            return done;
        }

        static IEnumerator Track(IEnumerator routine, Action done)
        {
            // Yielding the inner enumerator makes Unity run it to completion before continuing, so
            // done() marks the end of the whole tree.
            yield return routine;
            done();
        }

        [Fact]
        public void SequenceStopsAtTheFirstFailureAndSucceedsWhenEmpty()
        {
            var notRun = Ok();
            var failing = new Sequence { Ok(), Fail(), notRun };
            Assert.True(Run(failing));
            Assert.Equal(NodeStatus.FAILURE, failing.Status);
            // Zero runs shows the sequence stopped at Fail and never started the third child.
            Assert.Equal(0, notRun.Runs);

            var passing = new Sequence { Ok(), Ok() };
            Run(passing);
            Assert.Equal(NodeStatus.SUCCESS, passing.Status);
            // An empty sequence succeeds, while an empty selector below fails.
            var empty = new Sequence();
            Run(empty);
            Assert.Equal(NodeStatus.SUCCESS, empty.Status);
        }

        [Fact]
        public void SelectorStopsAtTheFirstSuccessAndFailsWhenNoneSucceeds()
        {
            var notRun = Ok();
            var passing = new Selector { Fail(), Ok(), notRun };
            Run(passing);
            Assert.Equal(NodeStatus.SUCCESS, passing.Status);
            Assert.Equal(0, notRun.Runs);

            var failing = new Selector { Fail(), Fail() };
            Run(failing);
            Assert.Equal(NodeStatus.FAILURE, failing.Status);
            var empty = new Selector();
            Run(empty);
            Assert.Equal(NodeStatus.FAILURE, empty.Status);

            // Only one child can succeed, so success shows the random selector kept trying other
            // children after failures until it reached the Ok leaf.
            var random = new RandomSelector { Fail(), Fail(), Fail(), Ok() };
            Run(random);
            Assert.Equal(NodeStatus.SUCCESS, random.Status);
        }

        [Fact]
        public void DecoratorRunsItsChildOnlyWhenTheLaunchConditionHolds()
        {
            var child = Ok();
            var blocked = new DecoratorNode { Child = child, LaunchCondition = () => false };
            Run(blocked);
            Assert.Equal(NodeStatus.FAILURE, blocked.Status);
            Assert.Equal(0, child.Runs);

            var passing = new DecoratorNode { Child = Ok(), LaunchCondition = () => true };
            Run(passing);
            Assert.Equal(NodeStatus.SUCCESS, passing.Status);
            // Without a LaunchCondition the child runs, and its failure becomes the decorator's
            // status.
            var failing = new DecoratorNode { Child = Fail() };
            Run(failing);
            Assert.Equal(NodeStatus.FAILURE, failing.Status);
        }

        [Fact]
        public void InverterSwapsTheResultAndSucceederAlwaysSucceeds()
        {
            var fromSuccess = new Inverter { Child = Ok() };
            var fromFailure = new Inverter { Child = Fail() };
            var succeeder = new Succeeder { Child = Fail() };
            Run(fromSuccess);
            Run(fromFailure);
            Run(succeeder);
            Assert.Equal(NodeStatus.FAILURE, fromSuccess.Status);
            Assert.Equal(NodeStatus.SUCCESS, fromFailure.Status);
            Assert.Equal(NodeStatus.SUCCESS, succeeder.Status);
        }

        [Fact]
        public void RepeaterNeverEndsAndRepeatUntilFailEndsOnTheFirstFailedRun()
        {
            var repeated = Ok();
            // A repeater with a succeeding child is still running after a second. Since each leaf
            // run takes a frame, it has restarted the child more than ten times.
            Assert.False(Run(new Repeater { Child = repeated }));
            Assert.True(repeated.Runs > 10);

            // Runs 1 and 2 succeed and run 3 fails, so the node ends after exactly three runs.
            // Running the same node again continues the count at 4, which never meets 3, so it
            // keeps repeating past the second wait.
            var untilFail = new Leaf { FailsOnRun = 3 };
            var repeatUntilFail = new RepeatUntilFail { Child = untilFail };
            Assert.True(Run(repeatUntilFail));
            Assert.Equal(3, untilFail.Runs);
            Assert.False(Run(repeatUntilFail));
            Assert.True(untilFail.Runs > 4);

            var blocked = Ok();
            // A false LaunchCondition fails the node without running the child even once.
            var neverLaunched = new RepeatUntilFail { Child = blocked, LaunchCondition = () => false };
            Run(neverLaunched);
            Assert.Equal(NodeStatus.FAILURE, neverLaunched.Status);
            Assert.Equal(0, blocked.Runs);
        }

        [Fact]
        public void TaskFailsOnUpdateOnceItsFailConditionHolds()
        {
            bool fail = false;
            var task = new Endless { FailCondition = () => fail };
            Assert.False(Run(task));
            // OnUpdate leaves the task RUNNING while FailCondition is false and sets FAILURE once
            // it turns true, even though the coroutine never ends.
            task.OnUpdate();
            Assert.Equal(NodeStatus.RUNNING, task.Status);
            fail = true;
            task.OnUpdate();
            Assert.Equal(NodeStatus.FAILURE, task.Status);
        }
    }
}
