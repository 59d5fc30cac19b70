/*
 * Holds the ordered node Transforms that PathFollower walks, along with its loop flag.
 * LoadPathNodes fills the list from this object's child hierarchy, Start deactivates the node
 * objects, and OnDrawGizmos draws red lines between consecutive nodes, plus a closing segment when
 * loop is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class WayPointPath : MonoBehaviour
{
    public GameObject NodePrefab;
    public bool shouldCreateNodes;
    public bool loop;

    /// <summary>
    /// Hidden from the Inspector but still serialized because it is public.
    /// </summary>
    [HideInInspector]
    public List<Transform> pathNodes = new List<Transform>();

    Transform[] m_childArray;
    Transform m_previousNode;

    void Start ()
    {
        // Only the node objects are deactivated; their positions stay usable for PathFollower.
        HideNodes();
    }

    void HideNodes()
    {
        foreach(Transform node in pathNodes)
        {
            node.gameObject.SetActive(false);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // Starting at 1 joins each node to the one before it. Null entries are skipped.
        for (int i = 1; i < pathNodes.Count; i++)
        {
            if (pathNodes[i] != null)
            {
                m_previousNode = pathNodes[i - 1];

                if (m_previousNode != null && pathNodes[i] != null)
                {
                    Gizmos.DrawLine(m_previousNode.position, pathNodes[i].position);
                }
            }
        }

        // The closing segment runs from the last node back to the first.
        if (loop && pathNodes.Count > 0)
        {
            if (pathNodes[pathNodes.Count - 1] != null && pathNodes[0] != null)
            {
                Gizmos.DrawLine(pathNodes[pathNodes.Count - 1].position, pathNodes[0].position);
            }
        }
    }

    public void LoadPathNodes()
    {
        // The result includes this object's own transform and, by default, only active
        // descendants. Nodes already deactivated by Start are therefore not found.
        m_childArray = GetComponentsInChildren<Transform>();
        pathNodes.Clear();

        if (m_childArray.Length > pathNodes.Count)
        {
            foreach (Transform node in m_childArray)
            {
                // Leaves out the root so only child nodes form the path.
                if (node != this.transform)
                {
                    pathNodes.Add(node);
                }
            }
        }
    }
}
