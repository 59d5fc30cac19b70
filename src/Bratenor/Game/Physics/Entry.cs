/*
 * A node in one grid cell's doubly linked list that wraps a detectable owner. Update passes the
 * grid the position from the previous call so the grid can find the old cell, then stores the
 * current position for the next call.
 */
using UnityEngine;


namespace Bratenor.Game.Physics
{
    class Entry
    {
        #region FIELDS
        /// <summary>
        /// Links to the other entries in the same cell; only PartitionGrid rewrites them, on insert
        /// and on move.
        /// </summary>
        public Entry Previous;
        public Entry Next;
        internal IDetectable Owner;
        internal float DetectableDistance = 5;

        private Vector3 m_PreviousPosition = Vector3.zero;
        private PartitionGrid m_Grid = null;
        #endregion

        #region PROPERTIES
        public Transform Transform { get { return Owner.Transform; } }
        #endregion

        #region CONSTRUCTORS
        public Entry(IDetectable detectableEntry, PartitionGrid grid)
        {
            Owner = detectableEntry;
            m_Grid = grid;
            // Reads the owner's Transform, so the owner's Transform must already be assigned when
            // the entry is built.
            m_PreviousPosition = Transform.position;
        }
        #endregion

        #region CLASS METHODS

        public void Update()
        {
            m_Grid.UpdateEntry(this, m_PreviousPosition);
            // This must run after UpdateEntry; overwriting first would make the old and new cells
            // always match, and the entry would stay listed in its old cell.
            m_PreviousPosition = Transform.position;
        }

        #endregion
    }
}
