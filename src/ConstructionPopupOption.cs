/*
 * One clickable combination in the construction popup. SetOption stores the combination and shows
 * its name, also using it as the icon's sprite name. Start makes a click build the combination and
 * close both menus. NGUI's hover events show the materials tooltip for this combination on hover
 * and hide it otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ConstructionPopupOption : MonoBehaviour
{
    [SerializeField] private UILabel    _labelUILabel;
    [SerializeField] private UISprite   _iconUISprite;
    [SerializeField] private UISprite   _backgroundUISprite;

    [SerializeField] private UIWidget    _optionUIWidget;

    private ConstructionCombination _constructionCombination;

    private bool _isHovering;

    public ConstructionCombination ConstructionCombination
    {
        get { return _constructionCombination; }
    }

    private void Start()
    {
        var button = GetComponent<UIButton>();
        // Clearing first leaves OnClick as the button's only handler.
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnClick)));
    }

    public void SetOption(ConstructionCombination combination)
    {
        _constructionCombination = combination;
        _labelUILabel.text = combination.Name;
        SetIcon();
    }

    private void SetIcon()
    {
        // The icon sprite in the atlas must be named exactly after the combination.
        _iconUISprite.spriteName = _labelUILabel.text;
    }

    public void SetAnchor(Transform anchor)
    {
        _optionUIWidget.leftAnchor.target = anchor;
        _optionUIWidget.rightAnchor.target = anchor;
        _optionUIWidget.leftAnchor.absolute = 0;
        _optionUIWidget.rightAnchor.absolute = 0;
        _optionUIWidget.UpdateAnchors();
        // The collider is refit after the anchors stretch the widget to the scroll view's width.
        NGUITools.UpdateWidgetCollider(_optionUIWidget.gameObject);
    }

    public int GetHeight()
    {
        return _optionUIWidget.height;
    }

    private void OnClick()
    {
        PlayerCrafting.Instance.Construct(_constructionCombination);
        ConstructionPopupMenu.Close();
        ConstructionMaterialMenu.Close();
    }

    private void OnHover(bool hovering)
    {
        // The flag keeps a repeated hover-true from rebuilding the tooltip; any other call hides
        // it and restores the white label.
        if(hovering && !_isHovering)
        {
            _isHovering = true;
            ConstructionMaterialMenu.Instance.Show(_constructionCombination);
            _labelUILabel.color = Color.black;
        }
        else
        {
            ConstructionMaterialMenu.Instance.Hide();
            _isHovering = false;
           _labelUILabel.color = Color.white;
        }
    }
}
