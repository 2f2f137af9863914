/*
 * Drives the in-game console UI. It keeps one static instance, toggles the console panel with the
 * backslash key, mirrors new log entries from DeveloperConsole into a text list, and shows command
 * suggestions as the user types. Show and Hide also turn the player's inventory and crafting
 * components off or on, change PlayerMovement's IsBusy counter by one, and freeze or unfreeze
 * camera movement. Submitting passes the input text to DeveloperConsole.Execute, clears the field
 * and puts focus back on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeveloperConsoleNGUI : MonoBehaviour
{
    private static DeveloperConsoleNGUI _Instance;

    [SerializeField]
    private GameObject _consoleGameObject;

    [SerializeField]
    private UITextList _outputTextList;

    [SerializeField]
    private UIInput _input;

    [SerializeField]
    private DeveloperConsoleSuggestion[] _suggestions;

    private DeveloperConsole _console;

    private List<string> _currentSuggestions;

    private bool _isOpen;

    public static DeveloperConsoleNGUI Instance
    {
        get
        {
            return _Instance;
        }
    }

    void Awake()
    {
        // If a second copy wakes up, it destroys its own GameObject, so the first instance stays
        // registered.
        if (_Instance)
        {
            BravaNia.Destroy(gameObject);
        }
        else
        {
            _Instance = this;
        }
    }

    void Start()
    {
        // If the console asset is missing, the component disables itself before any input events
        // are hooked up or the panel is hidden.
        _console = ScriptableObjectSingleton<DeveloperConsole>.Instance;
        if (_console)
        {
            _console.AddConsoleCommand("clear", "clears the console", Clear, null);
            _console.Log += LogOutput;
        }
        else
        {
            Debug.LogError("DeveloperConsoleNGUI::Start(): Error finding DeveloperConsole instance.");
            base.enabled = false;
            return;
        }
        // Removes any handlers already on the input before adding this class's own, so each submit
        // or change calls them exactly once.
        ClearControlEvents();
        SetControlEvents();
        Hide();
    }

    void OnDestroy()
    {
        if (_console)
        {
            _console.Log -= this.LogOutput;
        }
    }

    public void Show()
    {      
        _consoleGameObject.SetActive(true);
        if (Singleton<PlayerInventory>.Instance)
        {
            Singleton<PlayerInventory>.Instance.enabled = false;
        }
        if (Singleton<PlayerCrafting>.Instance)
        {
            Singleton<PlayerCrafting>.Instance.enabled = false;
        }
        if (Singleton<PlayerMovement>.Instance)
        {
            // IsBusy is a counter, so each Show has to be balanced by a Hide for the player to
            // move again.
            Singleton<PlayerMovement>.Instance.IsBusy++;
        }
        CameraMovement.Freeze(true);
        StartCoroutine(ReselectInputField());
    }

    public void Hide()
    {
        _consoleGameObject.SetActive(false);
        if (Singleton<PlayerInventory>.Instance)
        {
            Singleton<PlayerInventory>.Instance.enabled = true;
        }
        if (Singleton<PlayerCrafting>.Instance)
        {
            Singleton<PlayerCrafting>.Instance.enabled = true;
        }
        if (Singleton<PlayerMovement>.Instance)
        {
            Singleton<PlayerMovement>.Instance.IsBusy--;
        }
        CameraMovement.Freeze(false);
    }

    private void ClearControlEvents()
    {
        _input.onChange.Clear();
        _input.onSubmit.Clear();
    }

    private void SetControlEvents()
    {
        _input.onChange.Add(new EventDelegate(Input_Changed));
        _input.onSubmit.Add(new EventDelegate(Input_Submit));
    }

    void Update()
    {
        // _isOpen tracks only toggles made by this key, so it decides whether the next press calls
        // Show or Hide.
        if (Input.GetKeyDown(KeyCode.Backslash))
        {
            if (_isOpen)
            {
                Hide();
                _isOpen = false;
            }
            else
            {
                Show();
                _isOpen = true;
            }
        }
    }

    public void Clear()
    {
        _outputTextList.Clear();
    }

    private IEnumerator ReselectInputField()
    {
        // Waits until the end of the frame, after the panel has been activated, before selecting
        // the field. It then empties the field and refreshes the suggestions.
        yield return new WaitForEndOfFrame();
        _input.isSelected = true;
        _input.value= string.Empty;
        Input_Changed();
    }

    private void LogOutput(DeveloperConsoleLog log)
    {
        _outputTextList.Add(string.Format("{0}\n{1}\n", log.Message, log.Trace));
    }

    public void LoadLogs(bool stacktrace = true)
    {
        foreach (DeveloperConsoleLog log in ScriptableObjectSingleton<DeveloperConsole>.Instance.CachedLogs)
        {
            if(stacktrace)
            {
                _outputTextList.Add(string.Format("{0}\n{1}\n", log.Message, log.Trace));
            }
            else
            {
                _outputTextList.Add(string.Format("{0}\n", log.Message));
            }
        }
    }

    private void LoadSuggestions()
    {
        // Empty input produces an empty list, which hides every suggestion slot. For example, with
        // 5 slots and 2 matches, slots 0 and 1 show text and slots 2 to 4 get null and hide.
        if (_input.value.Length < 1)
        {
            _currentSuggestions = new List<string>();
        }
        else
        {
            _currentSuggestions = _console.GetSuggestions(_input.value);
        }
        for(int i = 0; i < _suggestions.Length; i++)
        {
            if(i < _currentSuggestions.Count)
            {
                _suggestions[i].Show(_currentSuggestions[i]);
            }
            else
            {
                _suggestions[i].Show(null);
            }
        }

    }

    public void Input_Submit()
    {
        // Empty input is ignored, so the field is not reselected and no command runs.
        if(string.IsNullOrEmpty(_input.value))
        {
            return;
        }
        _console.Execute(_input.value);
        _input.value = string.Empty;
        StartCoroutine(ReselectInputField());
    }

    public void Input_Changed()
    {
        LoadSuggestions();
    }

    /// <summary>
    /// Static handler for the "clear" command registered in Start. It returns an empty string on
    /// success, so no reply text is printed.
    /// </summary>
    public static string Clear(string param)
    {
        if (!ScriptableObjectSingleton<DeveloperConsole>.Instance)
        {
            return null;
        }
        if(!Instance)
        {
            return "Failed. No DeveloperConsoleNGUI component found.";
        }
        Instance.Clear();
        return string.Empty;
    }
}
