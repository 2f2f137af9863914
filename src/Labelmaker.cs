/*
 * Runs a rename popup for the object in CurrentObject, which must be set before Show. Show
 * activates the popup, blocks the main menu, camera, movement, crafting and inventory, fills the
 * input with the current name and replays the scale-in tween. Hide reverses each of these.
 * Submitting the input or pressing OK renames through Rename, while Cancel or Escape only hide.
 */
using UnityEngine;

public class Labelmaker : Singleton<Labelmaker>
{
    [SerializeField]
    private GameObject _labelMakerGameObject;
    [SerializeField]
    private UIInput _UIInput;
    [SerializeField]
    private TweenScale _scaleUITweener;
    [SerializeField]
    private UIButton _okButton;
    [SerializeField]
    private UIButton _cancelButton;

    [SerializeField]
    private AudioClip _popupOpenSound;
    [SerializeField]
    private AudioClip _popupCloseSound;

    public InteractiveObject CurrentObject;

    void Awake()
    {
        ClearControlEvents();
        SetControlEvents();
    }

    void Update()
    {
        if (_labelMakerGameObject.activeSelf && Input.GetKeyUp(KeyCode.Escape))
            Hide();
    }

    public void Show()
    {
        // The active check stops repeated Show calls from incrementing the movement busy counter
        // more than once, so the increment stays paired with the single decrement in Hide.
        if (!_labelMakerGameObject.activeSelf)
        {
            NGUITools.SetActive(_labelMakerGameObject, true);
            if (Singleton<MainMenu>.Instance) 
                Singleton<MainMenu>.Instance.CanOpen = false;

            CameraMovement.Freeze(true);
            Singleton<PlayerMovement>.Instance.IsBusy++;
            Singleton<PlayerCrafting>.Instance.IsBusy = true;
            Singleton<PlayerInventory>.Instance.IsBusy = true;

            _UIInput.isSelected = true;
            _UIInput.value = this.CurrentObject.DisplayName;

            Reset();

            Singleton<AudioManager>.Instance.PlaySound(_popupOpenSound, 0.1f, true);
        }
    }

    public void Hide()
    {
        if (_labelMakerGameObject.activeSelf)
        {
            NGUITools.SetActive(_labelMakerGameObject, false);
            if (Singleton<MainMenu>.Instance) 
                Singleton<MainMenu>.Instance.CanOpen = true;

            CameraMovement.Freeze(false);
            Singleton<PlayerMovement>.Instance.IsBusy--;
            Singleton<PlayerCrafting>.Instance.IsBusy = false;
            Singleton<PlayerInventory>.Instance.ResetIsBusyNextFrame();
            Singleton<PlayerInventory>.Instance.ResetUsing();

            Singleton<AudioManager>.Instance.PlaySound(_popupCloseSound, 1f, true);
        }
    }

    public static void Close()
    {
        if (Singleton<Labelmaker>.Instance)
            Singleton<Labelmaker>.Instance.Hide();
    }

    void Reset()
    {
        // Rewinds only when the scale tween has finished at full size, so the popup animates open
        // again.
        if (_scaleUITweener.value == Vector3.one)
        {
            _scaleUITweener.enabled = true;
            _scaleUITweener.ResetToBeginning();
        }
    }

    void ClearControlEvents()
    {
        _UIInput.onSubmit.Clear();
        _okButton.onClick.Clear();
        _cancelButton.onClick.Clear();
    }

    void SetControlEvents()
    {
        // Submitting first drops focus from the input, then renames.
        _UIInput.onSubmit.Add(new EventDelegate(_UIInput.RemoveFocus));
        _UIInput.onSubmit.Add(new EventDelegate(Rename));
        _okButton.onClick.Add(new EventDelegate(Rename));
        _cancelButton.onClick.Add(new EventDelegate(Hide));
    }

    void Rename()
    {
        // An empty entry leaves both the name and the popup unchanged.
        if (string.IsNullOrEmpty(_UIInput.value))
            return;

        // NGUI markup such as colour codes is stripped from the entry before it becomes the
        // display name.
        this.CurrentObject.DisplayName = NGUIText.StripSymbols(_UIInput.value);
        Hide();
    }
}
