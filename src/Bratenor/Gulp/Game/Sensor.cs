/*
 * Runs the AI sensor's alertness cycle. On start, SensorAlertness sorts the owner's SensorSettings
 * by weight and sums the weights. Each run then picks one setting with probability proportional to
 * its OccurancePercentage. It sets the owner's sensor radius to a random value in that setting's
 * range and holds it for a random duration. Finally it succeeds, so the repeating tree picks
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bratenor.Game.AI;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    [Serializable]
    class SensorContext : IContext
    {
        public List<SensorSettings> SensorSettings;
        public AIAgentEntity Owner { get; set; }
    }

    [Serializable]
    public class SensorSettings
    {
        public float OccurancePercentage;
        public float DurationMin;
        public float DurationMax;

        public float RadiusMin;
        public float RadiusMax;
    }

    class SensorAlertness : Task<SensorContext>
    {
        private List<SensorSettings> m_SensorInfoList;
        private float m_SampleSpace;

        protected override void OnStart()
        {
            // Sorting by weight fixes the order of the bands but does not change the chance of
            // picking any setting.
            m_SensorInfoList = Context.SensorSettings.OrderBy(t => t.OccurancePercentage).ToList();
            m_SampleSpace = 0;
            foreach (var sensorInfo in m_SensorInfoList)
            {
                m_SampleSpace += sensorInfo.OccurancePercentage;
            }
        }

        protected override IEnumerator OnRun()
        {
            // With no settings the task ends without calling Success, and the radius is left as it
            // was.
            if (m_SensorInfoList.Count == 0)
                yield break;
            // Picks a setting by weight. For example, weights of 10, 30 and 60 give a total of
            // 100. A roll of 25 is not below 10, so previous becomes 10; 25 is below 40, so the
            // second setting is chosen. A roll exactly equal to the total falls through every band
            // and keeps the last setting.
            var occurance = UnityEngine.Random.Range(0, m_SampleSpace);
            SensorSettings info = null;
            float previous = 0;
            foreach (var sensorInfo in m_SensorInfoList)
            {
                info = sensorInfo;
                if (occurance < previous + sensorInfo.OccurancePercentage)
                    break;
                previous += sensorInfo.OccurancePercentage;
            }

            var reqDuration = UnityEngine.Random.Range(info.DurationMin, info.DurationMax);
            var reqRadius = UnityEngine.Random.Range(info.RadiusMin, info.RadiusMax);
            Context.Owner.SetSensorRadius(reqRadius);
            // Counts down frame by frame. Because the test is >= 0, even a duration of zero waits
            // one frame.
            while (reqDuration >= 0)
            {
                reqDuration -= Time.deltaTime;
                yield return null;
            }

            Success();
        }
    }
}
