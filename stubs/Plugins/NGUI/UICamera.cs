// Replacement for the NGUI plug-in (not available): UICamera's event side without raycasts. The host fires clicks, hovers and selection on a GameObject (a mouse press over no widget goes to fallThrough); the messages (OnPress, OnClick, OnHover, OnTooltip, OnSelect) reach its components as NGUI sends them.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Receives the events that hit no widget.
	/// </summary>
	public static GameObject fallThrough;

	static GameObject mSelected;
	static GameObject mHover;

	/// <summary>
	/// The selected object (an input being typed into, the last pressed button). Changing it sends
	/// OnSelect(false) to the old object and OnSelect(true) to the new one.
	/// </summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;

			GameObject old = mSelected;
			mSelected = value;

			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	static readonly KeyCode[] mNavigationKeys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape };

	/// <summary>
	/// The arrow keys, Return and Escape go to the selected object as OnKey, so sliders step and open popup lists choose.
	/// </summary>
	void Update()
	{
		// A mouse button going down over no widget is a press on empty space, which NGUI sends to fallThrough.
		if ((Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) && mHover == null && fallThrough != null)
			fallThrough.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (mSelected == null) return;
		foreach (KeyCode key in mNavigationKeys)
			if (Input.GetKeyDown(key) && mSelected != null) mSelected.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
	}

	public static GameObject hoveredObject
	{
		get { return mHover; }
	}

	/// <summary>
	/// A click on go (or on fallThrough when go is null): the object is selected, pressed,
	/// released and sent OnClick, so a UIButton runs its onClick list and the object's own
	/// OnClick handlers run.
	/// </summary>
	public static void Click(GameObject go)
	{
		if (go == null) go = fallThrough;
		if (go == null) return;

		selectedObject = go;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Moves the hover to go (null: off every widget): the old object gets OnTooltip(false) and
	/// OnHover(false), the new one OnHover(true) and OnTooltip(true).
	/// </summary>
	public static void Hover(GameObject go)
	{
		if (mHover == go) return;

		GameObject old = mHover;
		mHover = go;

		if (old != null)
		{
			old.SendMessage("OnTooltip", false, SendMessageOptions.DontRequireReceiver);
			old.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
		}

		if (go != null)
		{
			go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnTooltip", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
