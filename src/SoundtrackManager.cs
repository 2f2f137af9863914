/*
 * Plays background music on one AudioSource and fades between tracks chosen by game state and by
 * whether an enemy targets the player. Awake builds the track lookup. Start sets the volume
 * ceiling and, in the main menu, fades in the menu track; UpdateSoundtrack then runs after one
 * second and every ten seconds after that. During play, each check switches to danger music, to
 * ambience once its countdown passes 1800, or otherwise fades out. Every fade changes volume by
 * 0.01 per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundtrackManager : Singleton<SoundtrackManager>
{
    [System.Serializable]
    public class Track
    {
        public TrackType Type;
        public AudioClip Clip;
    }
    public enum TrackType { MENU_AMBIENCE, INTRO_AMBIENCE, INGAME_AMBIENCE, INGAME_DANGER, NONE }
    [SerializeField] private List<Track> _tracks_EDITOR = new List<Track>();
    /// <summary>
    /// Built from _tracks_EDITOR in Awake; indexing it with a type that was not listed throws, so
    /// every track the code plays must be assigned.
    /// </summary>
    private Dictionary<TrackType, AudioClip> _tracks = new Dictionary<TrackType, AudioClip>();
    private TrackType _currentTrackType = TrackType.NONE;
    [SerializeField] private float _maxVolume = 1f;
    /// <summary>
    /// Counted up by 10 on each in-game check, matching the ten-second repeat; it resets to 0 only
    /// when ambience starts.
    /// </summary>
    private float _lastAmbienceTime;

    private AudioSource _audio;

    public float NearestEnemyDistance { get { return _nearestEnemyDistance; } set { _nearestEnemyDistance = value; } }
    float _previousNearEnemyDist = 0f;
    float _nearestEnemyDistance = 0;

  
    #region MONOBEHAVIOUR

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();
        _audio.volume = 0f;

        DeserializeTrackList();
    }

    private void Start()
    {
        _maxVolume = Options.AudioSettings.BackgroundVolume;
        // States outside the four cases keep the initial NONE; only MAIN_MENU starts music here,
        // and in-game tracks wait for UpdateSoundtrack.
        switch (Game.State)
        {
            case GameState.MAIN_MENU:
                _currentTrackType = TrackType.MENU_AMBIENCE;
                break;

            case GameState.INTRO:
                _currentTrackType = TrackType.INTRO_AMBIENCE;
                break;

            case GameState.NEW_GAME:
                _currentTrackType = TrackType.NONE;
                break;

            case GameState.LOAD_GAME:
                _currentTrackType = TrackType.NONE;
                break;
        }

        if (Game.State == GameState.MAIN_MENU)
        {
            _currentTrackType = TrackType.MENU_AMBIENCE;
            StopCoroutine("IntroduceMusic");
            // Requires a MENU_AMBIENCE entry in the track list; otherwise the lookup throws and
            // Start stops before the repeating check is scheduled.
            StartCoroutine(IntroduceMusic(_tracks[_currentTrackType]));
        }

        //DELAY FIRST CHECK
        InvokeRepeating("UpdateSoundtrack", 1f, 10f);
    }
    #endregion

    #region PRIVATE

    private void DeserializeTrackList()
    {
        foreach (Track track in _tracks_EDITOR)
        {
            // Dictionary.Add throws on a repeated TrackType, so each type may be listed only once.
            _tracks.Add(track.Type, track.Clip);
        }
    }

    private void UpdateSoundtrack()
    {
        if (Game.State == GameState.NEW_GAME || Game.State == GameState.LOAD_GAME)
        {
            //SET TO INGAME STATE
            bool enemyNearby = false;

            // The scan runs on every check, so danger music keeps playing while an enemy still
            // targets the player.
            if (Singleton<PiscusInspectionManager>.Instance)
            {
                foreach (var piscus in Singleton<PiscusInspectionManager>.Instance.piscuses)
                {
                    // All three conditions must hold for the same piscus: it is not destroyed, it
                    // targets the player's transform, and it may attack humans.
                    if (piscus && piscus.currentTarget &&
                        piscus.currentTarget.transform == Singleton<PlayerMovement>.Instance.transform &&
                        piscus.attackHumans)
                    {
                        enemyNearby = true;
                    }
                }
            }

            if (enemyNearby)
            {
                // The type check stops a danger track that is already playing from restarting on
                // every check.
                if (_currentTrackType != TrackType.INGAME_DANGER)
                {
                    _currentTrackType = TrackType.INGAME_DANGER;
                    StartCoroutine("TransitionMusic", _tracks[_currentTrackType]);
                    _audio.loop = true;
                }
            }
            else
            {
                // The check reads the counter before adding 10, so starting from 0 the 182nd
                // check, about 1811 seconds after the first, is the first to see more than 1800.
                if (_lastAmbienceTime > 1800f) //Ambience last started more than 30 minutes ago
                {
                    if (_currentTrackType != TrackType.INGAME_AMBIENCE)
                    {
                        _currentTrackType = TrackType.INGAME_AMBIENCE;
                        StartCoroutine("TransitionMusic", _tracks[_currentTrackType]);
                        _audio.loop = false;
                        _lastAmbienceTime = 0; //Reset Ambience countdown
                    }
                }
                else
                {
                    if (_audio.volume > 0)
                    {
                        // A running transition is stopped first so it cannot raise the volume
                        // while the fade-out lowers it; FadeOutSource is restarted rather than run
                        // twice.
                        StopCoroutine("TransitionMusic");
                        StopCoroutine("FadeOutSource");
                        StartCoroutine("FadeOutSource");
                    }
                }
            }
            //AVOID VOLUME ERROR
            if (_audio.volume > _maxVolume)
            {
                // A fade can step slightly past _maxVolume on its last frame, so the volume is
                // capped here.
                _audio.volume = _maxVolume;
            }
            _lastAmbienceTime += 10;
        }
    }
    #endregion

    #region COROUTINES

    /// <summary>
    /// Fades the music track in
    /// </summary>
    private IEnumerator IntroduceMusic(AudioClip clip)
    {
        // Fading in at 0.01 per second, reaching a _maxVolume of 1 takes about 100 seconds.
        _audio.volume = 0;
        _audio.clip = clip;
        _audio.Play();

        while (true)
        {
            //SLOW FADE IN
            _audio.volume += 0.01f * Time.deltaTime;

            //SET VOLUME TO THE ASSIGNED VALUE
            if (_audio.volume >= _maxVolume)
            {
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Transitions from one track to another
    /// </summary>
    /// <param name="clip">the incoming clip</param>
    private IEnumerator TransitionMusic(AudioClip clip)
    {
        // Runs in two phases on one loop: fade the old clip down to 0, then swap in the new clip
        // and fade it up to _maxVolume. For example, going from 0.5 to a maximum of 1 takes about
        // 50 plus 100 seconds.
        bool transitioned = false;
        while (true)
        {

            if (!transitioned)
            {
                _audio.volume -= 0.01f * Time.deltaTime;

                if (_audio.volume <= 0)
                {
                    _audio.clip = clip;
                    _audio.Play();
                    transitioned = true;
                }
            }
            else
            {
                _audio.volume += 0.01f * Time.deltaTime;

                if (_audio.volume >= _maxVolume)
                {
                    yield break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Coroutine that fades the currently playing soundtrack from the source 
    /// </summary>
    private IEnumerator FadeOutSource()
    {
        //FADE OUT
        while (true)
        {
            _audio.volume -= 0.01f * Time.deltaTime;

            if (_audio.volume <= 0)
            {
                // Resetting to NONE lets a later danger or ambience check start a track again.
                _currentTrackType = TrackType.NONE;
                base.audio.clip = null;
                yield break;
            }

            yield return null;
        }
    }

    #endregion
}
