/*
 * Shows this object's text in NGUI's shared tooltip when asked to show and the text is not empty;
 * otherwise clears the tooltip.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
	[SerializeField]
	private string _text;

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    private void OnTooltip(bool show)
	{
		if (!string.IsNullOrEmpty(_text) && show)
		{
			UITooltip.ShowText(_text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
