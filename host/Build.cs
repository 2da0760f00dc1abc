// Small helpers the scene and prefab builders use: objects with components, UI elements with their
// event bindings, private serialized fields set by name, and blank placeholders for references no job reaches.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class B
{
	public static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

	public static GameObject Ui(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = Ui(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(string name, Transform parent, bool active = true) => Ui(name, parent, active).AddComponent<Image>();

	// A button with an Image, its label "<name>Label" (child 0) and its select sound (UISounds); onClick is its
	// event binding.
	public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
	{
		GameObject go = Ui(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (label != null) Text(name + "Label", go.transform, label);
		if (onClick != null) b.onClick.AddListener(onClick);
		AudioSource sound = go.AddComponent<AudioSource>();
		sound.clip = Resources.Load<AudioClip>("Audio/UISelect");
		sound.clip.length = 0.2f;
		go.AddComponent<UISounds>();
		Place(go);
		return b;
	}

	// Lays the selectable elements of a panel out in columns (40 px apart, 12 a column), so that the event
	// system's up/down/left/right navigation finds the neighbours.
	static void Place(GameObject go)
	{
		Transform parent = go.transform.parent;
		int i = 0;
		for (int c = 0; c < parent.childCount && parent.GetChild(c) != go.transform; c++)
			if (parent.GetChild(c).GetComponent<Selectable>() != null) i++;
		go.transform.localPosition = new Vector3(200f * (i / 12), 240f - 40f * (i % 12), 0f);
	}

	public static Toggle Toggle(string name, Transform parent, bool isOn, UnityAction<bool> onChange)
	{
		GameObject go = Ui(name, parent);
		Toggle t = go.AddComponent<Toggle>();
		t.isOn = isOn;
		Place(go);
		if (onChange != null) t.onValueChanged.AddListener(onChange);
		return t;
	}

	public static Slider Slider(string name, Transform parent, float min, float max, UnityAction<float> onChange = null)
	{
		Slider s = Ui(name, parent).AddComponent<Slider>();
		s.minValue = min;
		s.maxValue = max;
		if (onChange != null) s.onValueChanged.AddListener(onChange);
		Place(s.gameObject);
		return s;
	}

	// Sets a serialized field (public or private) by name; "a.b" goes through a nested serializable object.
	public static void Set(object target, string path, object value)
	{
		string[] names = path.Split('.');
		for (int i = 0; i < names.Length - 1; i++) target = Field(target, names[i]).GetValue(target);
		Field(target, names[names.Length - 1]).SetValue(target, value);
	}

	public static T Get<T>(object target, string path)
	{
		foreach (string name in path.Split('.')) target = Field(target, name).GetValue(target);
		return (T)target;
	}

	static FieldInfo Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	// Every serialized object reference still empty on the game's components under root gets a blank
	// placeholder named after its field (an object, a component on a new child, or a blank asset).
	public static void Placeholders(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			if (mb.GetType().Assembly != typeof(B).Assembly && mb.GetType().Assembly.GetName().Name == "Game")
				Fill(mb, mb, 0);
	}

	static void Fill(MonoBehaviour owner, object target, int depth)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.IsNotSerialized || f.IsInitOnly) continue;
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (!(value is UnityEngine.Object o) || o == null) f.SetValue(target, Blank(owner, f.Name, ft));
				}
				else if (value != null && depth < 3 && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute)) && !ft.IsArray && !typeof(System.Collections.IEnumerable).IsAssignableFrom(ft))
					Fill(owner, value, depth + 1);
			}
	}

	static object Blank(MonoBehaviour owner, string name, Type type)
	{
		if (type == typeof(GameObject)) return Go(name, owner.transform);
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (type.Assembly.GetName().Name == "Game" || type.IsAbstract) return null;
			if (type == typeof(Transform)) return Go(name, owner.transform).transform;
			Component c = Go(name, owner.transform).AddComponent(type);
			// A blank UI control is not usable: the event system's navigation passes it by.
			if (c is Selectable selectable) selectable.interactable = false;
			return c;
		}
		if (type.IsAbstract) return null;
		try
		{
			UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		catch (MissingMethodException) { return null; }
	}
}
