/*
 * Path nodes that keep units on a route of straight segments. initialize caches the distance and
 * normalized direction to each linked previous and next waypoint, and sets prevFlag or nextFlag
 * only for a non-null, non-empty array. The helpers read index 0 of those caches, so initialize
 * must run first. From a unit position they pick the previous or next segment by comparing dot
 * products. They then return a direction, a position projected onto the segment or a facing
 * rotation, or they blend view and force settings toward the neighbour.
 */
using UnityEngine;
using pathDirections = Waypoint.pathDirections;

[AddComponentMenu("BlastBreaker/Pathfinder/Waypoint")]
public class Waypoint : MonoBehaviour {
	/// <summary>
	/// None means neither link is usable. Previous is the segment from prevWaypoint[0] to this
	/// waypoint; Next runs from this waypoint to nextWaypoint[0].
	/// </summary>
	public enum pathDirections {None, Previous, Next}

	/// <summary>
	/// Set only by initialize. The pathDirections overloads of getMoveDirection and snapWay read
	/// index 0 without checking these flags, so pass them only a direction whose link exists.
	/// </summary>
	[HideInInspector]
	public bool				prevFlag;
	[HideInInspector]
	public bool				nextFlag;
	[HideInInspector]
	public float[]			prevDistance;
	[HideInInspector]
	public float[]			nextDistance;
	[HideInInspector]
	public Vector3[]		prevDirection;
	[HideInInspector]
	public Vector3[]		nextDirection;
	/// <summary>
	/// Cached in Awake and initialize and not updated if the transform moves later; thisPosY0 is
	/// the same point with y set to 0 and is the origin for the side tests.
	/// </summary>
	[HideInInspector]
	public Vector3			thisPos = Vector3.zero;
	[HideInInspector]
	public Vector3			thisPosY0 = Vector3.zero;
	public Waypoint[]		prevWaypoint = new Waypoint[0];
	public Waypoint[]		nextWaypoint = new Waypoint[0];
	public float			targetViewAnglePitch;
	public float			targetViewAngleYaw;
	public float			targetViewVerticalOffset;
	public float			localGroundForce;
	public float			localAirForceHorizontal;
	public float			localAirForceVertical;

	/// <summary>
	/// Caches positions early so neighbours can read thisPosY0 before their own initialize; the
	/// links are handled only by initialize.
	/// </summary>
	void Awake() {
		thisPos		= transform.position;
		thisPosY0	= transform.position;
		thisPosY0.y	= 0;
	}

	public void initialize() {
		thisPos		= transform.position;
		thisPosY0	= transform.position;
		thisPosY0.y	= 0;

		// A null array clears the flag here; an empty one clears it below and leaves the caches
		// unallocated.
		prevFlag	= (prevWaypoint != null);
		if (prevFlag) {
			if (prevWaypoint.Length > 0) {
				prevDistance =	new float[prevWaypoint.Length];
				prevDirection =	new Vector3[prevWaypoint.Length];
				for (int i=0;i<prevWaypoint.Length;i++) {
					// prevDirection points from the previous waypoint to this one, the same
					// forward sense as nextDirection. For example, prev at (0,0,0) and this at
					// (10,0,0) give prevDistance 10 and prevDirection (1,0,0).
					prevDistance[i] = Vector3.Distance(VectorX.ClampYtoZero(transform.position), VectorX.ClampYtoZero(prevWaypoint[i].transform.position));
					prevDirection[i] = Vector3.Normalize(VectorX.ClampYtoZero(transform.position - prevWaypoint[i].transform.position));
				}
			} else {
				prevFlag = false;
			}
		}

		nextFlag	= (nextWaypoint != null);
		if (nextFlag) {
			if (nextWaypoint.Length > 0) {
				nextDistance =	new float[nextWaypoint.Length];
				nextDirection =	new Vector3[nextWaypoint.Length];
				for (int i=0;i<nextWaypoint.Length;i++) {
					nextDistance[i]  = Vector3.Distance(VectorX.ClampYtoZero(transform.position), VectorX.ClampYtoZero(nextWaypoint[i].transform.position));
					nextDirection[i] = Vector3.Normalize(VectorX.ClampYtoZero(nextWaypoint[i].transform.position-transform.position));
				}
			} else {
				nextFlag = false;
			}
		}
	}

	//Return move direction by compare dot produce.
	//if it doesn't have main axis waypoint or not found. it will return prev/next index by selected from enumerate.
	//otherwise, it will return Main Way directions.
	public static pathDirections getPathDirection(Vector3 unitPosition, Waypoint waypoint) {
		// y is zeroed only on the local copy. The larger dot product wins, and ties go to Next.
		// For example, with this at the origin, prevDirection (1,0,0) and nextDirection (0,0,1), a
		// unit at (-3,0,1) normalizes to about (-0.95,0,0.32), giving 0.95 against 0.32, so
		// Previous. A unit exactly on the node gives 0 against 0 and picks Next.
		unitPosition.y = 0;
		if (waypoint.prevFlag) {
			if (waypoint.nextFlag) {
				Vector3 direction = (unitPosition-waypoint.thisPosY0).normalized;
				return (Vector3.Dot(direction, -waypoint.prevDirection[0])>Vector3.Dot(direction, waypoint.nextDirection[0])) ? pathDirections.Previous : pathDirections.Next;
			} else {
				return pathDirections.Previous;
			}
		} else {
			if (waypoint.nextFlag) {
				return pathDirections.Next;
			} else {
				//none.
			return pathDirections.None;
			}
		}
	}

	/// <summary>
	/// Uses the same side test as getPathDirection. The Previous case returns prevDirection[0]
	/// itself, which points toward this waypoint, and the method returns zero when there is no
	/// link.
	/// </summary>
	public Vector3 getMoveDirection(Vector3 unitPosition) {
		unitPosition.y = 0;
		if (prevFlag) {
			if (nextFlag) {
				Vector3 direction = (unitPosition-thisPosY0).normalized;
				return (Vector3.Dot(direction, -prevDirection[0])>Vector3.Dot(direction, nextDirection[0])) ? prevDirection[0]	: nextDirection[0];
			} else {
				return prevDirection[0];
			}
		} else {
			if (nextFlag) {
				return nextDirection[0];
			}
		}
		return Vector3.zero;
	}

	//if it doesn't have main axis waypoint or not found. it will return Vector3.Zero.
	//otherwise, it will return Next/Previous index by selected from enumerate.
	public static Vector3 getMoveDirection(pathDirections pathDirection, Waypoint waypoint) {
		// None gives Vector3.zero; the other values read index 0 unchecked.
		return pathDirection == pathDirections.Next	? waypoint.nextDirection[0] :
			   pathDirection == pathDirections.Previous ? waypoint.prevDirection[0] : Vector3.zero;
	}

	//if it doesn't have main axis waypoint or not found. it will return target's position.
	//otherwise, it will return transform position was snapped orthogonal axis of waypoint.
	public static Vector3 snapWay(Transform unit, Waypoint waypoint) {
		return snapWay(unit.position, waypoint);
	}

	/// <summary>
	/// Previous projects onto the line through prevWaypoint[0].thisPosY0 along prevDirection[0],
	/// and Next onto the line through thisPosY0 along nextDirection[0]; the height is restored
	/// afterwards. For example, with this at the origin and nextDirection (1,0,0), a unit at
	/// (4,2,3) snaps to (4,2,0).
	/// </summary>
	public static Vector3 snapWay(Vector3 unitPosition, Waypoint waypoint) {
		Vector3 position = unitPosition;
		position.y = 0;
		Vector3 snapPosition = Vector3.zero;

		if (waypoint.prevFlag) {
			if (waypoint.nextFlag) {
				Vector3 direction = (position - waypoint.thisPosY0).normalized;
				if (Vector3.Dot(direction, -waypoint.prevDirection[0])>Vector3.Dot(direction, waypoint.nextDirection[0])) {
					snapPosition = waypoint.prevWaypoint[0].thisPosY0 + Vector3.Project(position - waypoint.prevWaypoint[0].thisPosY0, waypoint.prevDirection[0]);
				} else {
					snapPosition = waypoint.thisPosY0+ Vector3.Project(position - waypoint.thisPosY0, waypoint.nextDirection[0]);
				}
			} else {
				snapPosition = waypoint.prevWaypoint[0].thisPosY0 + Vector3.Project(position - waypoint.prevWaypoint[0].thisPosY0, waypoint.prevDirection[0]);
			}
		} else {
			if (waypoint.nextFlag) {
				snapPosition = waypoint.thisPosY0+ Vector3.Project(position - waypoint.thisPosY0, waypoint.nextDirection[0]);
			} else {
				//this node don't contain the direction waypoint without both direction.
				Debug.LogWarning("Current active waypoint not contained previous and next waypoint");
				return unitPosition;
			}
		}
		snapPosition.y = unitPosition.y;
		return snapPosition;
	}

	public static Vector3 snapWay(Vector3 unitPosition, pathDirections pathDirection, Waypoint waypoint) {
		Vector3 position = unitPosition;
		position.y = 0;
		if (pathDirection == pathDirections.Next) {
			// Starts from transform.position, but y is overwritten next, so only x and z matter.
			Vector3 snapPosition = waypoint.transform.position + Vector3.Project(position - waypoint.thisPosY0, waypoint.nextDirection[0]);
			snapPosition.y = unitPosition.y;
			return snapPosition;
		} else if (pathDirection == pathDirections.Previous) {
			Vector3 snapPosition = waypoint.prevWaypoint[0].transform.position + Vector3.Project(position - waypoint.prevWaypoint[0].thisPosY0, waypoint.prevDirection[0]);
			snapPosition.y = unitPosition.y;
			return snapPosition;
		}
		Debug.LogWarning("Current active waypoint not contained previous and next waypoint");
		return unitPosition;
	}

	public static Vector3 snapWay(Vector3 unitPosition, pathDirections pathDirection, Waypoint waypoint, float depth) {
		Vector3 position = unitPosition;
		position.y = 0;
		if (pathDirection == pathDirections.Next) {
			// Shifts the snap line by depth along this waypoint's forward, in both branches. For
			// example, with forward (0,0,1), depth 2 and nextDirection (1,0,0), a unit at (4,0,3)
			// snaps to (4,0,2).
			Vector3 snapPosition = waypoint.transform.position + waypoint.transform.forward*depth + Vector3.Project(position - (waypoint.thisPosY0+waypoint.transform.forward*depth), waypoint.nextDirection[0]);
			snapPosition.y = unitPosition.y;
			return snapPosition;
		} else if (pathDirection == pathDirections.Previous) {
			Vector3 snapPosition = waypoint.prevWaypoint[0].transform.position + waypoint.transform.forward*depth + Vector3.Project(position - (waypoint.prevWaypoint[0].thisPosY0+waypoint.transform.forward*depth), waypoint.prevDirection[0]);
			snapPosition.y = unitPosition.y;
			return snapPosition;
		}
		Debug.LogWarning("Current active waypoint not contained previous and next waypoint");
		return unitPosition;
	}
	
	//////////////////////////////////////////
	//			Static Utility
	//////////////////////////////////////////

	//if it doesn't have main axis waypoint or not found. it will return node's Rotation.
	//otherwise, it will return direction of main axis orthogonal snap.
	public static Quaternion snapRotation(Transform node, Waypoint waypoint) {
		// Faces Cross(-up, segmentDirection), at right angles to the segment. For direction
		// (1,0,0) that is (0,0,1), so the node looks along +z; with no links it keeps its
		// rotation.
		Quaternion snapRotation = node.rotation;
		Vector3 nodePosition = node.position;
		nodePosition.y = 0;
		
		if (waypoint.prevFlag) {
			if (waypoint.nextFlag) {
				Vector3 direction = (nodePosition-waypoint.thisPosY0).normalized;
				snapRotation = (Vector3.Dot(direction, -waypoint.prevDirection[0])>Vector3.Dot(direction, waypoint.nextDirection[0])) ?
								 Quaternion.LookRotation(Vector3.Cross(-Vector3.up, waypoint.prevDirection[0]), Vector3.up) :
								 Quaternion.LookRotation(Vector3.Cross(-Vector3.up, waypoint.nextDirection[0]), Vector3.up);
			} else {
				snapRotation = Quaternion.LookRotation(Vector3.Cross(-Vector3.up, waypoint.prevDirection[0]), Vector3.up);
			}
		} else {
			if (waypoint.nextFlag) {
				snapRotation = Quaternion.LookRotation(Vector3.Cross(-Vector3.up, waypoint.nextDirection[0]), Vector3.up);
			} else {
				//this node don't contain the direction waypoint without both direction.
				Debug.LogWarning("Current active waypoint not contained previous and next waypoint");
				return snapRotation;
			}
		}
		return snapRotation;
	}
	
	/// <summary>
	/// Moves centerPoint by distance along the chosen segment direction, signed by scrollDirection,
	/// then snaps the result. For example, direction (1,0,0), scrollDirection -1 and distance 5
	/// take (10,0,0) to (5,0,0) before snapping; with no links offsetWay stays zero and centerPoint
	/// comes back.
	/// </summary>
	public static Vector3 getOffsetPosOnPath(Vector3 centerPoint, Waypoint waypoint, float scrollDirection, float distance) {
		Vector3 offsetWay = Vector3.zero;
		if (waypoint.prevFlag) {
			if (waypoint.nextFlag) {
				Vector3 direction = VectorX.ClampYtoZero(centerPoint-waypoint.thisPos).normalized;
				offsetWay = (Vector3.Dot(direction, -waypoint.prevDirection[0])>Vector3.Dot(direction, waypoint.nextDirection[0])) ? waypoint.prevDirection[0]*scrollDirection : waypoint.nextDirection[0]*scrollDirection;
			} else {
				offsetWay = waypoint.prevDirection[0]*scrollDirection;
			}
		} else {
			if (waypoint.nextFlag) {
				offsetWay = waypoint.nextDirection[0]*scrollDirection;
			}
		}
		return snapWay(centerPoint + offsetWay * distance, waypoint);
	}

	/// <summary>
	/// The ref outputs change only when the requested link exists. f is the distance from the point
	/// shifted by offsetFromMainPath along forward, divided by the segment length and clamped to
	/// 0..1 by InverseLerp. For example, length 10 and distance 4 give 0.4, and a zero-length
	/// segment gives 0.
	/// </summary>
	public void getBlendParameter(Vector3 unitPosition, pathDirections pathDirection, ref Vector3 blendOrthogonalDirection, ref float blendPitchAngle, ref float blendYawAngle, ref float blendVerticalOffset, float offsetFromMainPath) {
		unitPosition.y = 0;
		if (pathDirection == pathDirections.Next) {
			if (nextFlag) {
				float f = Mathf.InverseLerp(0, nextDistance[0], Vector3.Distance(unitPosition, thisPosY0+transform.forward*offsetFromMainPath));
				blendOrthogonalDirection = Vector3.Slerp(transform.forward, nextWaypoint[0].transform.forward, f);
				blendPitchAngle = MathX.SmoothStep(targetViewAnglePitch, nextWaypoint[0].targetViewAnglePitch, f);
				blendYawAngle	= MathX.SmoothStep(targetViewAngleYaw, nextWaypoint[0].targetViewAngleYaw, f);
				blendVerticalOffset	= MathX.SmoothStep(targetViewVerticalOffset, nextWaypoint[0].targetViewVerticalOffset, f);
			}
		} else if (pathDirection == pathDirections.Previous) {
			if (prevFlag) {
				float f = Mathf.InverseLerp(0, prevDistance[0], Vector3.Distance(unitPosition, thisPosY0+transform.forward*offsetFromMainPath));
				blendOrthogonalDirection = Vector3.Slerp(transform.forward, prevWaypoint[0].transform.forward, f);
				blendPitchAngle = MathX.SmoothStep(targetViewAnglePitch, prevWaypoint[0].targetViewAnglePitch, f);
				blendYawAngle	= MathX.SmoothStep(targetViewAngleYaw, prevWaypoint[0].targetViewAngleYaw, f);
				blendVerticalOffset	= MathX.SmoothStep(targetViewVerticalOffset, prevWaypoint[0].targetViewVerticalOffset, f);
			}
		}
	}

	/// <summary>
	/// Uses the same blend factor as getBlendParameter, but measured from thisPosY0 without a
	/// sideways offset, and mixes the values with MathX.Lerp.
	/// </summary>
	public void getBlendForce(Vector3 unitPosition, pathDirections pathDirection, ref float groundForce, ref float airForceHorizontal, ref float airForceVertical) {
		unitPosition.y = 0;
		if (pathDirection == pathDirections.Next) {
			if (nextFlag) {
				float f = Mathf.InverseLerp(0, nextDistance[0], Vector3.Distance(unitPosition, thisPosY0));
				groundForce			= MathX.Lerp(localGroundForce, nextWaypoint[0].localGroundForce, f);
				airForceHorizontal	= MathX.Lerp(localAirForceHorizontal, nextWaypoint[0].localAirForceHorizontal, f);
				airForceVertical	= MathX.Lerp(localAirForceVertical, nextWaypoint[0].localAirForceVertical, f);
			}
		} else if (pathDirection == pathDirections.Previous) {
			if (prevFlag) {
				float f = Mathf.InverseLerp(0, prevDistance[0], Vector3.Distance(unitPosition, thisPosY0));
				groundForce			= MathX.Lerp(localGroundForce, prevWaypoint[0].localGroundForce, f);
				airForceHorizontal	= MathX.Lerp(localAirForceHorizontal, prevWaypoint[0].localAirForceHorizontal, f);
				airForceVertical	= MathX.Lerp(localAirForceVertical, prevWaypoint[0].localAirForceVertical, f);
			}
		}
	}

	//////////////////////////////////////////
	//			SendMessage dispatcher
	//////////////////////////////////////////

	void OnTriggerEnter(Collider collider) {
		// DontRequireReceiver keeps colliders without a waypointDetected method from raising an
		// error.
		collider.SendMessage("waypointDetected", this, SendMessageOptions.DontRequireReceiver);
	}
}
