// Replacement for the NGUI plug-in (not available): layout and helper widgets (table, grid, scroll view, drag-drop item, text list, tooltip) keep their values; placing things on screen is drawing only and is not done.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;

	/// <summary>
	/// Lays the children out on screen; nothing is drawn here.
	/// </summary>
	public void Reposition()
	{
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	/// <summary>
	/// Lays the children out on screen; nothing is drawn here.
	/// </summary>
	public void Reposition()
	{
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Scrolls back to the start; there is no scroll offset to reset here.
	/// </summary>
	public void ResetPosition()
	{
	}
}

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>
	/// Called when a drag of this item begins.
	/// </summary>
	protected virtual void OnDragDropStart()
	{
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;

	List<string> mParagraphs = new List<string>();

	/// <summary>
	/// Appends a paragraph (dropping the oldest beyond paragraphHistory) and shows the list in textLabel.
	/// </summary>
	public void Add(string text)
	{
		mParagraphs.Add(text);
		while (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		UpdateVisibleText();
	}

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	void UpdateVisibleText()
	{
		if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
		if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs.ToArray());
	}
}

public class UITooltip : MonoBehaviour
{
	static UITooltip mInstance;

	public UILabel text;

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	/// <summary>
	/// Shows the text in the scene's tooltip label; null or empty hides it.
	/// </summary>
	public static void ShowText(string tooltipText)
	{
		if (mInstance == null || mInstance.text == null) return;

		bool show = !string.IsNullOrEmpty(tooltipText);
		mInstance.text.text = show ? tooltipText : "";
		mInstance.text.enabled = show;
	}
}
