/*
 * Clips a polygon, held as parallel arrays of positions, normals and tangents, against one plane
 * and keeps the vertices with non-negative signed distance. The result is null, the input itself,
 * or a new polygon whose crossing points get interpolated normals and tangents.
 */
using UnityEngine;

public class DecalPolygon {
	
	public int verticeCount;
	public Vector3[] normal;
	public Vector3[] vertice;
	public Vector4[] tangent;
	
	public DecalPolygon(){
		this.verticeCount = 0;
		// Capacity is fixed at nine vertices per polygon.
		this.vertice = new Vector3[9];
		this.normal = new Vector3[9];
		this.tangent = new Vector4[9];
	}
	
	public static DecalPolygon ClipPolygonAgainstPlane (DecalPolygon polygon, Vector4 plane) {
		bool[] vertexInFrontOfClippingPlane = new bool[10];
		int frontVertexCount = 0;
		Vector3 planeNormal = new Vector3(plane.x, plane.y, plane.z);
		for(int i=0; i<polygon.verticeCount; i++){
			// A vertex is flagged when its signed distance dot(v, n) + w is negative; flagged
			// vertices are dropped.
			vertexInFrontOfClippingPlane[i] = Vector3.Dot(polygon.vertice[i], planeNormal) + plane.w < 0.0f;
			if(vertexInFrontOfClippingPlane[i])
			{
				frontVertexCount++;
			}
		}
		// Early on out test
		if (frontVertexCount == polygon.verticeCount) {
			// Every vertex is dropped, so callers get null rather than an empty polygon.
			return null;
		}
		// Early on out test
		if (frontVertexCount == 0) {
			// Nothing is dropped, so the same instance is returned, not a copy.
			return polygon;
		}
		// Clip polygon
		DecalPolygon newPolygon = new DecalPolygon ();
		newPolygon.verticeCount = 0;
		for (int i = 0; i < polygon.verticeCount; i++) {
			// The previous index wraps, so the closing edge from the last vertex to vertex 0 is
			// also tested.
			int iPrev = i == 0 ? (polygon.verticeCount - 1) : (i - 1);
			if (vertexInFrontOfClippingPlane [i]) {
				if (!vertexInFrontOfClippingPlane [iPrev]) {
					Vector3 Vstart = polygon.vertice[i];
					Vector3 Vend = polygon.vertice[iPrev];
					Vector3 dir = (Vend - Vstart).normalized;
					// l is the distance from Vstart along the unit edge to the plane. Example:
					// n=(0,1,0), w=0, Vstart=(0,-1,0), Vend=(0,3,0) gives l=1 and l/length=0.25,
					// so the point is (0,0,0).
					float l = -(Vector3.Dot (planeNormal, Vstart) + (float)plane.w) / Vector3.Dot (planeNormal, dir);
					newPolygon.tangent [newPolygon.verticeCount] = polygon.tangent[i] + (polygon.tangent[iPrev] - polygon.tangent[i]) * (l / (Vend - Vstart).magnitude);
					newPolygon.vertice [newPolygon.verticeCount] = Vstart + (Vend - Vstart).normalized * l;
					newPolygon.normal [newPolygon.verticeCount] = polygon.normal[i] + (polygon.normal[iPrev] - polygon.normal[i]) * (l / (Vend - Vstart).magnitude);
					newPolygon.verticeCount++;
				}
			} else {
				// The edge leaves the dropped side here, so its crossing point is emitted before
				// vertex i, keeping the vertex order.
				if (vertexInFrontOfClippingPlane [iPrev]) {
					Vector3 Vstart = polygon.vertice[iPrev];
					Vector3 Vend = polygon.vertice[i];
					Vector3 dir = (Vend - Vstart).normalized;
					float l = -(Vector3.Dot (planeNormal, Vstart) + (float)plane.w) / Vector3.Dot (planeNormal, dir);
					newPolygon.tangent [newPolygon.verticeCount] = polygon.tangent[iPrev] + (polygon.tangent[i] - polygon.tangent[iPrev]) * (l / (Vend - Vstart).magnitude);
					newPolygon.vertice [newPolygon.verticeCount] = Vstart + (Vend - Vstart).normalized * l;
					newPolygon.normal [newPolygon.verticeCount] = polygon.normal[iPrev] + (polygon.normal[i] - polygon.normal[iPrev]) * (l / (Vend - Vstart).magnitude);
					newPolygon.verticeCount++;
				}
				// Add the vertex
				newPolygon.tangent [newPolygon.verticeCount] = polygon.tangent[i];
				newPolygon.vertice [newPolygon.verticeCount] = polygon.vertice [i];
				newPolygon.normal [newPolygon.verticeCount] = polygon.normal [i];
				newPolygon.verticeCount++;
			}
		}
		return newPolygon;
	}
}
