/*
 * Builds a ribbon mesh behind a moving weapon from two tracked points, and fades the finished
 * ribbon out when it is turned off. A coroutine runs every 0.01 seconds. While trailEnabled is on
 * and the root is near the camera's reference node, it creates a trail object, samples the two
 * trailNodes on each tick, keeps the latest 64 positions and rebuilds the shared mesh with cubic
 * Hermite curves between sampled pairs. Turning the trail off, or leaving range, detaches the
 * object with a copy of its mesh and its own material and sends it Clear. EffectWeaponTrailClear
 * on that object then fades and destroys it, while this component starts fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

[AddComponentMenu("BlastBreaker/Effect/Weapon Trail")]
public class EffectWeaponTrail : MonoBehaviour
{
	public bool trailEnabled;
	
	/// <summary>
	/// The state the coroutine last acted on. Going from false to true creates the object, and
	/// staying true rebuilds the mesh; it is reset to trailEnabled on every in-range tick.
	/// </summary>
	bool trailActive;
	
	/// <summary>
	/// When true, points are stored in world coordinates and the trail object is left unparented.
	/// When false, points are stored in rootNode's local space and the object is parented to
	/// rootNode with an identity local pose, so the mesh moves with the root.
	/// </summary>
	public bool simulateInWorldSpace;
	
	public Transform rootNode;
	/// <summary>
	/// Needs at least two entries: index 0 gives the bottom edge of the ribbon and index 1 the top
	/// edge; further entries are not read.
	/// </summary>
	public Transform[] trailNodes;

	/// <summary>
	/// Width of the ribbon, measured once in Start; the cross-sections inserted for short histories
	/// are given this length.
	/// </summary>
	float trailNodesDistance;
	
	GameObject trailObj;
	MeshFilter trailMeshFilter;
	/// <summary>
	/// One mesh per component, reused by every trail object it creates; clearTrailObj gives the
	/// detached object a copy before clearing this one.
	/// </summary>
	Mesh trailMesh;
	
	Vector3[] trailVertices;
	int[] trailTriangles;
	Vector2[] trailUV;
	public Material trailMaterial;

	int triOffset;

	int trailPosReferenceTotal;
	/// <summary>
	/// Sampled positions in bottom/top pairs, oldest first: even indices come from trailNodes[0]
	/// and odd indices from trailNodes[1]. Capped at trailPosLimit entries.
	/// </summary>
	List<Vector3> trailPosReference = new List<Vector3>();
	/// <summary>
	/// The positions actually curved: either trailPosReference itself or an expanded list when only
	/// two or three pairs exist.
	/// </summary>
	List<Vector3> trailPos_Result = new List<Vector3>();

	int posIndex;
	int trailVerticesTotal;

	/// <summary>
	/// 64 entries is 32 cross-sections.
	/// </summary>
	static readonly int trailPosLimit = 64;
	/// <summary>
	/// Number of curve samples generated between each pair of neighbouring cross-sections.
	/// </summary>
	static readonly int trailSegments = 4;
	/// <summary>
	/// Tangent scale; 0.5 gives Catmull-Rom style tangents of half the distance to the neighbours.
	/// </summary>
	static readonly float trailTangent = 0.5f;

	/// <summary>
	/// Cubic Hermite basis weights for t = 0.25, 0.5, 0.75 and 1.0, shared by all instances and
	/// filled by the first Awake.
	/// </summary>
	static float[] elapsed0 = new float[0];
	static float[] elapsed1 = new float[0];
	static float[] elapsed2 = new float[0];
	static float[] elapsed3 = new float[0];
	Vector3 botM = Vector3.zero;
	Vector3 botM0 = Vector3.zero;
	Vector3 botM1 = Vector3.zero;
	Vector3 topM = Vector3.zero;
	Vector3 topM0 = Vector3.zero;
	Vector3 topM1 = Vector3.zero;
	Vector3 botPrev = Vector3.zero;
	Vector3 topPrev = Vector3.zero;
	Vector3 botStart = Vector3.zero;
	Vector3 topStart = Vector3.zero;
	Vector3 botEnd = Vector3.zero;
	Vector3 topEnd = Vector3.zero;
	Vector3 botNext = Vector3.zero;
	Vector3 topNext = Vector3.zero;

	Vector3 newPoint0 = Vector3.zero;
	Vector3 newPoint1 = Vector3.zero;
	Vector3 segV0_point = Vector3.zero;
	Vector3 segV1_point = Vector3.zero;
	Vector3 segV0V1_dir = Vector3.zero;
	float segV0V1_dis;
	float segV0V1_offset;
	
	void Awake()
	{
		trailMesh = new Mesh();
		// The static arrays start empty, so only the first instance fills them.
		if( elapsed0.Length < 1 )
		{
			elapsed0 = new float[trailSegments];
			elapsed1 = new float[trailSegments];
			elapsed2 = new float[trailSegments];
			elapsed3 = new float[trailSegments];

			// t starts at one slice rather than zero because the start pair of each span is
			// written separately; the sample at t = 1 equals the end pair.
			float timeSlice = 1.0f / trailSegments;
			float elapsedTime = timeSlice;
			float elapsedTime_sqr;
			float elapsedTime_cub;

			for( int i=0; i<trailSegments; i++ )
			{
				elapsedTime_sqr = elapsedTime * elapsedTime;
				elapsedTime_cub = elapsedTime_sqr * elapsedTime;

				// The weights apply to start point, start tangent, end tangent and end point, in
				// that order. For example, at t = 0.5 they are 0.5, 0.125, -0.125 and 0.5.
				elapsed0[i] = ( 2 * elapsedTime_cub ) - ( 3 * elapsedTime_sqr ) + 1;
				elapsed1[i] = ( 1 * elapsedTime_cub ) - ( 2 * elapsedTime_sqr ) + elapsedTime;
				elapsed2[i] = ( 1 * elapsedTime_cub ) - ( 1 * elapsedTime_sqr );
				elapsed3[i] = ( -2 * elapsedTime_cub ) + ( 3 * elapsedTime_sqr );
				
				elapsedTime += timeSlice;
			}
		}
	}

	void Start()
	{
		// Requires both nodes to be assigned. The distance is not refreshed later, so if the nodes
		// move apart afterwards the inserted sections keep the old width.
		trailNodesDistance = Vector3.Distance( trailNodes[0].position, trailNodes[1].position );
		StartCoroutine( trailUpdate() );
	}

	 IEnumerator trailUpdate()
	 {
		while(true)
		{
			yield return new WaitForSeconds( 0.01f );
			// Nothing changes while there is no reference node, not even clearing.
			if(CameraControl.main.referenceNode != null)
			{
				// A squared distance of 32 is a radius of about 5.66 units around the reference
				// node.
				if((rootNode.position - CameraControl.main.referenceNode.position).sqrMagnitude <= 32f)
				{
					if( trailActive )
					{
						if( trailEnabled )
						{
							trailActive = trailEnabled;
							genTrail(true);
						}
						else
						{
							trailActive = trailEnabled;
							clearTrailObj();
						}
					}
					else
					{
						// The first enabled tick only creates the object; points are first sampled
						// on the following tick.
						if( trailEnabled )
						{
							trailActive = trailEnabled;
							createTrailObject();
						}
						else
						{
							// Clearing also runs on every disabled tick, emptying the position
							// list and the shared mesh even when no object exists.
							trailActive = trailEnabled;
							clearTrailObj();
						}
					}
				}
				else //不在visibility範圍內就關閉魔法線條
				{
					// Out of range, the object is detached once; trailActive becoming false makes
					// the next enabled in-range tick start a new object.
					if(trailActive)
					{
						trailActive = false;
						clearTrailObj();
					}
				}
			}
		}
	 }
	
	void OnDestroy()
	{
		clearTrailObj();
	}

	void createTrailObject()
	{
		trailObj = new GameObject( "Weapon Trail " + gameObject.GetInstanceID() );
		trailObj.layer = LayerMask.NameToLayer( "Efx" );
		if( !simulateInWorldSpace )
		{
			trailObj.transform.parent = rootNode;
			trailObj.transform.localPosition = Vector3.zero;
			trailObj.transform.localRotation = Quaternion.identity;
		}
		
		trailMeshFilter = trailObj.AddComponent<MeshFilter>();
		
		// The filter shares trailMesh, so later genTrail rebuilds of that mesh show up on this
		// object.
		trailMeshFilter.mesh = trailMesh;
		
		MeshRenderer meshRendererObj = trailObj.AddComponent<MeshRenderer>();
		meshRendererObj.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRendererObj.receiveShadows = false;
		meshRendererObj.material = trailMaterial;

		// Attached here so the fade component already exists when clearTrailObj sends Clear.
		trailObj.AddComponent( typeof(EffectWeaponTrailClear) );
	}
	
	void clearTrailObj()
	{
		if( trailObj != null )
		{
			// Moved under the effect root so it no longer follows rootNode while it fades.
			trailObj.transform.parent = ClientManager.EffectRoot;
			//create a new mesh, so that the vertices (temp effect by weapon) will not be gone
			MeshFilter meshFilterOjb = trailObj.transform.GetComponent<MeshFilter>();
			
			Mesh newMesh = new Mesh();
			newMesh.name = "WeaponTrail";
			// The copy separates the fading object from trailMesh, which is cleared below and
			// reused by the next trail object.
			newMesh.vertices = trailMesh.vertices;
			newMesh.uv = trailMesh.uv;
			newMesh.triangles = trailMesh.triangles;
			meshFilterOjb.mesh = newMesh;

			//also need to create a new meterial, otherwise everything using same mat will disappear
			trailObj.GetComponent<Renderer>().material = new Material( trailMaterial );
			// Reaches EffectWeaponTrailClear.Clear and starts the fade; DontRequireReceiver keeps
			// the call silent if no receiver answers.
			trailObj.transform.SendMessage( "Clear", null, SendMessageOptions.DontRequireReceiver );
			// Dropping the reference makes the next enabled tick build a fresh object instead of
			// reusing the fading one.
			trailObj = null;
		}
		
		// Runs whether or not an object existed, so a later trail never connects to old samples.
		trailPosReference.Clear();
		trailMesh.Clear();
	}

	/// <summary>
	/// Appends the current node pair when asked, trims the history, then rebuilds trailMesh from
	/// the newest pair to the oldest. Does nothing while no trail object exists.
	/// </summary>
	void genTrail( bool getNewPosition )
	{
		if( trailObj != null )
		{
			if(getNewPosition)
			{
				if( trailPosReference.Count >= 2 )
				{
					// Local-space sampling keeps the history relative to rootNode, which matches
					// the parented trail object.
					newPoint0 = simulateInWorldSpace? trailNodes[0].transform.position : rootNode.InverseTransformPoint( trailNodes[0].transform.position );
					newPoint1 = simulateInWorldSpace? trailNodes[1].transform.position : rootNode.InverseTransformPoint( trailNodes[1].transform.position );
					
					trailPosReference.Add( newPoint0 );
					trailPosReference.Add( newPoint1 );
				}
				else
				{
					newPoint0 = simulateInWorldSpace? trailNodes[0].transform.position : rootNode.InverseTransformPoint( trailNodes[0].transform.position );
					newPoint1 = simulateInWorldSpace? trailNodes[1].transform.position : rootNode.InverseTransformPoint( trailNodes[1].transform.position );
					
					trailPosReference.Add( newPoint0 );
					trailPosReference.Add( newPoint1 );
				}
			}
			// Removes the oldest entries from the front. The excess is even because entries are
			// only ever added in pairs, so bottom/top alignment is kept.
			if( trailPosReference.Count > trailPosLimit )
			{
				for( int i = trailPosReference.Count - trailPosLimit; i > 0; i -- )
				{
					trailPosReference.RemoveAt( 0 );
				}
			}
			
			// Reset so that a one-pair history leaves trailVerticesTotal at 0 and the mesh
			// untouched below.
			trailVertices = new Vector3[0];
			trailVerticesTotal = 0;
			trailPosReferenceTotal = trailPosReference.Count;
			
			// A single pair cannot form a ribbon. Two pairs must be expanded because the first
			// span reads six entries back; three pairs are expanded too, to five.
			if( trailPosReferenceTotal > 2 )
			{
				if( trailPosReferenceTotal == 4 )
				{
					trailPos_Result = new List<Vector3>();
					trailPos_Result.Add( trailPosReference[ 0 ] );
					trailPos_Result.Add( trailPosReference[ 1 ] );

					// Inserts two cross-sections at one and two thirds of the way between the
					// pairs. Each bottom point moves toward its top by half the width shortfall,
					// and its top is set trailNodesDistance beyond it. Example: with a width of 1
					// and an interpolated span of 0.6, the bottom moves 0.2 and the top ends 1
					// from it.
					segV0_point = VectorX.LerpV3( trailPosReference[0], trailPosReference[2], 0.333f );
					segV1_point = VectorX.LerpV3( trailPosReference[1], trailPosReference[3], 0.333f );
					segV0V1_dir = ( segV1_point - segV0_point ).normalized;
					segV0V1_dis = Vector3.Distance( segV0_point, segV1_point );
					segV0V1_offset = ( trailNodesDistance - segV0V1_dis ) * 0.5f;
					
					segV0_point += segV0V1_dir * segV0V1_offset;
					
					trailPos_Result.Add( segV0_point );
					trailPos_Result.Add( segV0_point + segV0V1_dir * trailNodesDistance );

					segV0_point = VectorX.LerpV3( trailPosReference[0], trailPosReference[2], 0.666f );
					segV1_point = VectorX.LerpV3( trailPosReference[1], trailPosReference[3], 0.666f );
					segV0V1_dir = ( segV1_point - segV0_point ).normalized;
					segV0V1_dis = Vector3.Distance( segV0_point, segV1_point );
					segV0V1_offset = ( trailNodesDistance - segV0V1_dis ) * 0.5f;
					
					segV0_point += segV0V1_dir * segV0V1_offset;
					
					trailPos_Result.Add( segV0_point );
					trailPos_Result.Add( segV0_point + segV0V1_dir * trailNodesDistance );
					
					trailPos_Result.Add( trailPosReference[2] );
					trailPos_Result.Add( trailPosReference[3] );

					
					trailPosReferenceTotal = trailPos_Result.Count;
					// Four result pairs give 8 + 6 × 4 = 32 vertices: a starting pair, then 3
					// spans of 4 sampled pairs plus an end pair each.
					trailVertices = new Vector3[ trailPosReferenceTotal + ( trailPosReferenceTotal - 2 ) * trailSegments ];
					trailVerticesTotal = trailVertices.Length;
				}
				else
				if( trailPosReferenceTotal == 6 )
				{
					trailPos_Result = new List<Vector3>();
					trailPos_Result.Add( trailPosReference[ 0 ] );
					trailPos_Result.Add( trailPosReference[ 1 ] );

					// Inserts one midpoint section between each neighbouring pair, giving 10
					// entries and 10 + 8 × 4 = 42 vertices.
					segV0_point = VectorX.LerpV3( trailPosReference[0], trailPosReference[2], 0.5f );
					segV1_point = VectorX.LerpV3( trailPosReference[1], trailPosReference[3], 0.5f );
					segV0V1_dir = ( segV1_point - segV0_point ).normalized;
					segV0V1_dis = Vector3.Distance( segV0_point, segV1_point );
					segV0V1_offset = ( trailNodesDistance - segV0V1_dis ) * 0.5f;
					
					segV0_point += segV0V1_dir * segV0V1_offset;
					
					trailPos_Result.Add( segV0_point );
					trailPos_Result.Add( segV0_point + segV0V1_dir * trailNodesDistance );
					
					trailPos_Result.Add( trailPosReference[2] );
					trailPos_Result.Add( trailPosReference[3] );

					segV0_point = VectorX.LerpV3( trailPosReference[2], trailPosReference[4], 0.5f );
					segV1_point = VectorX.LerpV3( trailPosReference[3], trailPosReference[5], 0.5f );
					segV0V1_dir = ( segV1_point - segV0_point ).normalized;
					segV0V1_dis = Vector3.Distance( segV0_point, segV1_point );
					segV0V1_offset = ( trailNodesDistance - segV0V1_dis ) * 0.5f;
					
					segV0_point += segV0V1_dir * segV0V1_offset;
					
					trailPos_Result.Add( segV0_point );
					trailPos_Result.Add( segV0_point + segV0V1_dir * trailNodesDistance );
					
					trailPos_Result.Add( trailPosReference[4] );
					trailPos_Result.Add( trailPosReference[5] );

					
					trailPosReferenceTotal = trailPos_Result.Count;
					trailVertices = new Vector3[ trailPosReferenceTotal + ( trailPosReferenceTotal - 2 ) * trailSegments ];
					trailVerticesTotal = trailVertices.Length;
				}
				else
				{
					trailVertices = new Vector3[ trailPosReferenceTotal + ( trailPosReferenceTotal - 2 ) * trailSegments ];
					trailVerticesTotal = trailVertices.Length;
					// This refers to the history list itself, not a copy; the loops below only
					// read it.
					trailPos_Result = trailPosReference;
				}

				
				posIndex = 0;
				
				// Vertices run from the newest pair (the end of the list) back to the oldest, two
				// per cross-section, bottom then top.
				trailVertices[posIndex] = trailPos_Result[ trailPosReferenceTotal - 2 ];
				posIndex ++;
				trailVertices[posIndex] = trailPos_Result[ trailPosReferenceTotal - 1 ];
				posIndex ++;
				botPrev = botStart = trailVertices[0];
				topPrev = topStart = trailVertices[1];
				
				// End and next are the second and third newest pairs. The newest span has no
				// earlier neighbour, so its start tangent uses only its own chord.
				botEnd = trailPos_Result[ trailPosReferenceTotal - 4 ];
				topEnd = trailPos_Result[ trailPosReferenceTotal - 3 ];
				botNext = trailPos_Result[ trailPosReferenceTotal - 6 ];
				topNext = trailPos_Result[ trailPosReferenceTotal - 5 ];
				
				// The start tangent is half this span's chord; the end tangent adds half of the
				// following chord.
				botM0 = botM = (botEnd - botStart) * trailTangent;
				botM1 = botM + (botNext - botEnd) * trailTangent;
				topM0 = topM = (topEnd - topStart) * trailTangent;
				topM1 = topM + (topNext - topEnd) * trailTangent;

				// Generate intermediate track section
				int i;
				// Writes trailSegments interpolated pairs; the last of these, at t = 1, equals
				// botEnd/topEnd, which are then written again.
				for (i = 0; i < trailSegments; ++ i)
				{
					trailVertices[posIndex] = elapsed0[i] * botStart + elapsed1[i] * botM0 + elapsed2[i] * botM1 + elapsed3[i] * botEnd;
					posIndex ++;
					trailVertices[posIndex] = elapsed0[i] * topStart + elapsed1[i] * topM0 + elapsed2[i] * topM1 + elapsed3[i] * topEnd;
					posIndex ++;
				}
				
				trailVertices[posIndex] = botEnd;
				posIndex ++;
				trailVertices[posIndex] = topEnd;
				posIndex ++;
				
				// Middle spans, stepping back one pair per iteration. For 8 entries only i = 2
				// runs: it curves entries 4/5 to 2/3, with prev at 6/7 and next at 0/1.
				for (i = 2; i < (trailPosReferenceTotal - 4); i += 2)
				{
					botPrev = trailPos_Result[ trailPosReferenceTotal - i ];
					topPrev = trailPos_Result[ trailPosReferenceTotal - ( i - 1 ) ];
					botStart = trailPos_Result[ trailPosReferenceTotal - ( i + 2 ) ];
					topStart = trailPos_Result[ trailPosReferenceTotal - ( i + 1 ) ];
					botEnd = trailPos_Result[ trailPosReferenceTotal - ( i + 4 ) ];
					topEnd = trailPos_Result[ trailPosReferenceTotal - ( i + 3) ];
					botNext = trailPos_Result[ trailPosReferenceTotal - ( i + 6 ) ];
					topNext = trailPos_Result[ trailPosReferenceTotal - ( i + 5) ];
					
					// Both tangents blend this span's chord with the neighbouring chord on the
					// matching side.
					botM = (botEnd - botStart) * trailTangent;
					botM0 = ((botStart - botPrev) * trailTangent) + botM;
					botM1 = botM + (botNext - botEnd) * trailTangent;
					topM = (topEnd - topStart) * trailTangent;
					topM0 = ((topStart - topPrev) * trailTangent) + topM;
					topM1 = topM + (topNext - topEnd) * trailTangent;
					
					// Generate intermediate track section
					int j;
					for (j = 0; j < trailSegments; ++ j)
					{
						trailVertices[posIndex] = elapsed0[j] * botStart + elapsed1[j] * botM0 + elapsed2[j] * botM1 + elapsed3[j] * botEnd;
						posIndex ++;
						trailVertices[posIndex] = elapsed0[j] * topStart + elapsed1[j] * topM0 + elapsed2[j] * topM1 + elapsed3[j] * topEnd;
						posIndex ++;
					}
					
					trailVertices[posIndex] = botEnd;
					posIndex ++;
					trailVertices[posIndex] = topEnd;
					posIndex ++;
				}
				
				//First point recalculation, returning to starting point
				botPrev = trailPos_Result[ 4 ];
				topPrev = trailPos_Result[ 5 ];
				botStart = trailPos_Result[ 2 ];
				topStart = trailPos_Result[ 3 ];
				botEnd = botNext = trailPos_Result[ 0 ];
				topEnd = topNext = trailPos_Result[ 1 ];
				
				// The oldest span ends at entries 0/1 with nothing beyond it, so next equals end
				// and the end tangent is just half this chord.
				botM1 = botM = (botEnd - botStart) * trailTangent;
				botM0 = ((botStart - botPrev) * trailTangent) + botM;
				topM1 = topM = (topEnd - topStart) * trailTangent;
				topM0 = ((topStart - topPrev) * trailTangent) + topM;
				
				int k;
				for (k = 0; k < trailSegments; ++ k)
				{
					trailVertices[posIndex] = elapsed0[k] * botStart + elapsed1[k] * botM0 + elapsed2[k] * botM1 + elapsed3[k] * botEnd;
					posIndex ++;
					trailVertices[posIndex] = elapsed0[k] * topStart + elapsed1[k] * topM0 + elapsed2[k] * topM1 + elapsed3[k] * topEnd;
					posIndex ++;
				}
				
				// The oldest pair closes the strip in the last two slots, so posIndex ends at
				// trailVerticesTotal - 1.
				trailVertices[posIndex] = botEnd;
				posIndex ++;
				trailVertices[posIndex] = topEnd;
			}
			
			// Skipped when fewer than two pairs exist, which leaves the mesh unchanged.
			if( trailVerticesTotal > 2 )
			{
				trailMesh.Clear();
				trailMesh.name = "WeaponTrail";
				trailMesh.vertices = trailVertices;
				
				// Every normal points straight up.
				Vector3[] newNormals = new Vector3[ trailVerticesTotal ];
				for( int j = 0; j < trailVerticesTotal; j ++ )
				{
					newNormals[j] = Vector3.up;
				}
				trailMesh.normals = newNormals;
				
				// The UV and triangle arrays depend only on the vertex count, so each is built
				// once per count and cached in the static dictionaries for all instances.
				if( trailUVsData.ContainsKey( trailVerticesTotal ) )
				{
					trailMesh.uv = trailUVsData[ trailVerticesTotal ];
				}
				else
				{
					trailUV = new Vector2[ trailVerticesTotal ];
					trailUV[0] = uv00;
					trailUV[1] = uv01;
					if( trailVerticesTotal > 4 )
					{
						// u runs from 0 at the newest pair to 1 at the oldest, in equal steps per
						// cross-section; v is 0 on the bottom edge and 1 on the top. With 32
						// vertices the step is 1/15.
						float uv_unit = 1.0f / ( trailVerticesTotal * 0.5f - 1 );
						float uvAccumulation = uv_unit;
						for( int i = 2; i < ( trailVerticesTotal - 2 ); i += 2 )
						{
							trailUV[i] = new Vector2( uvAccumulation, 0 );
							trailUV[i+1] = new Vector2( uvAccumulation, 1 );
							uvAccumulation += uv_unit;
						}
					}
					trailUV[ trailVerticesTotal - 2 ] = uv10;
					trailUV[ trailVerticesTotal - 1 ] = uv11;
					trailUVsData.Add( trailVerticesTotal, trailUV );
					trailMesh.uv = trailUV;
				}
				
				if( trailTrianglesData.ContainsKey( trailVerticesTotal ) )
				{
					trailMesh.triangles = trailTrianglesData[ trailVerticesTotal ];
				}
				else
				{
					// A strip of n vertices forms n/2 - 1 quads of two triangles each, that is (n
					// - 2) × 3 indices; 32 vertices give 90.
					trailTriangles = new int[ ( trailVerticesTotal - 2 ) * 3 ];
					triOffset = 0;
					for( int i = 0; i < trailTriangles.Length; i += 6 )
					{
						// Each quad joins the pair at triOffset to the next pair, using triangles
						// (o, o+2, o+1) and (o+1, o+2, o+3).
						trailTriangles[i] = triOffset;
						trailTriangles[i+1] = trailTriangles[i+4] = triOffset + 2;
						trailTriangles[i+2] = trailTriangles[i+3] = triOffset + 1;
						trailTriangles[i+5] = triOffset + 3;
						triOffset += 2;
					}
					trailTrianglesData.Add( trailVerticesTotal, trailTriangles );
					trailMesh.triangles = trailTriangles;
				}
				
				trailMeshFilter.mesh = trailMesh;
			}
		}
	}

	public static Dictionary<int, Vector2[]> trailUVsData = new Dictionary<int, Vector2[]>();
	public static Dictionary<int, int[]> trailTrianglesData = new Dictionary<int, int[]>();
	static readonly Vector2 uv00 = new Vector2( 0, 0 );
	static readonly Vector2 uv01 = new Vector2( 0, 1 );
	static readonly Vector2 uv10 = new Vector2( 1, 0 );
	static readonly Vector2 uv11 = new Vector2( 1, 1 );
}
/******************************************************************************/
[AddComponentMenu("BlastBreaker/Effect/Weapon Trail Clear")]
public class EffectWeaponTrailClear : MonoBehaviour
{
	/// <summary>
	/// Fades and removes a detached trail object. Clear sets fade.y to 1. Each fixed step passes
	/// fade through MathX.Fade01 at rate 2.4, and its x component, eased by MathX.SmoothStep, feeds
	/// the shader's fade property.
	/// </summary>
	Renderer ren;
	Vector2 fade = Vector2.zero;

	void Start ()
	{
		ren = GetComponent<Renderer>();
	}

	/// <summary>
	/// Called by name through SendMessage from EffectWeaponTrail.clearTrailObj.
	/// </summary>
	void Clear ()
	{
		fade.y = 1.0f;
	}

	void FixedUpdate ()
	{
		fade = MathX.Fade01( fade, 2.4f );
		
		ren.material.SetFloat( GameManager.shaPropId_Fade, MathX.SmoothStep( 0, 1, fade.x ) );
		// Once x reaches 1, the GameObject, with its mesh and renderer, is destroyed 0.2 seconds
		// later.
		if( fade.x >= 1.0f )
		{
			Destroy( gameObject, 0.2f );
		}
	}
}
