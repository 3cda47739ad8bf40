// The host's scene kit: engine scenes are not shipped, so the start builds each scene's objects in code.
// Make() creates an object with the game's scripts; Fill() gives every inspector reference a script reads
// a blank placeholder of the field's type (no art), reusing the scene's own object where one exists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneKit
{
	/// <summary>An object with these components, under parent (or at the root).</summary>
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent, typeof(T)).GetComponent<T>();
	}

	/// <summary>Children named prefix0..n-1 under parent, each with the components; returns their transforms.</summary>
	public static Transform[] Children(Transform parent, string prefix, int n, params Type[] components)
	{
		Transform[] list = new Transform[n];
		for (int i = 0; i < n; i++) list[i] = Make(prefix + i, parent, components).transform;
		return list;
	}

	/// <summary>The arrows walk the buttons in order: right and down to the next, left and up to the one before.</summary>
	public static void Walk(Button[] buttons)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].rightNeighbours.AddRange(buttons.Skip(i + 1));
			buttons[i].downNeighbours.AddRange(buttons.Skip(i + 1));
			buttons[i].leftNeighbours.AddRange(buttons.Take(i).Reverse());
			buttons[i].upNeighbours.AddRange(buttons.Take(i).Reverse());
		}
	}

	/// <summary>
	/// A popup's buttons walked likewise, its background (a tap anywhere) and share button last; its first button takes
	/// the keys as it shows, and gives them back to the button behind it as it hides.
	/// </summary>
	public static void WalkPopUp(Component popup)
	{
		PopUpWindow window = popup.GetComponent<PopUpWindow>();
		Button[] buttons = popup.GetComponentsInChildren<Button>(true).OrderBy(b => window && (b == window.backgroundButton || b == window.buttonPost2Facebook)).ToArray();
		if (buttons.Length == 0) return;
		Walk(buttons);
		buttons[0].setSelectedOnEnable = true;
	}

	/// <summary>Fills the null inspector references of every script under root (fields that are public or [SerializeField]).</summary>
	public static void FillAll(GameObject root)
	{
		foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(b);
	}

	public static void Fill(Component c, int depth = 2)
	{
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				if (f.IsInitOnly || f.IsLiteral || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
				object v = f.GetValue(c);
				Type ft = f.FieldType;
				if (typeof(Object).IsAssignableFrom(ft))
				{
					if (!(v is Object) || !(Object)v) f.SetValue(c, Blank(ft, c.transform, f.Name, depth));
				}
				else if (ft.IsArray && v == null && typeof(Object).IsAssignableFrom(ft.GetElementType()))
					f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && v == null)
					f.SetValue(c, Activator.CreateInstance(ft));
			}
	}

	/// <summary>A blank of type t: the scene's own instance for a script that already exists, else a new child object.</summary>
	public static object Blank(Type t, Transform parent, string name, int depth)
	{
		if (t == typeof(GameObject)) return Make(name, parent).gameObject;
		if (t == typeof(Transform)) return Make(name, parent).transform;
		if (typeof(Component).IsAssignableFrom(t))
		{
			if (typeof(MonoBehaviour).IsAssignableFrom(t))
			{
				Object existing = FindInScene(t);
				if (existing) return existing;
				if (depth <= 0 || t.IsAbstract) return null;
			}
			Type concrete = t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t;
			if (concrete.IsAbstract) return null;
			GameObject go = Make(name, parent, concrete);
			if (concrete == typeof(TextMesh)) go.AddComponent<MeshRenderer>();
			Component made = go.GetComponent(concrete);
			if (made is MonoBehaviour) Fill(made, depth - 1);
			return made;
		}
		if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) return null;
		Object o = (Object)Activator.CreateInstance(t);
		o.name = name;
		return o;
	}

	static Object FindInScene(Type t)
	{
		foreach (GameObject go in Engine.Objects)
		{
			Component c = go.GetComponent(t);
			if (c) return c;
		}
		return null;
	}
}
