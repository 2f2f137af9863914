/*
 * Displays one inventory slot as a stack of interactive objects: UpdateSlot redraws the count,
 * icon and health or durability bar from the first object, a click passes the slot to the player
 * inventory's SelectSlot, and hovering shows or hides the tooltip for the first object.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(UIButton))]
public class InventorySlot : MonoBehaviour
{
    [SerializeField]
    private UILabel _quantityUILabel;
    [SerializeField]
    private UITexture _iconUITexture;
    [SerializeField]
    private UIButton _slotButton;
    [SerializeField]
    private UIProgressBar _healthBar;
    [SerializeField]
    private GameObject _healthBarGameObject;

    private bool _isHovering;

    /// <summary>
    /// Only element zero supplies the icon, bar and tooltip; the list count supplies the quantity
    /// label.
    /// </summary>
    private List<InteractiveObject> _interactiveObjects = new List<InteractiveObject>(4);
    public List<InteractiveObject> InteractiveObjects
    {
        get { return _interactiveObjects; }
        set { _interactiveObjects = value; }
    }

    void Awake()
    {
        // Clearing first leaves OnClick as the only handler, even if delegates were assigned to
        // the button in the inspector.
        _slotButton.onClick.Clear();
        _slotButton.onClick.Add(new EventDelegate(OnClick));

        _healthBarGameObject = _healthBar.gameObject;
    }

    //on pickup/drop/transfer item of item inside inventory
    public void UpdateSlot()
    {
        if (_interactiveObjects.Count > 0) 
        {
            InteractiveObject io = _interactiveObjects[0];

            _quantityUILabel.enabled = true;
            _quantityUILabel.text = _interactiveObjects.Count.ToString();

            Texture2D texture = Singleton<InteractiveTypeIcons>.Instance.GetIcon(io.Type);
            _iconUITexture.mainTexture = texture;

            //cover two cases if item can be damaged or broken
            //healthbar logic & durabilitybar logic
            if ((io.IsDamageable && io.HealthPoints > 0) || (!io.Invincible && io.DurabilityPoints > 0))
            {
                if (!_healthBarGameObject.activeSelf)
                    _healthBarGameObject.SetActive(true);

                float healthValue = io.IsDamageable ? io.HealthPoints : io.DurabilityPoints;
                float originalValue = io.IsDamageable ? io.OriginalHealthPoints : io.OriginalDurabilityPoints;
                // Fill is the remaining fraction, so 30 of 120 durability gives 0.25.
                _healthBar.value = healthValue / originalValue;
            }
            else
            {
                _healthBarGameObject.SetActive(false);
            }
        }
        else
        {
            _quantityUILabel.text = _interactiveObjects.Count.ToString();
            
            if (_iconUITexture)
                _iconUITexture.mainTexture = null;

            if (_healthBarGameObject.activeSelf) 
                _healthBarGameObject.SetActive(false);                 
        }
    }

    void OnClick()
    {
        Singleton<PlayerInventory>.Instance.SelectSlot(this);
    }

    void OnHover(bool hovering)
    {
        // Only the first hovering event shows the tooltip; any other call, including a repeated
        // true, hides it and resets the flag.
        if (hovering && !_isHovering)
        {
            _isHovering = true;
            if (InteractiveObjects.Count > 0)
                Singleton<InventoryTooltips>.Instance.Show(InteractiveObjects[0]);
        }
        else
        {
            Singleton<InventoryTooltips>.Instance.Hide();
            _isHovering = false;
        }
    }
}
