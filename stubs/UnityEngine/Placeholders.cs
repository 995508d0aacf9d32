// Stands in for the Unity engine: what a scene or prefab would have wired into serialised fields, as blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		private const int ListPlaceholderCount = 3;
		internal const int BlankImageSize = 100;

		/// <summary>
		/// Fills each null serialised field of the game's component (public or [SerializeField], not
		/// [NonSerialized], static or readonly) whose type is an engine object: a child object named after
		/// the field carrying that component, a bare child for a GameObject, a blank asset otherwise; an
		/// empty array or List gets three. Types already on inChain (the placeholders being built) get none.
		/// The engine's own components are left alone: their fields are their own state.
		/// </summary>
		internal static void Wire(Component inComponent, List<Type> inChain)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type type = inComponent.GetType(); type != null && type.Assembly != engine; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialised(field))
					{
						WireField(inComponent, field, inChain);
					}
				}
			}
		}

		internal static bool IsSerialised(FieldInfo inField)
		{
			return (inField.IsPublic || inField.IsDefined(typeof(SerializeField), true)) && !inField.IsDefined(typeof(NonSerializedAttribute), false) && !inField.IsInitOnly && !inField.IsLiteral && !inField.IsStatic;
		}

		private static void WireField(Component inComponent, FieldInfo inField, List<Type> inChain)
		{
			Type fieldType = inField.FieldType;
			object value = inField.GetValue(inComponent);
			if (typeof(Object).IsAssignableFrom(fieldType))
			{
				if ((Object)value == null)
				{
					Object placeholder = Make(fieldType, inField.Name, inComponent.gameObject, inChain);
					if ((object)placeholder != null)
					{
						inField.SetValue(inComponent, placeholder);
					}
				}
				return;
			}
			Type elementType = ListElementType(fieldType);
			if (elementType == null || !typeof(Object).IsAssignableFrom(elementType) || !CanMake(elementType, inChain))
			{
				return;
			}
			IList list = (IList)value;
			if (list != null && list.Count > 0)
			{
				return;
			}
			if (fieldType.IsArray)
			{
				list = Array.CreateInstance(elementType, ListPlaceholderCount);
				for (int i = 0; i < ListPlaceholderCount; i++)
				{
					list[i] = Make(elementType, ItemName(inField.Name, i), inComponent.gameObject, inChain);
				}
			}
			else
			{
				if (list == null)
				{
					list = (IList)Activator.CreateInstance(fieldType);
				}
				for (int i = 0; i < ListPlaceholderCount; i++)
				{
					list.Add(Make(elementType, ItemName(inField.Name, i), inComponent.gameObject, inChain));
				}
			}
			inField.SetValue(inComponent, list);
		}

		internal static Type ListElementType(Type inType)
		{
			if (inType.IsArray && inType.GetArrayRank() == 1)
			{
				return inType.GetElementType();
			}
			if (inType.IsGenericType && inType.GetGenericTypeDefinition() == typeof(List<>))
			{
				return inType.GetGenericArguments()[0];
			}
			return null;
		}

		private static string ItemName(string inFieldName, int inIndex)
		{
			return inIndex == 0 ? inFieldName : inFieldName + " (" + inIndex + ")";
		}

		private static bool CanMake(Type inType, List<Type> inChain)
		{
			if (inType == typeof(GameObject) || typeof(Transform).IsAssignableFrom(inType))
			{
				return true;
			}
			if (inType.IsAbstract || inType.IsInterface || inType.ContainsGenericParameters)
			{
				return false;
			}
			if (typeof(Component).IsAssignableFrom(inType))
			{
				return inType != typeof(Component) && inType != typeof(Behaviour) && inType != typeof(MonoBehaviour) && !inChain.Contains(inType);
			}
			return inType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static Object Make(Type inType, string inName, GameObject inOwner, List<Type> inChain)
		{
			if (!CanMake(inType, inChain))
			{
				return null;
			}
			if (inType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(inType))
			{
				return MakeAsset(inType, inName);
			}
			GameObject child = new GameObject(inName);
			child.transform.SetParent(inOwner.transform, false);
			if (inType == typeof(GameObject))
			{
				return child;
			}
			if (typeof(Transform).IsAssignableFrom(inType))
			{
				return child.transform;
			}
			return child.AddComponentInternal(inType, inChain, true);
		}

		/// <summary>
		/// A blank asset of the type named as given: a Sprite or Texture2D of a fixed size, a prefab
		/// GameObject (in no scene) for GameObject, such a prefab carrying the component for a component
		/// type, or a new object of any other asset type. Null for a type that cannot be made.
		/// </summary>
		internal static Object MakeAsset(Type inType, string inName)
		{
			Object asset;
			if (inType == typeof(GameObject) || typeof(Component).IsAssignableFrom(inType))
			{
				GameObject prefab = new GameObject(inName, true);
				if (inType == typeof(GameObject))
				{
					return prefab;
				}
				return typeof(Transform).IsAssignableFrom(inType) ? prefab.transform : prefab.AddComponentInternal(inType, null, true);
			}
			if (inType == typeof(Sprite))
			{
				Texture2D texture = new Texture2D(BlankImageSize, BlankImageSize);
				texture.name = inName;
				asset = Sprite.Create(texture, new Rect(0f, 0f, BlankImageSize, BlankImageSize), new Vector2(0.5f, 0.5f));
			}
			else if (inType == typeof(Texture2D) || inType == typeof(Texture))
			{
				asset = new Texture2D(BlankImageSize, BlankImageSize);
			}
			else
			{
				if (!typeof(Object).IsAssignableFrom(inType) || inType.IsAbstract || inType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					return null;
				}
				asset = (Object)Activator.CreateInstance(inType, true);
			}
			asset.name = inName;
			return asset;
		}
	}
}
