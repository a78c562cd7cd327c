// Part of a stand-in for the Unity engine (headless, only what the game uses): Transform, with parents and full
// position/rotation/scale math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale of a GameObject, relative to its parent. Enumerating it yields the children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 m_LocalPosition = Vector3.zero;
		[NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>World scale, as the product of the local scales (rotation skew ignored, as Unity approximates).</summary>
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>The parent. Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		void SetParent(Transform value)
		{
			if (ReferenceEquals(value, m_Parent)) return;
			for (Transform t = value; t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, this)) return;
			}
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = value;
			if (value != null) value.children.Add(this);
			position = worldPosition;
			rotation = worldRotation;
			if (value == null)
			{
				m_LocalScale = worldScale;
			}
			else
			{
				Vector3 ps = value.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			if (!go.template && wasActive != go.activeInHierarchy) Engine.HierarchyActiveChanged(go, !wasActive);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		/// <summary>Attaches without touching the local values (engine use: building prefabs and clones).</summary>
		internal void SetParentKeepLocal(Transform value)
		{
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = value;
			if (value != null) value.children.Add(this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>The direct child with that name ("a/b" goes down a path), or null.</summary>
		public Transform FindChild(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in current.children)
				{
					if (child.gameObject.name == part && !child.destroyed)
					{
						found = child;
						break;
					}
				}
				if (found == null) return null;
				current = found;
			}
			return current;
		}

		/// <summary>Rotates by the Euler angles (degrees) around the local axes.</summary>
		public void Rotate(Vector3 eulerAngles)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		/// <summary>Local point to world space.</summary>
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		/// <summary>World point to local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
