// Stands in for the Unity engine: Instantiate, a deep copy of an object tree with its components' serialised values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int MaxDepth = 10;

		/// <summary>
		/// Copies an asset, or the whole tree of a GameObject or component: every component with its
		/// serialised field values, references into the copied tree pointing into the copy. The copy
		/// goes to the active scene at the original's place in the world, or under inParent at its local place,
		/// and wakes when active.
		/// </summary>
		internal static Object Clone(Object inOriginal, Transform inParent)
		{
			if (inOriginal == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Component originalComponent = inOriginal as Component;
			GameObject sourceRoot = (object)originalComponent != null ? originalComponent.gameObject : inOriginal as GameObject;
			if ((object)sourceRoot == null)
			{
				Object asset = inOriginal.CloneAsset();
				asset.name = inOriginal.name + "(Clone)";
				return asset;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copyRoot = CopyTree(sourceRoot, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			copyRoot.name = sourceRoot.name + "(Clone)";

			Transform source = sourceRoot.transform;
			Transform copy = copyRoot.transform;
			SceneManager.AddRoot(copyRoot, null);
			if ((object)inParent != null)
			{
				// Under a parent the copy keeps the original's local place.
				copy.SetParent(inParent, false);
			}
			else
			{
				copy.position = source.position;
				copy.rotation = source.rotation;
			}
			EngineLoop.RefreshActivity(copyRoot);
			return map[inOriginal];
		}

		private static GameObject CopyTree(GameObject inSource, Dictionary<Object, Object> ioMap, List<KeyValuePair<Component, Component>> ioPairs)
		{
			GameObject copy = new GameObject(inSource.name, true);
			copy.IsAsset = false;
			copy.SetActiveSilently(inSource.activeSelf);
			copy.transform.CopyPlacement(inSource.transform);
			ioMap[inSource] = copy;
			ioMap[inSource.transform] = copy.transform;
			ioPairs.Add(new KeyValuePair<Component, Component>(inSource.transform, copy.transform));
			foreach (Component component in inSource.ComponentList)
			{
				if (component is Transform)
				{
					continue;
				}
				Component componentCopy = Component.Create(component.GetType(), copy);
				copy.ComponentList.Add(componentCopy);
				EngineLoop.Register(componentCopy);
				Behaviour behaviour = component as Behaviour;
				if ((object)behaviour != null)
				{
					((Behaviour)componentCopy).SetEnabledSilently(behaviour.enabled);
				}
				ioMap[component] = componentCopy;
				ioPairs.Add(new KeyValuePair<Component, Component>(component, componentCopy));
			}
			foreach (Transform child in inSource.transform.ChildList)
			{
				GameObject childCopy = CopyTree(child.gameObject, ioMap, ioPairs);
				copy.transform.AttachChildForCopy(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Copies the fields Unity serialises, and the auto-property fields of the engine's own types.</summary>
		private static void CopyFields(object inSource, object inCopy, Dictionary<Object, Object> inMap, int inDepth)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type type = inSource.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(Transform))
				{
					continue;
				}
				bool isEngineType = type.Assembly == engine;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool copied = Placeholders.IsSerialised(field) || (isEngineType && IsBackingField(field));
					if (!copied || !IsCopyable(field.FieldType))
					{
						continue;
					}
					field.SetValue(inCopy, CopyValue(field.GetValue(inSource), inMap, inDepth));
				}
			}
		}

		/// <summary>An auto-property's field: the engine stand-in keeps in properties what Unity keeps in serialised fields.</summary>
		private static bool IsBackingField(FieldInfo inField)
		{
			return inField.Name.StartsWith("<") && !inField.IsDefined(typeof(NonSerializedAttribute), false);
		}

		private static bool IsCopyable(Type inType)
		{
			if (inType.IsPrimitive || inType.IsEnum || inType == typeof(string) || typeof(Object).IsAssignableFrom(inType))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(inType) || inType.IsPointer)
			{
				return false;
			}
			if (inType.IsValueType)
			{
				return true;
			}
			Type elementType = Placeholders.ListElementType(inType);
			if (elementType != null)
			{
				return IsCopyable(elementType);
			}
			return inType.IsClass && !inType.IsAbstract && inType.IsDefined(typeof(SerializableAttribute), false) && !inType.IsGenericType;
		}

		private static object CopyValue(object inValue, Dictionary<Object, Object> inMap, int inDepth)
		{
			// A null value stays null in the copy here; Unity's serialiser keeps no null for
			// arrays, lists or serialisable classes, so in Unity the copy gets an empty array or
			// list or a new instance.
			if (inValue == null)
			{
				return null;
			}
			Object engineObject = inValue as Object;
			if ((object)engineObject != null)
			{
				Object mapped;
				return inMap.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
			}
			Type type = inValue.GetType();
			if (type.IsValueType || inValue is string)
			{
				return inValue;
			}
			if (inDepth >= MaxDepth)
			{
				return null;
			}
			Array array = inValue as Array;
			if (array != null)
			{
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					arrayCopy.SetValue(CopyValue(array.GetValue(i), inMap, inDepth + 1), i);
				}
				return arrayCopy;
			}
			IList list = inValue as IList;
			if (list != null)
			{
				IList listCopy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					listCopy.Add(CopyValue(item, inMap, inDepth + 1));
				}
				return listCopy;
			}
			object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(inValue, copy, inMap, inDepth + 1);
			return copy;
		}
	}
}
