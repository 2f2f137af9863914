/*
 * Plays sound effects through two AudioSources and picks clips for pairs of interactive object
 * types. Sounds sent to the filtered source pass through a low-pass filter that Start adds and
 * Update switches on while the player is submerged. The unfiltered source is never muffled.
 * PlayComboAudio finds the primary type's AudioCombo, takes the entry for the secondary type or,
 * failing that, the BASE entry, and passes the clip to PlaySound. Update relies on the filter and
 * player reference that Start sets up.
 */
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// AudioManager
/// </summary>
public class AudioManager : Singleton<AudioManager>
{    
    // PROPERTIES
    
    // Serialised
    [SerializeField] [HideInInspector] private List<AudioCombo> _combos        = new List<AudioCombo>();
    [SerializeField]                   private AudioSource      _filteredAudio;
    [SerializeField]                   private AudioSource      _unfilteredAudio;
    
    // Audio sources
    public  AudioSource      AUDIOSOURCE_PLAYER;
    public  AudioSource      AUDIOSOURCE_PLAYER_FOOTSTEPS;
    public  AudioSource      AUDIOSOURCE_ENVIRONMENT;
    
    // Sound effects
    public  AudioClip        SOUNDEFFECT_COOKING_COMPLETED;  
    
    // Private variables
    private AudioLowPassFilter _lowPassFilter;
    private PlayerMovement     _playerMovement;
    
    // PUBLIC PROPERTIES
    
    // Serialised
    public List<AudioCombo> Combos { get { return _combos; } }    
    
    // MONOBEHAVIOUR METHODS
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The filter is added on the filtered source's GameObject, so it shapes only that source's
        // output; it starts disabled, leaving sound unmuffled until Update enables it.
        _lowPassFilter = _filteredAudio.gameObject.AddComponent<AudioLowPassFilter>();
        _lowPassFilter.lowpassResonaceQ = 2.0f;        
        // A 250 Hz cutoff with resonance 2 removes most high frequencies, which gives the muffled
        // sound heard underwater.
        _lowPassFilter.cutoffFrequency = 250.0f;
        _lowPassFilter.enabled = false;
        
        // Cached once here; Update dereferences it every frame, so a PlayerMovement instance has
        // to exist by the time Start runs.
        _playerMovement = Singleton<PlayerMovement>.Instance;
        
        LoadVolume();
    }
    
    /// <summary>
    /// Loads the volume.
    /// </summary>
    public void LoadVolume() 
    {
        // Sets the global listener volume, which scales every AudioSource in the scene, not just
        // this manager's; call it again after MasterVolume changes to apply the new value.
        AudioListener.volume = Options.AudioSettings.MasterVolume;
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Muffles filtered sounds only while the player is in water and not floating; for example,
        // floating at the surface keeps them clear.
        _lowPassFilter.enabled = _playerMovement.inWater && !_playerMovement.isFloating;
    }
    
    
    // PUBLIC METHODS
    
    /// <summary>
    /// Plays a point audio at a point
    /// </summary>
    /// <param name="clip">
    /// The clip to play <see cref="AudioClip"/>
    /// </param>    
    public void PlaySound(AudioClip clip, float volume = 1.0f, bool filtered = true)
    {
        // A null or destroyed clip converts to false, so the call silently does nothing.
        if (clip)
        {
            if (filtered)
            {
                _filteredAudio.PlayOneShot(clip, volume);
            }
            else
            {
                _unfilteredAudio.PlayOneShot(clip, volume);
            }
        }
    }
        
    /// <summary>
    /// Plays a combo audio.
    /// </summary>
    /// <param name="primary">
    /// The primary <see cref="InteractiveObjectType"/>
    /// </param>
    public bool PlayComboAudio(InteractiveObjectType primary, bool filtered = true)
    {
        // Shortcut that asks for the BASE entry directly as the secondary type.
        return PlayComboAudio(primary, InteractiveObjectType.BASE, filtered);
    }

    /// <summary>
    /// Plays a combo audio.
    /// </summary>
    /// <param name="primary">
    /// The primary <see cref="InteractiveObjectType"/>
    /// </param>
    public bool PlayComboAudio(InteractiveObjectType primary, InteractiveObjectType secondary, bool filtered = true)
    {
        AudioCombo combo = _combos.Slinq()
                                      .FirstOrDefault(entry => entry.Type == primary);

        if (combo != null)
        {
            AudioTypeCombo typeCombo = combo.Combos.Slinq()
                                                .FirstOrDefault(entry => entry.Type == secondary);

            // The BASE fallback below runs only when no entry for the secondary type exists. An
            // entry that exists with no clip makes the method return false without trying BASE.
            if (typeCombo != null)
            {
                if (typeCombo.Value)
                {
                    PlaySound(typeCombo.Value, 1.0f, filtered);
                    return true;
                }
            }
            else
            {
                typeCombo = combo.Combos.Slinq()
                                 .FirstOrDefault(entry => entry.Type == InteractiveObjectType.BASE);

                if (typeCombo != null)
                {
                    if (typeCombo.Value)
                    {
                        PlaySound(typeCombo.Value, 1.0f, filtered);
                        return true;
                    }
                }
            }
        }
        // False means nothing was played: either there is no combo for the primary type, or the
        // chosen entry has no clip.
        return false;
    }
    
    #region TYPE DEFINITIONS
    
    [System.Serializable]
    public class AudioCombo
    {
        [SerializeField] private InteractiveObjectType _type;        
        [SerializeField] private string               _typeId;        
        [SerializeField] private AudioClip            _emptyClip;
        [SerializeField] private AudioClip            _splitClip;
        /// <summary>
        /// Starts with a BASE entry so PlayComboAudio has a fallback; Unity replaces this list with
        /// the serialized data on load.
        /// </summary>
        [SerializeField] private List<AudioTypeCombo> _combos = new List<AudioTypeCombo>()
        {
            new AudioTypeCombo()
            {
                Type = InteractiveObjectType.BASE,
                TypeId = InteractiveObjectType.BASE.ToString()
            }
        };
        
        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }
        public string                TypeId { get { return _typeId; } set { _typeId = value; } }
        public AudioClip             EmptyClip { get { return _emptyClip; } set { _emptyClip = value; } }
        public AudioClip             SplitClip { get { return _splitClip; } set { _splitClip = value; } }
        public List<AudioTypeCombo> Combos { get { return _combos; } set { _combos = value; } }        
    }

    [System.Serializable]
    public class AudioTypeCombo
    {
        [SerializeField] private InteractiveObjectType _type;
        [SerializeField] private string               _typeId;
        [SerializeField] private AudioClip            _value;
        
        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }        
        public string               TypeId { get { return _typeId; } set { _typeId = value; } }
        public AudioClip            Value { get { return _value; } set { _value = value; } }        
    }
    
    #endregion
}
