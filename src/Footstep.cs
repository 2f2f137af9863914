/*
 * Plays footstep clips at the player's feet in a loop whose wait shortens as the player moves
 * faster. A coroutine started in Start polls PlayerMovement on each pass. A step sounds only off
 * the boat, with movement input, grounded, out of water, not busy and at a speed above 0.2. The
 * clip is drawn at random from the set that matches the surface: ladder, water contact, a
 * world-height band on Terrain-tagged ground, or else the default set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Footstep : MonoBehaviour
{
    [SerializeField]
    private bool _generateFootPrints = false;
    [SerializeField]
    private GameObject rightFootPrintDecal;
    [SerializeField]
    private GameObject leftFootPrintDecal;

    /// <summary>
    /// Layers tested by the downward ground ray.
    /// </summary>
    [SerializeField]
    private LayerMask rayCastMasks;

    [SerializeField]
    private AudioClip[] soundDefault;
    [SerializeField]
    private AudioClip[] soundGrass;
    [SerializeField]
    private AudioClip[] soundDirt;
    [SerializeField]
    private AudioClip[] soundStone;
    [SerializeField]
    private AudioClip[] soundDrySand;
    [SerializeField]
    private AudioClip[] soundWetSand;
    [SerializeField]
    private AudioClip[] soundWater;
    [SerializeField]
    private AudioClip[] soundLadder;

    PlayerMovement _playerMovement;
    AudioSource _audio;

    void Awake()
    {
        _audio = GetComponent<AudioSource>();
    }

    void Start()
    {
        _playerMovement = Singleton<PlayerMovement>.Instance;
        StartCoroutine(AudioSetup());
    }

    /// <summary>
    /// Runs for the component's lifetime, choosing and playing at most one clip per pass.
    /// </summary>
    IEnumerator AudioSetup()
    {
        while (true)
        {
            float vel = _playerMovement.rigidbody.velocity.magnitude;
            // Only whether either axis is non-zero matters here.
            float inputY = CInput.GetAxis("Horizontal");
            float inputX = CInput.GetAxis("Vertical");

            if (!_playerMovement.boatControl)
            {
                // The clip is cleared each pass, so a pass that picks nothing stays silent;
                // Terrain at a height of 5 or more is one such case.
                _audio.clip = null;
                if (!Mathf.Approximately(inputY, 0) || !Mathf.Approximately(inputX, 0))
                {
                    if ((vel > 0.2f) && _playerMovement.grounded && (!_playerMovement.inWater) && (!_playerMovement.IsBusy))
                    {
                        if (_playerMovement.isFloating && _playerMovement.inWater)
                        {
                            _audio.clip = soundWater[Random.Range(0, soundWater.Length)];
                        }
                        else if (_playerMovement.activeLadder != null && !_playerMovement.inWater)
                        {
                            _audio.clip = soundLadder[Random.Range(0, soundLadder.Length)];
                        }
                        else if (_playerMovement.touchingWater)
                        {
                            _audio.clip = soundWater[Random.Range(0, soundWater.Length)];
                        }
                        else
                        {
                            RaycastHit hit;

                            // The ray starts at the player's position and reaches 2 units down. A
                            // hit that is not tagged Terrain, or no hit at all, falls back to the
                            // default sounds.
                            if (Physics.Raycast(_playerMovement.transform.position, Vector3.down, out hit, 2.0f, rayCastMasks.value)
                                && hit.collider.gameObject.CompareTag("Terrain"))
                            {
                                float yPos = _playerMovement.transform.position.y;

                                // Height bands: below 0.3 wet sand, below 0.7 dry sand, below 1.2
                                // dirt, below 5 grass. For example, a height of 0.5 picks dry
                                // sand.
                                if (yPos < 0.3f)
                                    _audio.clip = soundWetSand[Random.Range(0, soundWetSand.Length)];
                                else if (yPos < 0.7f)
                                    _audio.clip = soundDrySand[Random.Range(0, soundDrySand.Length)];
                                else if (yPos < 1.2f)
                                    _audio.clip = soundDirt[Random.Range(0, soundDirt.Length)];
                                else if (yPos < 5.0f)
                                    _audio.clip = soundGrass[Random.Range(0, soundGrass.Length)];
                            }
                            else
                                _audio.clip = soundDefault[Random.Range(0, soundDefault.Length)];

                        }

                        if (_audio.clip)
                        {
                            // PlayClipAtPoint makes a temporary one-shot source 0.9 below the
                            // player position at volume 0.45; _audio only holds the chosen clip.
                            AudioSource.PlayClipAtPoint(_audio.clip, _playerMovement.transform.position + Vector3.up * -0.9f, 0.45f);
                        }
                    }
                }
            }

            // interval = 1.25 / speed, clamped to [0.01, 0.5]. For example, a speed of 5 gives
            // 0.25 s. A speed of 0 divides to infinity and clamps to 0.5.
            float interval = Mathf.Clamp(0.5f / (vel / 2.5f), 0.01f, 0.5f);

            yield return new WaitForSeconds(interval);
        }
    }
}
