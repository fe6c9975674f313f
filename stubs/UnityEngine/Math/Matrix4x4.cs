// Stand-in for the Unity engine: Matrix4x4, a 4x4 transform matrix (column vectors, mRowColumn fields).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00;
		public float m10;
		public float m20;
		public float m30;
		public float m01;
		public float m11;
		public float m21;
		public float m31;
		public float m02;
		public float m12;
		public float m22;
		public float m32;
		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			Matrix4x4 m;
			m.m00 = (1f - (yy + zz)) * s.x;
			m.m10 = (xy + wz) * s.x;
			m.m20 = (xz - wy) * s.x;
			m.m30 = 0f;
			m.m01 = (xy - wz) * s.y;
			m.m11 = (1f - (xx + zz)) * s.y;
			m.m21 = (yz + wx) * s.y;
			m.m31 = 0f;
			m.m02 = (xz + wy) * s.z;
			m.m12 = (yz - wx) * s.z;
			m.m22 = (1f - (xx + yy)) * s.z;
			m.m32 = 0f;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		float Get(int row, int column)
		{
			// An index outside 0..15 falls to the default and reads m33 here. The engine's
			// row-and-column indexer throws IndexOutOfRangeException for such an index.
			switch (row + column * 4)
			{
				case 0: return this.m00;
				case 1: return this.m10;
				case 2: return this.m20;
				case 3: return this.m30;
				case 4: return this.m01;
				case 5: return this.m11;
				case 6: return this.m21;
				case 7: return this.m31;
				case 8: return this.m02;
				case 9: return this.m12;
				case 10: return this.m22;
				case 11: return this.m32;
				case 12: return this.m03;
				case 13: return this.m13;
				case 14: return this.m23;
				default: return this.m33;
			}
		}

		void Set(int row, int column, float value)
		{
			// An index outside 0..15 falls to the default and overwrites m33 here. The engine's
			// row-and-column indexer throws IndexOutOfRangeException for such an index.
			switch (row + column * 4)
			{
				case 0: this.m00 = value; break;
				case 1: this.m10 = value; break;
				case 2: this.m20 = value; break;
				case 3: this.m30 = value; break;
				case 4: this.m01 = value; break;
				case 5: this.m11 = value; break;
				case 6: this.m21 = value; break;
				case 7: this.m31 = value; break;
				case 8: this.m02 = value; break;
				case 9: this.m12 = value; break;
				case 10: this.m22 = value; break;
				case 11: this.m32 = value; break;
				case 12: this.m03 = value; break;
				case 13: this.m13 = value; break;
				case 14: this.m23 = value; break;
				default: this.m33 = value; break;
			}
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 t = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						t.Set(r, c, this.Get(c, r));
					}
				}
				return t;
			}
		}

		// Gauss-Jordan elimination with partial pivoting; a singular matrix gives all zeros.
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						a[r, c] = this.Get(r, c);
					}
					a[r, r + 4] = 1.0;
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
					{
						if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
						{
							pivot = r;
						}
					}
					if (Math.Abs(a[pivot, col]) < 1e-30)
					{
						return new Matrix4x4();
					}
					if (pivot != col)
					{
						for (int c = 0; c < 8; c++)
						{
							double tmp = a[col, c];
							a[col, c] = a[pivot, c];
							a[pivot, c] = tmp;
						}
					}
					double p = a[col, col];
					for (int c = 0; c < 8; c++)
					{
						a[col, c] /= p;
					}
					for (int r = 0; r < 4; r++)
					{
						if (r != col && a[r, col] != 0.0)
						{
							double f = a[r, col];
							for (int c = 0; c < 8; c++)
							{
								a[r, c] -= f * a[col, c];
							}
						}
					}
				}
				Matrix4x4 inv = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						inv.Set(r, c, (float)a[r, c + 4]);
					}
				}
				return inv;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					m.Set(r, c, lhs.Get(r, 0) * rhs.Get(0, c) + lhs.Get(r, 1) * rhs.Get(1, c) + lhs.Get(r, 2) * rhs.Get(2, c) + lhs.Get(r, 3) * rhs.Get(3, c));
				}
			}
			return m;
		}

		// With the projective divide.
		public Vector3 MultiplyPoint(Vector3 point)
		{
			Vector3 v = this.MultiplyPoint3x4(point);
			float w = this.m30 * point.x + this.m31 * point.y + this.m32 * point.z + this.m33;
			w = 1f / w;
			return new Vector3(v.x * w, v.y * w, v.z * w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				this.m00 * point.x + this.m01 * point.y + this.m02 * point.z + this.m03,
				this.m10 * point.x + this.m11 * point.y + this.m12 * point.z + this.m13,
				this.m20 * point.x + this.m21 * point.y + this.m22 * point.z + this.m23);
		}

		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				this.m00 * vector.x + this.m01 * vector.y + this.m02 * vector.z,
				this.m10 * vector.x + this.m11 * vector.y + this.m12 * vector.z,
				this.m20 * vector.x + this.m21 * vector.y + this.m22 * vector.z);
		}
	}
}
