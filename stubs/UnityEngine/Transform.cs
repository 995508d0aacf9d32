// Stands in for the Unity engine: Transform, the place of an object in the tree and in space.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component
	{
		private readonly List<Transform> _children = new List<Transform>();
		private Transform _parent;
		private Vector3 _localPosition = Vector3.zero;
		/// <summary>
		/// Unity exposes this as a public localRotation that can be read and set; here it is
		/// reached only through localEulerAngles, rotation and the internal placement methods.
		/// </summary>
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		internal List<Transform> ChildList
		{
			get { return _children; }
		}

		/// <summary>
		/// Read-only here, whereas in Unity setting parent works as SetParent(parent, true).
		/// </summary>
		public Transform parent
		{
			get { return _parent; }
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while ((object)current._parent != null)
				{
					current = current._parent;
				}
				return current;
			}
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return _children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves the object under a new parent as its last child; worldPositionStays keeps its place in the world.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent != null && parent.IsDestroyed)
			{
				parent = null;
			}
			if (ReferenceEquals(parent, _parent))
			{
				return;
			}
			for (Transform ancestor = parent; (object)ancestor != null; ancestor = ancestor._parent)
			{
				if (ReferenceEquals(ancestor, this))
				{
					Debug.LogError("Cannot make a transform a child of itself or of its own children.");
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			SceneManager.SceneData scene = root.gameObject.RootScene;

			if ((object)_parent != null)
			{
				_parent._children.Remove(this);
			}
			else
			{
				SceneManager.RemoveRoot(gameObject);
			}
			_parent = parent;
			if ((object)parent != null)
			{
				parent._children.Add(this);
			}
			else
			{
				SceneManager.AddRoot(gameObject, scene);
			}

			if (worldPositionStays)
			{
				rotation = worldRotation;
				Vector3 parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				position = worldPosition;
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				EngineLoop.RefreshActivity(gameObject);
			}
		}

		private List<Transform> Siblings
		{
			get
			{
				if ((object)_parent != null)
				{
					return _parent._children;
				}
				SceneManager.SceneData scene = gameObject.RootScene;
				return scene == null ? null : scene.RootTransforms;
			}
		}

		/// <summary>
		/// Private here, whereas Unity's SetSiblingIndex is public.
		/// </summary>
		private void SetSiblingIndex(int inIndex)
		{
			List<Transform> siblings = Siblings;
			if (siblings == null)
			{
				return;
			}
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(inIndex, 0, siblings.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		/// <summary>Finds a child by name, or by a path such as "a/b" through the children.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in current._children)
				{
					if (child.name == part)
					{
						found = child;
						break;
					}
				}
				if ((object)found == null)
				{
					return null;
				}
				current = found;
			}
			return current;
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 inParentSpace = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return (object)_parent == null ? inParentSpace : _parent.TransformPoint(inParentSpace);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 inParentSpace = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
			Vector3 unrotated = Quaternion.Inverse(_localRotation) * (inParentSpace - _localPosition);
			return new Vector3(Divide(unrotated.x, _localScale.x), Divide(unrotated.y, _localScale.y), Divide(unrotated.z, _localScale.z));
		}

		private static float Divide(float inValue, float inBy)
		{
			return inBy == 0f ? 0f : inValue / inBy;
		}

		internal void DetachForDestroy()
		{
			if ((object)_parent != null)
			{
				_parent._children.Remove(this);
				_parent = null;
			}
			else
			{
				SceneManager.RemoveRoot(gameObject);
			}
		}

		/// <summary>Sets the place of a new copy without any of the checks or callbacks of SetParent.</summary>
		internal void CopyPlacement(Transform inSource)
		{
			_localPosition = inSource._localPosition;
			_localRotation = inSource._localRotation;
			_localScale = inSource._localScale;
		}

		internal void AttachChildForCopy(Transform inChild)
		{
			inChild._parent = this;
			_children.Add(inChild);
		}
	}
}
