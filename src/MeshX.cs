using UnityEngine;

/// <summary>
/// Buffers for merging skinned part meshes into one mesh over several frames (see ChaCustom).
/// </summary>
public class MeshX
{
	/// <summary>
	/// One source part: its mesh data, its matrices into the merged mesh's space and its renderer.
	/// </summary>
	public class MCBInstance
	{
		public SkinnedMeshRenderer renderer;
		public Matrix4x4 transform;
		public Matrix4x4 inverseTranspose;
		public int vertexCount;
		public int triangleCount;
		public Vector3[] vertices;
		public Vector3[] normals;
		public Vector4[] tangents;
		public Vector2[] uv;
		public int[] triangles0;
		public BoneWeight[] boneWeights;
		// Per vertex, the four bone indices into this part's renderer.bones, kept as read before
		// they are remapped.
		public int[][] BoneWeightIndex;

		public void SetBoneWeights(BoneWeight[] weights)
		{
			this.boneWeights = weights;
			this.BoneWeightIndex = new int[weights.Length][];
			for (int i = 0; i < weights.Length; i++)
			{
				this.BoneWeightIndex[i] = new int[] { weights[i].boneIndex0, weights[i].boneIndex1, weights[i].boneIndex2, weights[i].boneIndex3 };
			}
		}
	}

	/// <summary>
	/// The merged mesh's arrays, filled part after part.
	/// </summary>
	public class MCBProduct
	{
		public Vector3[] vertices;
		public Vector3[] normals;
		public Vector4[] tangents;
		public Vector2[] uv;
		public int[] triangles;
		public BoneWeight[] boneWeights;
	}
}
