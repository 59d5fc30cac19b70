/*
 * Each frame, every registered entry is updated, then each entry asks the partition grid for its
 * closest candidate and tells its owner through OnDetect. The owner receives the candidate's owner
 * if it is close enough, or null otherwise. Init, which Awake calls, creates the list and grid
 * that AddEntry and Update both use, so it must run first. Calling Init again drops all registered
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratenor.Game.Physics
{
    public class SpatialDetectorSystem : MonoBehaviour
    {
        /////////////////////////////////
        // Members
        /////////////////////////////////
        private PartitionGrid m_PartitionGrid;
        private List<Entry> m_Entries;


        /////////////////////////////////
        // Properties (Serialized Fields)
        /////////////////////////////////
        public int MapWidth;
        public int NumberOfCellsAlongWidth;


        /////////////////////////////////
        // Private Methods
        /////////////////////////////////
        #region UnityMethods

        void Awake()
        {
            Init(MapWidth, NumberOfCellsAlongWidth);
        }

        void Update()
        {
            // All updates finish before any search, so every search in a frame runs after every
            // entry's Update.
            for (int i = 0; i < m_Entries.Count; i++)
            {
                m_Entries[i].Update();
            }

            for (int i = 0; i < m_Entries.Count; i++)
            {
                Entry closestEntry = m_PartitionGrid.FindNearestDetectable(m_Entries[i]);
                if (closestEntry != null)
                {
                    float distance = Vector3.Distance(closestEntry.Transform.position, m_Entries[i].Transform.position);
                    // The range used is the candidate's own DetectableDistance, not the
                    // searcher's, and the test is strict: a distance of 5 against a range of 5
                    // reports null.
                    if (distance < closestEntry.DetectableDistance)
                    {
                        m_Entries[i].Owner.OnDetect(closestEntry.Owner);
                    }
                    else {
                            m_Entries[i].Owner.OnDetect(null);
                    }
                }
                
                else
                    m_Entries[i].Owner.OnDetect(null);
                
            }
        }

        #endregion

        public void Init(int mapWidth, int numberOfCellsAlongWidth)
        {
            m_Entries = new List<Entry>();
            // The grid is anchored at this object's position when Init runs.
            m_PartitionGrid = new PartitionGrid(transform.position, mapWidth, numberOfCellsAlongWidth);
        }


        public void AddEntry(IDetectable detectableEntry)
        {
            Entry entry = new Entry(detectableEntry, m_PartitionGrid);
            m_Entries.Add(entry);
            // Each entry is tracked both in the list, which drives Update, and in the grid, which
            // is searched.
            m_PartitionGrid.Add(entry);
        }


    }

}
