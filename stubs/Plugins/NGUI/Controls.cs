// Replacement for the NGUI plug-in (not available): buttons, toggles, sliders, popup lists and inputs keep their values and run their EventDelegate lists when they fire (a click runs onClick, a changed value runs onChange, Enter in a selected input runs onSubmit).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[SerializeField] protected State mState = State.Normal;
	protected Color mDefaultColor;
	protected bool mInitDone;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>
	/// The colour of the Normal state; taken from the target widget the first time it is needed.
	/// Setting it recolours the widget at once.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			UpdateColor(true);
		}
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = widget != null ? widget.color : Color.white;
	}

	public void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();

		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	/// <summary>
	/// Gives the target widget the colour of the current state (no tween: the colour is set at once).
	/// </summary>
	public void UpdateColor(bool instant)
	{
		if (!mInitDone) OnInit();
		if (tweenTarget == null) return;

		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget == null) return;

		switch (mState)
		{
			case State.Hover: widget.color = hover; break;
			case State.Pressed: widget.color = pressed; break;
			case State.Disabled: widget.color = disabledColor; break;
			default: widget.color = mDefaultColor; break;
		}
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// A disabled button ignores clicks and shows the Disabled state.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled; }
		set
		{
			if (isEnabled != value)
			{
				enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
		}
	}

	/// <summary>
	/// The OnClick message (sent by UICamera.Click) runs the onClick list.
	/// </summary>
	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;

	/// <summary>
	/// Setting a different value runs onChange with UIToggle.current set.
	/// </summary>
	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive != value)
			{
				mIsActive = value;

				if (current == null)
				{
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = null;
					}
				}
			}
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	/// <summary>
	/// Kept between 0 and 1; a change runs onChange (with UIProgressBar.current set) while the bar
	/// is enabled and active.
	/// </summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);

			if (mValue != val)
			{
				mValue = val;

				if (current == null && NGUITools.GetActive(this))
				{
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = null;
					}
				}
			}
		}
	}
}

public class UISlider : UIProgressBar
{
	void OnKey(KeyCode key)
	{
		const float step = 0.125f;
		if (key == KeyCode.LeftArrow || key == KeyCode.DownArrow) value = mValue - step;
		else if (key == KeyCode.RightArrow || key == KeyCode.UpArrow) value = mValue + step;
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	bool mExecuting;
	int mHighlight = -1;

	public bool isOpen { get { return mHighlight >= 0; } }

	/// <summary>
	/// A click opens the list on the current item (or closes it); the arrow keys move the highlight,
	/// Return chooses the highlighted item and Escape closes.
	/// </summary>
	void OnClick()
	{
		mHighlight = isOpen || items.Count == 0 ? -1 : Mathf.Max(0, items.IndexOf(mSelectedItem));
	}

	void OnKey(KeyCode key)
	{
		if (!isOpen) return;
		if (key == KeyCode.UpArrow) mHighlight = Mathf.Max(0, mHighlight - 1);
		else if (key == KeyCode.DownArrow) mHighlight = Mathf.Min(items.Count - 1, mHighlight + 1);
		else if (key == KeyCode.Return || key == KeyCode.KeypadEnter) { int chosen = mHighlight; mHighlight = -1; value = items[chosen]; }
		else if (key == KeyCode.Escape) mHighlight = -1;
	}

	void OnSelect(bool selected)
	{
		if (!selected) mHighlight = -1;
	}

	/// <summary>
	/// Setting a value (even the same one) runs onChange with UIPopupList.current set, as
	/// choosing an item in the list does.
	/// </summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (mSelectedItem == null) return;
			TriggerCallbacks();
		}
	}

	void TriggerCallbacks()
	{
		if (mExecuting) return;

		mExecuting = true;
		UIPopupList old = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = old;
			mExecuting = false;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
	}

	public static UIInput current;
	public static UIInput selection;

	public int characterLimit = 0;
	public Validation validation = Validation.None;
	public bool selectAllTextOnFocus = true;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	bool mSelectAllPending;
	bool mSelectAll;

	/// <summary>
	/// Setting a different text runs onChange; the caret goes to the end.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";

			if (mValue != value)
			{
				mValue = value;
				mSelectAll = false;
				ExecuteOnChange();
			}
		}
	}

	/// <summary>
	/// Selecting goes through UICamera.selectedObject, so only one object is selected at a time.
	/// </summary>
	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (isSelected) UICamera.selectedObject = null;
			}
			else
			{
				UICamera.selectedObject = gameObject;
			}
		}
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			selection = this;
			// As in NGUI, the selection takes effect after the current frame's code, so
			// selectAllTextOnFocus and a value set just after selecting are honoured.
			mSelectAllPending = true;
		}
		else if (selection == this)
		{
			selection = null;
			mSelectAllPending = false;
			mSelectAll = false;
		}
	}

	/// <summary>
	/// While selected, takes the frame's typed text: '\b' deletes, Enter submits, other characters
	/// are inserted subject to characterLimit and validation. With all text selected, the first
	/// key replaces it.
	/// </summary>
	void Update()
	{
		if (!isSelected) return;

		if (mSelectAllPending)
		{
			mSelectAllPending = false;
			mSelectAll = selectAllTextOnFocus && !string.IsNullOrEmpty(mValue);
		}

		string typed = Input.inputString;
		if (string.IsNullOrEmpty(typed)) return;

		string before = mValue;

		foreach (char c in typed)
		{
			if (c == '\n' || c == '\r')
			{
				if (mValue != before) ExecuteOnChange();
				Submit();
				before = mValue;
				if (!isSelected) return;
				continue;
			}

			if (c == '\b')
			{
				if (mSelectAll) mValue = "";
				else if (mValue.Length > 0) mValue = mValue.Substring(0, mValue.Length - 1);
				mSelectAll = false;
				continue;
			}

			if (c < ' ') continue;

			if (mSelectAll)
			{
				mValue = "";
				mSelectAll = false;
			}

			if (characterLimit > 0 && mValue.Length >= characterLimit) continue;

			char ch = Validate(mValue, mValue.Length, c);
			if (ch != 0) mValue += ch;
		}

		if (mValue != before) ExecuteOnChange();
	}

	char Validate(string text, int pos, char ch)
	{
		if (validation == Validation.Integer)
		{
			if (ch >= '0' && ch <= '9') return ch;
			if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
			return (char)0;
		}
		return ch;
	}

	void Submit()
	{
		if (current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onSubmit);
			}
			finally
			{
				current = null;
			}
		}
	}

	void ExecuteOnChange()
	{
		if (current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
