/*
 * Shows a delayed tooltip describing an inventory object. When the tooltip is hidden, Show stores
 * the object and starts a LeanTween value tween on this GameObject lasting the delay. Its
 * callback, ShowTimer, opens the window when the value reaches 1, replays the scale and alpha
 * tweens and plays a sound. If the tooltip is already visible, the text is refreshed at once.
 * Visibility is the enabled state of the widgets under the background sprite, and Hide or the
 * static Close cancel the tween and disable them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryTooltips : Singleton<InventoryTooltips>
{   
    #region Classification Color

    /// <summary>
    /// Inspector pair mapping a classification to its tooltip colour; Awake copies the array into
    /// the lookup.
    /// </summary>
    [System.Serializable]
    public class ClassificationColor
    {
        public InteractiveObjectClassification Classification;
        public Color Color;
    }

    [SerializeField]
    private ClassificationColor[] _classificationColors;

    private Dictionary<InteractiveObjectClassification, Color> _classificationColorsLookup = 
        new Dictionary<InteractiveObjectClassification, Color>();

    #endregion

    [SerializeField]
    private UISprite _tooltipBackgroundUISprite;
    [SerializeField]
    private UISprite _propertyIcon;
    [SerializeField]
    private UILabel _nameUILabel;
    [SerializeField]
    private UILabel _classificationLabel;
    [SerializeField]
    private UILabel _descriptionUILabel;
    [SerializeField]
    private UILabel _propertiesUILabel;

    [SerializeField]
    private float _tooltipShowDelay = 1f;
    [SerializeField]
    private TweenScale _tweenScale;
    [SerializeField]
    private TweenAlpha _tweenAlpha;
    [SerializeField]
    private AudioClip _popupShowClip;

    private UIWidget[] _tooltipWidgets;
    private InteractiveObject _io;
    private float _timer;
    private bool _show;

    void Awake()
    {
        // Inactive children are included so every widget is collected while the tooltip is hidden;
        // the background sprite's enabled state later serves as the visibility flag.
        _tooltipWidgets = _tooltipBackgroundUISprite.GetComponentsInChildren<UIWidget>(true);
        EnableWidgets(false);

        foreach (ClassificationColor classification in _classificationColors)
        {
            // Dictionary.Add throws on a repeated key, so each classification may appear only once
            // in the array.
            _classificationColorsLookup.Add(classification.Classification, classification.Color);
        }
    }

    public void Show(InteractiveObject io)
    {
        _io = io;
        if(_tooltipBackgroundUISprite.enabled) 
        {
            ShowWindow(); 
        }
        else 
        {            
            // Cancelling first restarts the delay when the pointer reaches another slot before the
            // tooltip has appeared.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, ShowTimer, 0f, 1f, _tooltipShowDelay);
        }
    }

    void ShowWindow() 
    {
        _show = true;
        if(!_tooltipBackgroundUISprite.enabled)
            EnableWidgets(true);

        _nameUILabel.text = _io.DisplayName;
        _descriptionUILabel.text = _io.Description;

        // Nature objects get a blank classification and properties, and no icon.
        if (_io.Classification == InteractiveObjectClassification.NatureObject)
        {
            _classificationLabel.text = string.Empty;            
            _propertiesUILabel.text = string.Empty;
            _propertyIcon.enabled = false;
        }
        else
        {            
            // Classifications without an entry fall back to white.
            Color baseColor = _classificationColorsLookup.ContainsKey(_io.Classification) ?
                _classificationColorsLookup[_io.Classification] : Color.white;

            _classificationLabel.text = _io.Classification.ToString();
            _classificationLabel.color = baseColor;

            // Placeholder text stays for branches that set none, such as Awesome, Medical,
            // non-damageable Craftable, or Food that is not a food component.
            _propertiesUILabel.text = "--";
            _propertiesUILabel.color = baseColor;
            _propertyIcon.color = baseColor;

            //special cases
            if (_io.Classification == InteractiveObjectClassification.Tool)
            {
                // The percentage is truncated to an integer: 45 of 60 durability gives 75%
                // Durability, and 59.9 of 60 gives 99%.
                string durabilityString = (int)((_io.DurabilityPoints / _io.OriginalDurabilityPoints) * 100f) + "% Durability";
                _propertiesUILabel.text = _io.Invincible ? "Invincible" : durabilityString;

                _propertyIcon.enabled = true;
                _propertyIcon.spriteName = "CLASSIFICATION_TOOL";
            }
            else if (_io.Classification == InteractiveObjectClassification.Food)
            {
                InteractiveObject_FOOD io_food = _io as InteractiveObject_FOOD;
                if (io_food)
                {
                    // Only counts above one are pluralised, so 1 gives 1 Serving and 0 gives 0
                    // Serving.
                    _propertiesUILabel.text = io_food.Servings + (io_food.Servings > 1 ? " Servings" : " Serving");
                    _propertyIcon.enabled = true;
                    _propertyIcon.spriteName = "CLASSIFICATION_FOOD";
                }
            }
            else if(_io.Classification == InteractiveObjectClassification.Awesome)
            {
                _propertyIcon.enabled = true;
                _propertyIcon.spriteName = "CLASSIFICATION_AWESOME";
            }
            else if (_io.Classification == InteractiveObjectClassification.Craftable)
            {
                if(_io.IsDamageable)
                {
                    string healthString = (int)(_io.HealthPoints / _io.OriginalHealthPoints * 100f) + "% Health";
                    _propertiesUILabel.text = healthString;
                }
                _propertyIcon.enabled = true;
                _propertyIcon.spriteName = "CLASSIFICATION_TOOL";
            }
            else if (_io.Classification == InteractiveObjectClassification.Medical)
            {
                _propertyIcon.enabled = true;
                _propertyIcon.spriteName = "CLASSIFICATION_HEALTH";
            }
            //general rule
            else if (_io.IsDamageable)
            {
                string healthString = (int)(_io.HealthPoints / _io.OriginalHealthPoints * 100f) + "% Health";
                _propertiesUILabel.text = healthString;
            }
            else
            {
                _propertyIcon.enabled = false;
            }
        }
    }

	public void Hide()
	{
        Close();
	}

    public static void Close()
    {
        // Being static lets callers close the tooltip without a reference; the check skips the
        // work when the instance is missing or destroyed.
        if (Singleton<InventoryTooltips>.Instance)
        {
            LeanTween.cancel(Singleton<InventoryTooltips>.Instance.gameObject);
            Singleton<InventoryTooltips>.Instance.EnableWidgets(false);
        }
    }

    void ShowTimer(float time)
    {
        // The tween reports its value as it progresses; only the final value 1, reached when the
        // delay ends, opens the window.
        if(time == 1)
        {
            ResetTweeners();
            ShowWindow();

            Singleton<AudioManager>.Instance.PlaySound(_popupShowClip, 0.05f, true);
        }
    }

    void EnableWidgets(bool value)
    {
        foreach(UIWidget widget in _tooltipWidgets)  
            widget.enabled = value;                
    }

    void ResetTweeners() 
    {
        // Re-enabling and rewinding both tweens replays the pop-in animation on each delayed show.
        _tweenScale.enabled = true;
        _tweenScale.ResetToBeginning();

        _tweenAlpha.enabled = true;
        _tweenAlpha.ResetToBeginning();
    }
}
