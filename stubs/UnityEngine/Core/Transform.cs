// Stand-in for the Unity engine: Transform (position, rotation and scale in a parent/child
// hierarchy) and RectTransform, the Transform of UI objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue = Vector3.zero;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return this.localPositionValue; }
			set { this.localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return this.localRotationValue; }
			set { this.localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return this.localScaleValue; }
			set { this.localScaleValue = value; }
		}

		public Vector3 position
		{
			get
			{
				if ((object)this.parentTransform == null)
				{
					return this.localPositionValue;
				}
				return this.parentTransform.TransformPoint(this.localPositionValue);
			}
			set
			{
				if ((object)this.parentTransform == null)
				{
					this.localPositionValue = value;
				}
				else
				{
					this.localPositionValue = this.parentTransform.InverseTransformPoint(value);
				}
			}
		}

		public Quaternion rotation
		{
			get
			{
				if ((object)this.parentTransform == null)
				{
					return this.localRotationValue;
				}
				return this.parentTransform.rotation * this.localRotationValue;
			}
			set
			{
				if ((object)this.parentTransform == null)
				{
					this.localRotationValue = value;
				}
				else
				{
					this.localRotationValue = Quaternion.Inverse(this.parentTransform.rotation) * value;
				}
			}
		}

		// The world scale, ignoring the skew a rotated parent gives a non-uniform scale.
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = this.localScaleValue;
				if ((object)this.parentTransform != null)
				{
					s.Scale(this.parentTransform.lossyScale);
				}
				return s;
			}
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
		}

		public Vector3 localEulerAngles
		{
			get { return this.localRotationValue.eulerAngles; }
			set { this.localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return this.rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return this.rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return this.rotation * Vector3.up; }
		}

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value); }
		}

		// The world position, rotation and scale stay as they were.
		public void SetParent(Transform parent)
		{
			if ((object)parent == (object)this.parentTransform)
			{
				return;
			}
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			Vector3 worldScale = this.lossyScale;
			this.AttachTo(parent);
			this.position = worldPosition;
			this.rotation = worldRotation;
			if ((object)parent != null)
			{
				Vector3 p = parent.lossyScale;
				worldScale = new Vector3(Divide(worldScale.x, p.x), Divide(worldScale.y, p.y), Divide(worldScale.z, p.z));
			}
			this.localScaleValue = worldScale;
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		// Moves this transform under another one, with the activation changes that follow.
		internal void AttachTo(Transform parent)
		{
			GameObject go = this.owner;
			bool wasActive = go.activeInHierarchy;
			if ((object)this.parentTransform != null)
			{
				this.parentTransform.children.Remove(this);
			}
			this.parentTransform = parent;
			if ((object)parent != null)
			{
				parent.children.Add(this);
			}
			Engine.ActiveChanged(go, wasActive);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here. Unity reorders it among the scene's root
			// objects.
			if ((object)this.parentTransform == null)
			{
				return;
			}
			List<Transform> siblings = this.parentTransform.children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsLastSibling()
		{
			this.SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(this.children).GetEnumerator();
		}

		// A path of child names separated by '/'.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.owner.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return this.Find(name);
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = position;
			p.Scale(this.localScaleValue);
			p = this.localRotationValue * p + this.localPositionValue;
			if ((object)this.parentTransform != null)
			{
				p = this.parentTransform.TransformPoint(p);
			}
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = position;
			if ((object)this.parentTransform != null)
			{
				p = this.parentTransform.InverseTransformPoint(p);
			}
			p = Quaternion.Inverse(this.localRotationValue) * (p - this.localPositionValue);
			Vector3 s = this.localScaleValue;
			return new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return this.rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(this.rotation) * direction;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			this.position = point + q * (this.position - point);
			this.rotation = q * this.rotation;
		}

		public void LookAt(Transform target)
		{
			this.LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - this.position;
			if (direction != Vector3.zero)
			{
				this.rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(this.localPositionValue, this.localRotationValue, this.localScaleValue);
				if ((object)this.parentTransform != null)
				{
					m = this.parentTransform.localToWorldMatrix * m;
				}
				return m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return this.localToWorldMatrix.inverse; }
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		// With the anchors and pivot at the centre, the anchored position is the local position.
		public Vector2 anchoredPosition
		{
			get { return new Vector2(this.localPositionValue.x, this.localPositionValue.y); }
			set { this.localPositionValue = new Vector3(value.x, value.y, this.localPositionValue.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return this.localPositionValue; }
			set { this.localPositionValue = value; }
		}

		public Vector2 sizeDelta
		{
			get { return this.sizeDeltaValue; }
			set { this.sizeDeltaValue = value; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// Sets the size delta outright. Unity does the same only when both anchors meet at one
			// point; otherwise it subtracts the parent's share of the stretch.
			if (axis == Axis.Horizontal)
			{
				this.sizeDeltaValue.x = size;
			}
			else
			{
				this.sizeDeltaValue.y = size;
			}
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// Corners lie half the size delta out from the local origin. This matches Unity only
			// for a centred pivot and anchors that meet at one point.
			float w = this.sizeDeltaValue.x * 0.5f;
			float h = this.sizeDeltaValue.y * 0.5f;
			fourCornersArray[0] = this.TransformPoint(new Vector3(-w, -h, 0f));
			fourCornersArray[1] = this.TransformPoint(new Vector3(-w, h, 0f));
			fourCornersArray[2] = this.TransformPoint(new Vector3(w, h, 0f));
			fourCornersArray[3] = this.TransformPoint(new Vector3(w, -h, 0f));
		}
	}
}
