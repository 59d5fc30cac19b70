/*
 * Extension helpers: an in-place random shuffle of any indexed list that draws on one shared
 * Random, and picks of the larger or smaller of a vector's x and z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bratenor.Game.Utility
{
    public static class Extensions
    {
        static System.Random m_Random = new System.Random();
        public static void Shuffle<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                // Next(n + 1) returns 0..n, so the element may stay where it is. With 3 items the
                // loop swaps slot 2 with one of 0..2, then slot 1 with one of 0..1.
                var k = m_Random.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
        public static float MaxInXZ(this Vector3 vector3)
        {
            if (vector3.x > vector3.z)
                return vector3.x;
            else if (vector3.z > vector3.x)
                return vector3.z;

            // Reached only when x equals z, so either value would do.
            return vector3.x;
        }

        public static float MinInXZ(this Vector3 vector3)
        {
            if (vector3.x < vector3.z)
                return vector3.x;
            else if (vector3.z < vector3.x)
                return vector3.z;

            return vector3.x;
        }
    }

}
