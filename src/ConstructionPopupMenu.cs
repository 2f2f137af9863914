/*
 * Popup listing the combinations the player can build or craft. Show activates the menu and blocks
 * the main menu, camera, movement, crafting and inventory; Hide undoes each of these and destroys
 * the option rows. Both check whether the menu is active, so repeated calls do nothing, and
 * Awake's Hide only acts if the menu starts active. Callers open it with Show, then call SetMode
 * and SetOptionsList, which adds rows and sizes the background from their count and the row height
 * read once from the prefab.
 */
using System.Collections.Generic;

using UnityEngine;

using Smooth.Collections;
using Smooth.Pooling;

public class ConstructionPopupMenu : Singleton<ConstructionPopupMenu>
{
    private bool _isBusy;                           //To prevent use of actions and crafting when ui is open

    [SerializeField] private GameObject _optionTable;     //The parent for the options
    [SerializeField] private GameObject _optionPrefab;    //The prefab for the options
    [SerializeField] private GameObject _menuGameObject;

    [SerializeField] private UIPanel    _mainUIPanel;
    [SerializeField] private UIPanel    _scrollviewUIPanel;
    [SerializeField] private UITable    _optionsTableUITable;
    [SerializeField] private UISprite   _backgroundUISprite;
    [SerializeField] private UILabel    _buildUILabel;
    [SerializeField] private UILabel    _craftUILabel;
    [SerializeField] private TweenScale _scaleUITweener;
    [SerializeField] private Transform  _scrollviewTransform;

    [SerializeField] private AudioClip _popupOpenSound;
    [SerializeField] private AudioClip _popupCloseSound;

    private int _popupMenuOptionHeight;

    [SerializeField] private int _maxPopupMenuHeight = 300;

    private List<ConstructionPopupOption> _cachedOptions = new List<ConstructionPopupOption>();

    public bool IsBusy
    {
        get { return _isBusy; }
    }

    private void Awake()
    {
        _popupMenuOptionHeight = _optionPrefab.GetComponent<ConstructionPopupOption>().GetHeight();
        Hide();
    }

    public void Show()
    {
        if(!_menuGameObject.activeSelf)
        {
            _menuGameObject.SetActive(true);
            _isBusy = true;           //Lock the mouse 

            if (MainMenu.Instance) 
            {
                MainMenu.Instance.CanOpen = false;
            }

            CameraMovement.Freeze(true);		
            // A counter, not a flag: each open adds one and Hide removes exactly one, so it must
            // always be paired with Hide.
            PlayerMovement.Instance.IsBusy++;
            PlayerCrafting.Instance.IsBusy = true;		
            PlayerInventory.Instance.IsBusy = true;
            Reset();

            AudioManager.Instance.PlaySound(_popupOpenSound, 0.1f, true);
        }
    }

    public void Hide()
    {
        if(_menuGameObject.activeSelf)
        {
            _menuGameObject.SetActive(false);
            _isBusy = false;          //Unlock the mouse 

            if(MainMenu.Instance)
            {
                MainMenu.Instance.CanOpen = true;
            }
                
            CameraMovement.Freeze(false);			
            PlayerMovement.Instance.IsBusy--;	
            PlayerCrafting.Instance.IsBusy = false;
            PlayerInventory.Instance.ResetIsBusyNextFrame();		
            PlayerUI.Instance.ResetInteractingCrosshair(true);

            // Rows are destroyed rather than pooled; Destroy takes effect at the end of the frame,
            // while _cachedOptions is cleared at once.
            foreach (Transform child in _optionsTableUITable.GetComponent<Transform>())
            {
                Destroy(child.gameObject);
            }

            _cachedOptions.Clear();

            AudioManager.Instance.PlaySound(_popupCloseSound, 0.1f, true);
        }
    }

    private void Reset()
    {
        _optionsTableUITable.Reposition();
        
        // The scale tween only restarts once it has reached full size, so a reopen during the
        // tween doesn't snap it back.
        if (_scaleUITweener.value == Vector3.one)
        {
            _scaleUITweener.enabled = true;
            _scaleUITweener.ResetToBeginning();
        }
        _mainUIPanel.Refresh();
    }

    public static void Close()
    {   
        if(Singleton<ConstructionPopupMenu>.Instance)
        {
            Singleton<ConstructionPopupMenu>.Instance.Hide();
        }
    }
    
    public void SetMode(PlayerCrafting.CraftingState mode)
    {
        if(mode == PlayerCrafting.CraftingState.Building)
        {
            _buildUILabel.enabled = true;
            _craftUILabel.enabled = false;
        }
        else if(mode == PlayerCrafting.CraftingState.Crafting)
        {
            _craftUILabel.enabled = true;
            _buildUILabel.enabled = false;
        }
    }

    public void SetOptionsList(List<ConstructionCombination> combinations)
    {
        foreach (var combination in combinations)
        {
            AddMenuOption(combination);
        }

        ResizePopupWindow();
    }

    public void AddMenuOption(ConstructionCombination combination)
    {
        // The row is created even without the component, but only rows that have it are cached and
        // counted for sizing.
        GameObject obj = NGUITools.AddChild(_optionTable, _optionPrefab);
        ConstructionPopupOption option = obj.GetComponent<ConstructionPopupOption>();

        if (option)
        {
            option.SetAnchor(_scrollviewTransform);
            option.SetOption(combination);
            _cachedOptions.Add(option);
        }
    }

    private void ResizePopupWindow()
    {
		Vector2 softness = _scrollviewUIPanel.clipSoftness;
		// Softens the vertical clip edges only when there are more than five options.
		softness.y = _cachedOptions.Count > 5 ? 4 : 0;
		_scrollviewUIPanel.clipSoftness = softness;

        int tableOffset = ((int)_optionsTableUITable.padding.y);
        int maxSize = _maxPopupMenuHeight;

        // Anchor insets plus each option's height with padding above and below. Insets of 10 and
        // -10, padding 2 and 30-high options give 20 + 4 × 34 = 156 for four options; twelve would
        // give 428 and be capped at 300.
        int resultingSze = Mathf.Abs(_scrollviewUIPanel.topAnchor.absolute) + Mathf.Abs(_scrollviewUIPanel.bottomAnchor.absolute) + 
                           (_cachedOptions.Count * (tableOffset + _popupMenuOptionHeight + tableOffset));

        _backgroundUISprite.height = resultingSze;

        _backgroundUISprite.height = Mathf.Min(_backgroundUISprite.height, maxSize);
        // The collider is resized after the height changes so clicks and hovers match the visible
        // background.
        NGUITools.UpdateWidgetCollider(_backgroundUISprite.gameObject);
    }
}
