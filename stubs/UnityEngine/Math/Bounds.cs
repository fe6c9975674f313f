// Stand-in for the Unity engine: Bounds, an axis-aligned box (centre and extents).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		[SerializeField]
		Vector3 m_Center;
		[SerializeField]
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.m_Center = center;
			this.m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return this.m_Center; }
			set { this.m_Center = value; }
		}

		public Vector3 extents
		{
			get { return this.m_Extents; }
			set { this.m_Extents = value; }
		}

		public Vector3 size
		{
			get { return this.m_Extents * 2f; }
			set { this.m_Extents = value * 0.5f; }
		}
	}
}
