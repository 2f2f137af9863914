/*
 * Shows one suggestion in its label with a color tag in front of it, or hides its GameObject when
 * given null or empty text.
 */
using UnityEngine;

public class DeveloperConsoleSuggestion : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;

    public void Show(string suggestion)
    {
        if(string.IsNullOrEmpty(suggestion))
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            _label.text = "[000000]" + suggestion;
        }
    }
}
