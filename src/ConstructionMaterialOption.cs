/*
 * One row in the materials tooltip: SetAnchor attaches the icon sprite's left and right edges to a
 * transform at fixed offsets of 15 and 39, and SetMaterial shows the count, the name and the icon
 * texture.
 */
using UnityEngine;

public class ConstructionMaterialOption : MonoBehaviour
{
    [SerializeField] private UISprite     _materialIconUISprite;
    [SerializeField] private UITexture    _materialIconUITexture;
    [SerializeField] private UILabel      _materialUILabel;

    public void SetAnchor(Transform anchor)
    {
        _materialIconUISprite.leftAnchor.target = anchor;
        _materialIconUISprite.rightAnchor.target = anchor;
        _materialIconUISprite.leftAnchor.absolute = 15;
        _materialIconUISprite.rightAnchor.absolute = 39;
        _materialIconUISprite.UpdateAnchors();
    }

    public void SetMaterial(string material, Texture2D icon, int count)
    {
        // A count of 2 with "Rope" shows "2 Rope".
        _materialUILabel.text = count + " " + material;
        _materialIconUITexture.mainTexture = icon;
    }
}
