/*
 * Splits a square area of the XZ plane into equal cells, each holding the head of a doubly linked
 * list of entries. Add pushes an entry onto its cell's list. UpdateEntry unlinks a moved entry
 * from its old cell and re-adds it. FindNearestDetectable scans the 3x3 block around an entry's
 * cell for the closest other entry. Cell indices come from truncating (position - offset) / cell
 * size, so positions must lie inside the area, because an index outside 0..count-1 makes the array
 * access throw.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Bratenor.Game.Physics
{
    class PartitionGrid
    {
        #region FIELDS
        private readonly float m_CellSize;
        private readonly int m_CellCount;

        Vector3 m_Offset = Vector3.zero;

        /// <summary>
        /// Each element is the head entry of that cell, or null when the cell is empty.
        /// </summary>
        private readonly Entry[,] m_Cells;
        /// <summary>
        /// A scratch list reused by every query and refilled by GetNeighbors, so results from one
        /// query are overwritten by the next.
        /// </summary>
        private List<Entry> m_Neighbors = null;
        #endregion

        #region CONSTRUCTORS
        public PartitionGrid(Vector3 offset, int mapWidth, int numberOfCellsInWidth)
        {
            m_Offset = offset;
            // The float cast keeps the fraction: width 100 with 8 cells gives 12.5, not the 12
            // that integer division would give.
            m_CellSize = mapWidth / (float)numberOfCellsInWidth;
            m_CellCount = numberOfCellsInWidth;
            
            m_Cells = new Entry[m_CellCount, m_CellCount];
            m_Neighbors = new List<Entry>();
        }
        #endregion

        #region PUBLIC METHODS

        public void Add(Entry entry)
        {
            var gridPos = GetGridPos(entry.Transform);
            var cellX = gridPos[0];
            var cellZ = gridPos[1];

            //Insert the entry at the head of the cell's list
            entry.Previous = null;
            entry.Next = m_Cells[cellX,cellZ];
            m_Cells[cellX, cellZ] = entry;

            //Update the back pointer of the previous head if there was one
            if (entry.Next != null)
            {
                entry.Next.Previous = entry;
            }
        }

        public Entry FindNearestDetectable(Entry relativeTo)
        {
            Entry nearestEntry = null;
            float nearestDistance = float.PositiveInfinity;

            var gridPos = GetGridPos(relativeTo.Transform);
            var x = gridPos[0];
            var z = gridPos[1];

            // Fills m_Neighbors with the heads of up to nine cells; the returned list is the same
            // object, so the value is not kept here.
            GetNeighbors(x, z);

            Entry neighbor = null;
            for(int i = 0; i < m_Neighbors.Count; i ++)
            {
                neighbor = m_Neighbors[i];

                // Walks one cell's list through Next; a null head from an empty cell skips the
                // loop at once.
                for(; neighbor != null; neighbor = neighbor.Next)
                {
                    // The query entry lies in its own cell, so it is skipped to keep it from being
                    // its own nearest match.
                    if (neighbor == relativeTo)
                        continue;

                    // Squared distance ranks entries the same way as true distance and avoids a
                    // square root.
                    float sqrMagnitude = (neighbor.Transform.position - relativeTo.Transform.position).sqrMagnitude;
                    if (sqrMagnitude < nearestDistance)
                    {
                        nearestDistance = sqrMagnitude;
                        nearestEntry = neighbor;
                    }
                }

            }

            // Null when no other entry sits in the 3x3 block; entries farther out are never
            // considered, even if the block is empty.
            return nearestEntry;
        }

        public void UpdateEntry(Entry entry, Vector3 oldPos)
        {
            // Uses the same truncating formula as GetGridPos, so an unmoved entry maps to the same
            // cell and returns early.
            var oldX = (int)((oldPos.x - m_Offset.x) / m_CellSize);
            var oldZ = (int)((oldPos.z - m_Offset.z) / m_CellSize);

            var gridPos = GetGridPos(entry.Transform);
            var newX = gridPos[0];
            var newZ = gridPos[1];

            //If the cell hasn't changed no need to do anything
            if (oldX == newX && oldZ == newZ)
                return;

            //Unlink it from the list of it's old cell
            if (entry.Previous != null)
                entry.Previous.Next = entry.Next;
            if(entry.Next != null)
                entry.Next.Previous = entry.Previous;
            // If the entry was the head, the cell's head moves to the next entry, or to null when
            // the entry was alone in the cell.
            if (m_Cells[oldX, oldZ] == entry)
                m_Cells[oldX, oldZ] = entry.Next;

            //Add it back to the grid at its new cell
            Add(entry);

        }

        public int[] GetGridPos(Transform transform)
        {
            Vector3 pos = transform.position - m_Offset;

            // The cast truncates: with offset 0 and cell size 10, x = 25 gives cell 2 and x = 9.9
            // gives cell 0.
            var x = (int)(pos.x / m_CellSize);
            var z = (int)(pos.z / m_CellSize);

            return new int[] { x,z };
        }

        #endregion

        #region PRIVATE METHODS
        private List<Entry> GetNeighbors(int CellX, int CellZ)
        {
            m_Neighbors.Clear();

            AddNeighborIfPossible(CellX, CellZ);

            AddNeighborIfPossible(CellX + 1, CellZ);
            AddNeighborIfPossible(CellX - 1, CellZ);

            AddNeighborIfPossible(CellX, CellZ + 1);
            AddNeighborIfPossible(CellX, CellZ - 1);

            AddNeighborIfPossible(CellX + 1, CellZ + 1);
            AddNeighborIfPossible(CellX + 1, CellZ - 1);

            AddNeighborIfPossible(CellX - 1, CellZ + 1);
            AddNeighborIfPossible(CellX - 1, CellZ - 1);
            
            return m_Neighbors;
        }
        private void AddNeighborIfPossible(int x, int z)
        {
            // Cells past the grid's edges are skipped, so an entry in a corner cell gets only four
            // cells to scan.
            if (x < 0 || z < 0)
                return;
            if (x >= m_CellCount || z >= m_CellCount)
                return;

            // The head is added even when it is null; FindNearestDetectable's inner loop copes
            // with that.
            m_Neighbors.Add(m_Cells[x, z]);
        }

        #endregion
    }
}
