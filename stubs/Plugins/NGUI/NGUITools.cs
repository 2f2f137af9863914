// Replacement for the NGUI plug-in (not available): NGUITools (activation, child creation, destruction, widget colliders, colour codes) and NGUIText.StripSymbols for NGUI's [RRGGBB]...[-] markup.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Deactivating switches off the object only. Activating switches it on and, when none of its
	/// children is active (the old nested scheme), every child too, down the tree.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;

		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			Activate(t.GetChild(i));
		}
	}

	/// <summary>
	/// Instantiates the prefab under parent with an identity local transform and the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;

		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Destroys the object; a GameObject is first taken out of its parent.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;

		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;

		Object.Destroy(obj);
	}

	/// <summary>
	/// Fits the object's BoxCollider to its widget's size.
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;

		BoxCollider box = go.GetComponent<BoxCollider>();
		UIWidget widget = go.GetComponent<UIWidget>();
		if (box == null || widget == null) return;

		box.center = Vector3.zero;
		box.size = new Vector3(widget.width, widget.height, 0f);
	}

	/// <summary>
	/// Wraps text in an NGUI colour code: "[RRGGBB]text[-]".
	/// </summary>
	public static string FormatColor(string text, string color)
	{
		return "[" + color + "]" + text + "[-]";
	}

	internal static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}
}

public static class NGUIText
{
	static readonly Regex mSymbols = new Regex(
		@"\[(?:[0-9a-fA-F]{8}|[0-9a-fA-F]{6}|[0-9a-fA-F]{2}|-|/?b|/?i|/?u|/?s|/?c|/?sub|/?sup|/url|url=[^\]]*)\]");

	/// <summary>
	/// Removes NGUI markup: colour codes [RRGGBB], [RRGGBBAA], alpha [AA], [-], and the style tags
	/// [b] [i] [u] [s] [c] [sub] [sup] [url=...] with their closing forms.
	/// </summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		return mSymbols.Replace(text, "");
	}
}
