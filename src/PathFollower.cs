/*
 * Moves this object along a WayPointPath's node list at speed units per second. It heads for the
 * current node and advances to the next once it is within distanceBuffer of it. After the last
 * node it wraps to index 0 when the path loops; otherwise it stops for good.
 */
using UnityEngine;

public class PathFollower : MonoBehaviour
{
    public WayPointPath pathToFollow;
    public float speed;

    bool hasReachedEnd;
    /// <summary>
    /// Arrival tolerance of 1 world unit.
    /// </summary>
    float distanceBuffer = 1f;
    float distance;
    int currentPosition;

    void Start()
    {
        // An empty path stops the follower before Update would index pathNodes[0].
        if (pathToFollow.pathNodes.Count <= 0)
        {
            hasReachedEnd = true;
        }
    }

    void Update()
    {
        if (!hasReachedEnd)
        {
            transform.position = Vector3.MoveTowards(transform.position,
                                                     pathToFollow.pathNodes[currentPosition].position,
                                                     speed * Time.deltaTime);

            distance = Vector3.Distance(transform.position, pathToFollow.pathNodes[currentPosition].position);

            if (distance < distanceBuffer)
            {
                currentPosition++;

                // Example: with three nodes, arriving at index 2 makes currentPosition 3, which
                // equals Count. The follower then wraps to 0 or stops.
                if (currentPosition == pathToFollow.pathNodes.Count)
                {
                    if (pathToFollow.loop)
                    {
                        currentPosition = 0;
                    }
                    else
                    {
                        hasReachedEnd = true;
                    }
                }
            }
        }
    }
}
