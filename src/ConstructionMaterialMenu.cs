/*
 * Shows a tooltip of the materials a construction combination needs, placed beside the mouse. Show
 * sends the previous rows back to a pool and counts duplicate materials by grouping them. It then
 * adds one row per distinct type and restarts the tweens, resizes the background and repositions
 * the grid. Rows are reused through a stack: Pool deactivates and pushes one, and Pop reactivates
 * one or creates a new child of the table from the prefab. Close and Hide disable the tooltip
 * widgets rather than the GameObject, so Update keeps following the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Smooth.Collections;
using Smooth.Slinq;

public class ConstructionMaterialMenu : Singleton<ConstructionMaterialMenu>
{
    [SerializeField] private Transform  _constructionMaterialTransform;

    [SerializeField] private GameObject _materialTable;
    [SerializeField] private UIGrid     _materialTableUIGrid;
    [SerializeField] private UIWidget   _materialTableUIWidget;

    [SerializeField] private Transform  _backgroundSprite;
    [SerializeField] private UISprite   _backgroundUISprite;

    [SerializeField] private TweenScale _tweenScale;
    [SerializeField] private TweenAlpha _tweenAlpha;

    [SerializeField] private UILabel    _headerUILabel;
    [SerializeField] private UILabel    _descriptionUILabel;

    [SerializeField] private Camera     _uiCamera;
    [SerializeField] private GameObject _materialPrefab;

    private Stack<ConstructionMaterialOption>   _materialOptionStack = new Stack<ConstructionMaterialOption>();
    private List<ConstructionMaterialOption>    _activeMaterialOptions = new List<ConstructionMaterialOption>();
    private UIWidget[]                          _tooltipWidgets;

    private void Awake()
    {
        // Includes inactive children and the background sprite itself, whose enabled flag Show
        // later reads as the visibility state.
        _tooltipWidgets = _backgroundUISprite.GetComponentsInChildren<UIWidget>(true);
        EnableWidgets(false);
    }

    private void Pool(ConstructionMaterialOption material)
    {
        material.gameObject.SetActive(false);
        _materialOptionStack.Push(material);
    }

    private ConstructionMaterialOption Pop()
    {
        if(_materialOptionStack.Count > 0)
        {
            ConstructionMaterialOption option = _materialOptionStack.Pop();
            option.gameObject.SetActive(true);
            return option;
        }

        var material = NGUITools.AddChild(_materialTable, _materialPrefab);
        var controller = material.GetComponent<ConstructionMaterialOption>();
        controller.gameObject.SetActive(true);
        return controller;
    }

    private void PoolActiveMaterials()
    {
        foreach (var material in _activeMaterialOptions)
        {
            Pool(material);
        }
        _activeMaterialOptions.Clear();
    }

    public void Show(ConstructionCombination combination)
    {
        if(!_backgroundUISprite.enabled)
        {
            EnableWidgets(true);
        }

        PoolActiveMaterials();
        _headerUILabel.text = combination.Name;
        _descriptionUILabel.text = combination.IsModifier ? combination.ModifierDescription : combination.Description;

        // Extensions skip their first material. Materials [Wood, Wood, Rope] give rows "2 Wood"
        // and "1 Rope"; as an extension, [Base, Wood, Wood] gives only "2 Wood".
        var materials = combination.Materials.Slinq().Skip(combination.IsExtension ? 1 : 0);
        var groupedMaterials = materials.ToLookup(material => material);

        groupedMaterials.SlinqAndDispose().ForEach(uniqueMaterial => {
            AddMaterial(uniqueMaterial.key, uniqueMaterial.values.Count());
        });

        // Runs after the rows are added because the height in ResizePopupWindow depends on their
        // count.
        Reset();
    }

    public void Hide()
    {
        Close();
    }

    private void Reset()
    {
        ResetTweeners();
        ResizePopupWindow();
        _materialTableUIGrid.Reposition();
    }

    public static void Close()
    {
        // Checked so the static call does nothing when no menu instance exists.
        if(Singleton<ConstructionMaterialMenu>.Instance)
        {
            Singleton<ConstructionMaterialMenu>.Instance.EnableWidgets(false);
            Singleton<ConstructionMaterialMenu>.Instance.PoolActiveMaterials();
        }
    }

    private void Update()
    {
        Vector3 mousePosition = Input.mousePosition;
        // Moves the mouse y from bottom-origin screen space to a center origin, then raises it by
        // half the background plus 12. On a 1080-high screen, mouse y 700 with a 200-high
        // background gives 160 + 100 + 12 = 272.
        mousePosition.y -= Screen.height * 0.5f;
        mousePosition.y += _backgroundUISprite.height / 2f + 6 * 2f;
        mousePosition.y = Mathf.Round(mousePosition.y);
        // Only the vertical position follows the mouse; x keeps its current local value.
        mousePosition.x = _constructionMaterialTransform.localPosition.x;

        _constructionMaterialTransform.localPosition = mousePosition;
    }

    
    public void AddMaterial(InteractiveObjectType type, int count)
    {
        string name = type.ToString();

        // Falls back to the enum name when there is no description text.
        if(PlayerCrafting.Instance.InteractiveTypeDescriptionsLookup.ContainsKey(type))
        {
            name = PlayerCrafting.Instance.InteractiveTypeDescriptionsLookup[type];
        }

        var textureIcon = InteractiveTypeIcons.Instance.GetIcon(type);
    
        var option = Pop();
        option.SetAnchor(_backgroundSprite);
        option.SetMaterial(name, textureIcon, count);

        _activeMaterialOptions.Add(option);
    }

    private void EnableWidgets(bool value)
    {
        foreach (var widget in _tooltipWidgets)
        {
            widget.enabled = value;
        }
    }

    private void ResizePopupWindow()
    {
        // Padding plus header, description and one grid cell per row. A 20 header, 40 description,
        // 30 cells and 3 rows give 15+20+8+40+15+90+10 = 198.
        _backgroundUISprite.height = 15 + _headerUILabel.height + 8 + _descriptionUILabel.height + 15 + (int)(_materialTableUIGrid.cellHeight * _activeMaterialOptions.Count) + 10;
    }

    private void ResetTweeners()
    {
        _tweenScale.enabled = true;
        _tweenScale.ResetToBeginning();
        _tweenAlpha.enabled = true;
        _tweenAlpha.ResetToBeginning();
    }
}
