// Stand-in for the Unity engine: Mesh (stores its arrays), MeshFilter and BoneWeight.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] uv0 = new Vector2[0];
		Vector4[] t = new Vector4[0];
		BoneWeight[] bw = new BoneWeight[0];
		Matrix4x4[] bp = new Matrix4x4[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
		// The getters return copies, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])this.v.Clone(); } set { this.v = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])this.n.Clone(); } set { this.n = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])this.uv0.Clone(); } set { this.uv0 = (Vector2[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])this.t.Clone(); } set { this.t = (Vector4[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])this.bw.Clone(); } set { this.bw = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])this.bp.Clone(); } set { this.bp = (Matrix4x4[])value.Clone(); } }
		public int vertexCount { get { return this.v.Length; } }
		public int subMeshCount
		{
			get { return this.subMeshes.Count; }
			set
			{
				while (this.subMeshes.Count > value) { this.subMeshes.RemoveAt(this.subMeshes.Count - 1); }
				while (this.subMeshes.Count < value) { this.subMeshes.Add(new int[0]); }
			}
		}
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in this.subMeshes) { all.AddRange(s); }
				return all.ToArray();
			}
			set { this.subMeshCount = 1; this.subMeshes[0] = (int[])value.Clone(); }
		}
		public int[] GetTriangles(int submesh) { return (int[])this.subMeshes[submesh].Clone(); }
		/// <summary>
		/// Indices are stored unchecked, while Unity rejects triangles that refer to vertices past
		/// vertexCount.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { this.subMeshes[submesh] = (int[])triangles.Clone(); }
		public void Clear()
		{
			this.v = new Vector3[0]; this.n = new Vector3[0]; this.uv0 = new Vector2[0]; this.t = new Vector4[0]; this.bw = new BoneWeight[0];
			for (int i = 0; i < this.subMeshes.Count; i++) { this.subMeshes[i] = new int[0]; }
		}
		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh
		{
			// Hands back the shared mesh itself, so edits reach every filter that shares it; Unity
			// copies the shared mesh on the first read.
			get { if (this.sharedMesh == null) { this.sharedMesh = new Mesh(); } return this.sharedMesh; }
			set { this.sharedMesh = value; }
		}
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}
}
