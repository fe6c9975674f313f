/*
 * Inspector-set marker that pairs a numeric Id with a Waypoint.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pathfinder/Start Point")]
public class StartPoint : MonoBehaviour
{
    public int Id;
    public Waypoint waypoint;
}
