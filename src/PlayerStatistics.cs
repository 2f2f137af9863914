/*
 * Simulates the player's body each frame. Status effects scale calories, fluids and health. Hunger
 * and thirst drain at a rate set by movement, and breath drains under water. Crossing a threshold
 * adds or removes effects, which then act on later frames. LateUpdate fixes the order: it applies
 * listed effects, then runs the temperature, hunger, fluid, breath and health checks, then
 * visuals, looping audio and the GUI ratios. Effects are shared static PlayerEffect objects kept
 * in playerEffects and deduplicated by name. Damage, vomiting and death run partly as coroutines,
 * and Save and Load round-trip the core stats and effect list as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Player_health Statistics handles player hunger, water, breath, health, status conditions and sounds.
/// </summary>

[RequireComponent(typeof(PlayerMovement))]
public class PlayerStatistics : Singleton<PlayerStatistics>, ISaveable
{
	// DEBUG.
	public bool Invincible = false;

	#region Component Cache
	// Player movement reference.
	private PlayerMovement _playerMovement;
	/// <summary>
	/// Filled in Start from singletons and components; LateUpdate, ApplyDamage and the coroutines
	/// use these without null checks, so Start must run before them.
	/// </summary>
	private CameraMovement _cameraMovement;
	private StatsManager   _statsManager;
	/// <summary>
	/// Only its speed is read, clamped into velocity, which sets how fast breath drains under
	/// water.
	/// </summary>
	private Rigidbody      _controller;
	private PlayerAudioManager _playerAudioManager;
	#endregion

	#region Public Variables

	public bool displayGUI = true;
	
	#endregion

	#region Public Variables

	// Player effect rates get added to a list.
	public class PlayerEffect : ISaveable
	{
		// Player effects have a name.
		public  string effectName = string.Empty;
		
		// The rate at which water is affected.
		public  float  waterEffectRate    = 0f;
		
		// The rate at which calories are affected.
		public  float  calorieEffectRate  = 0f;
		
		// The rate at which the body temperature is affected.
		public  float  bodyTempEffectRate = 0f;
		
		// The rate at which player_health is affected.
		public  float  healthEffectRate   = 0f;
		
		// How long the effect is applied for (-1 for forever).
		public  float  effectTime         = 0f;
		
		// How long the player has had the effect for.
		public  float  curEffectTime      = 0f;
		
		#region Constructors

		/// <summary>
		/// Used by Load to create a blank effect that SavingUtilities.Load then fills from JSON.
		/// </summary>
		public PlayerEffect() {}

		/// <summary>
		/// Water, calorie and health rates are percentages of the current value per second, body
		/// temperature is absolute units per second, and effectTime is in seconds, where zero or
		/// below never expires.
		/// </summary>
		public PlayerEffect(string _effectName, 
							float  _waterEffectRate, 
							float  _calorieEffectRate,
							float  _bodyTempEffectRate, 
							float  _healthEffectRate, 
							float  _effectTime)
		{
			this.effectName         = _effectName;
			this.waterEffectRate    = _waterEffectRate;
			this.calorieEffectRate  = _calorieEffectRate;
			this.bodyTempEffectRate = _bodyTempEffectRate;
			this.healthEffectRate   = _healthEffectRate;
			this.effectTime         = _effectTime;
		}

		#endregion

		#region ISaveable
		
		/// <summary>
		/// Writes every field, including the running curEffectTime, under the same keys Load reads
		/// back, so a renamed key must change in both methods.
		/// </summary>
		public JObject Save()
		{
			JObject data = new JObject();
			
			// Save each variable
			data.AddField("effectName", 		JSerializer.Serialize(effectName));
			data.AddField("waterEffectRate",    JSerializer.Serialize(waterEffectRate));
			data.AddField("calorieEffectRate", 	JSerializer.Serialize(calorieEffectRate));
			data.AddField("bodyTempEffectRate", JSerializer.Serialize(bodyTempEffectRate));
			data.AddField("healthEffectRate", 	JSerializer.Serialize(healthEffectRate));
			data.AddField("effectTime", 		JSerializer.Serialize(effectTime));
			data.AddField("curEffectTime", 		JSerializer.Serialize(curEffectTime));

			return data;
		}

		/// <summary>
		/// Each key is read back with no fallback, so data must hold every field Save writes.
		/// </summary>
		public void Load(JObject data)
		{
			// Load each variable
			effectName 		    = data.GetField("effectName").GetValue<string>();
			waterEffectRate 	= data.GetField("waterEffectRate").GetValue<float>();
			calorieEffectRate 	= data.GetField("calorieEffectRate").GetValue<float>();
			bodyTempEffectRate  = data.GetField("bodyTempEffectRate").GetValue<float>();
			healthEffectRate    = data.GetField("healthEffectRate").GetValue<float>();
			effectTime 			= data.GetField("effectTime").GetValue<float>();
			curEffectTime 		= data.GetField("curEffectTime").GetValue<float>();
		}

		#endregion
	};

	// Player status condition effects.
	public static class StatusEffect
	{
		/// <summary>
		/// These objects are shared: the list holds the constants themselves, so Contains and ==
		/// match by identity, and curEffectTime is one timer reused each time a timed effect is
		/// applied. HEALTHREGEN adds 0.25% of current health per second, so at 4000 health that is
		/// about 10 per second.
		/// </summary>
		public static readonly PlayerEffect HEALTHREGEN	 = new PlayerEffect("health_Regeneration", 0f, 0f, 0f,    .25f,    -1f);
		public static readonly PlayerEffect BLEEDING      = new PlayerEffect("Bleeding", 			  0f, 0f, -.5f,  -.15f,    -1f);
		/// <summary>
		/// STARVING takes 5% of current health per second, so the loss shrinks as health falls:
		/// from 5000 the first second costs about 250.
		/// </summary>
		public static readonly PlayerEffect STARVING      = new PlayerEffect("Starving",             0f, 0f, 0f,   -5f,       -1f);
		public static readonly PlayerEffect DEHYDRATION   = new PlayerEffect("Dehydration",          0f, 0f, 0f,   -3f,       -1f);
		public static readonly PlayerEffect BROKENBONES   = new PlayerEffect("Broken_Bones",         -.05f, -.05f, 0f, -.05f,       -1f);
		/// <summary>
		/// These three are the only timed effects here, lasting 300, 500 and 600 seconds before
		/// LateUpdate removes them.
		/// </summary>
		public static readonly PlayerEffect ILLNESS       = new PlayerEffect("Illness",            -.025f,  -.025f, 0f, -.025f,      300f);
		public static readonly PlayerEffect HYPOTHERMIA   = new PlayerEffect("Hypothermia",        -.05f,    -.05f, 0f, -0.04f,      500f);
		public static readonly PlayerEffect POISON        = new PlayerEffect("Poison",             -.075f,  -.075f, 0f, -0.075f,     600f);
		/// <summary>
		/// At 20% per second, health decays roughly as 5000 × e^(−0.2t), falling to the death
		/// threshold of 10 in about 31 seconds.
		/// </summary>
		public static readonly PlayerEffect DROWNING      = new PlayerEffect("Drowning",            0f,       0f,  0f,  -20f,        -1f);
	};

	#endregion

	#region Private Variables

	#region Health
	// Player health (player is dead at 0).
	private float _health    = 5000.0f;
	/// <summary>
	/// Death is triggered at 10 or below, not at 0, by the checks in LateUpdate,
	/// UpdatePlayer_health and ApplyDamage.
	/// </summary>
	private float _maxHealth = 5000.0f;
	private float _healthPercent = 1.0f;
	
	// Percentage health for GUI.
	public float healthPercent 
	{
		// Recomputed only at the end of LateUpdate, so it reflects the last unpaused frame.
		get { return _healthPercent; }
	}
	#endregion

	#region Calories and Water
	// Player hunger and water (1-100 % for player_health).
	private float _calorieStore 	   = 2500.0f; // 2500 celories per day.
	/// <summary>
	/// Below 200 the player starves; at 2000 or more, together with fluids, health regenerates.
	/// </summary>
	private float _maxCalorieStore     = 2500.0f;
	private float _calorieStorePercent = 1.0f;
	
	// Player hunger and water (1-100 % for player_health).
	private float _bodyFluids 		  = 2500.0f; // Approx amount of reserve fluids in the body.
	/// <summary>
	/// Same 200 and 2000 thresholds as the calorie store, applied in UpdatePlayerFluids and
	/// UpdatePlayer_health.
	/// </summary>
	private float _maxBodyFluids      = 2500.0f;
	private float _bodyFluidsPercent  = 1.0f;
	
	
	// Percentage calorie store percent for GUI.
	public float calorieStorePercent 
	{
		get { return _calorieStorePercent; }
	}

	// Percentage fluids percent for GUI.
	public float bodyFluidsPercent 
	{
		get { return _bodyFluidsPercent; }
	}
	#endregion
	
	#region Breath
	// Player breath (1-100 % for player_health).
	[HideInInspector]
	public  float breath 	   = 100.0f;
	/// <summary>
	/// UpdatePlayerBreath clamps breath to 0..maxBreath each frame.
	/// </summary>
	public  float maxBreath    = 100.0f;
	public	float bodyTemperature = 98f; // Fahrenheit.
	public	float environmentTemperature = 75f; // Fahrenheit.
	
	/// <summary>
	/// At 40 per second an empty 100-unit breath refills in 2.5 seconds above water.
	/// </summary>
	private float breathRegainSpeed = 40.0f; // Higher = more.
	private float breathDrainSpeed  = 1.0f;  // Higher = more.
	/// <summary>
	/// Rigidbody speed clamped to 0..20; only the thresholds 0.2 and 5 in UpdatePlayerBreath use
	/// it.
	/// </summary>
	private float velocity;
	#endregion

	#region UI and effects.
	// Account for player movements.
	private float calorieMultiplier;
	/// <summary>
	/// Shared by UpdatePlayerHunger, UpdatePlayerFluids and Sleep; Sleep sees the value the fluids
	/// update wrote on the last frame.
	/// </summary>
	private float calorieBurnFactor;
	private bool extremeCalorieBurn;

	/// <summary>
	/// Seconds spent with the camera below the water surface, reset only when a gasp plays on
	/// surfacing.
	/// </summary>
	private float 	_underWaterTime       = 0.0f;
	private bool 	inWater               = false;
	private bool 	floatingOnWater       = false;
	[HideInInspector]
	public float 	drowningIntensity     = 0.0f;
	/// <summary>
	/// Seconds since the last cough; it stops counting one second past _coughTimer, so it never
	/// grows without bound.
	/// </summary>
	private float   _lastCough            = 0.0f;
	private float   _coughTimer 		  = 0.0f;
	
	// Game over panic texture effect for hearbeat sound.
	[SerializeField]
	private UITexture drowningTexture;
	
	// Damage events heartbeat sound.
	[SerializeField]
	private UITexture damageTexture;
	
	// Poison effect.
	[SerializeField]
	private UITexture poisonTexture;

	[SerializeField]
	private ParticleSystem _bleedingParticles;
	[SerializeField]
	private ParticleSystem _bleedingUnderWaterParticles;

	[SerializeField]
	private ParticleSystem _vomitParticles;

	[SerializeField]
	private ParticleSystem _breathParticles;

	[SerializeField]
	private Transform _brokenWristBone;

	[SerializeField]	
	private GameObject bleedingDecal;
	
	[SerializeField]
	private GameObject poisonDecal;

	[HideInInspector]
	public GameObject armBandage;

	

	#endregion
	#endregion

	#region Public Variables
	// Player effects.
	public List<PlayerEffect> playerEffects = new List<PlayerEffect>();
	#endregion

	#region Private Variables
	// Heartbeat coroutine for panic.
	private bool _heartBeatActive = false;
	#endregion

	#region Monobehaviour Functions
	// Use this for initialization
	void Start () 
	{
		// Cache components.
		_playerMovement   = Singleton<PlayerMovement>.Instance;
		_cameraMovement   = Singleton<CameraMovement>.Instance;
		_statsManager     = Singleton<StatsManager>.Instance;
		_controller       = GetComponent<Rigidbody>();
		_playerAudioManager = GetComponent<PlayerAudioManager>();

		// Effect textures
		damageTexture.enabled  = false;
		// The overlay textures start hidden; DamageUI and PoisonUI enable them and hide them again
		// when their fade finishes.
		drowningTexture.enabled = false;
		poisonTexture.enabled  = false;
	}

	// LATE UPDATE *********************
	void LateUpdate () 
	{
		// If game is paused, return.
		if( Time.timeScale == 0 )
			return;

		// Movement state is copied once here so every update below in this frame sees the same
		// values.
		velocity         = Mathf.Clamp(_controller.velocity.magnitude, 0, 20);
		inWater          = _playerMovement.inWater;
		floatingOnWater  = _playerMovement.isFloating;
		extremeCalorieBurn = _playerMovement.sprinting;
		
		// Invincible skips every stat change and death check, but visuals, sound and GUI ratios
		// below still update.
		if(!Invincible)
		{
			// Sums each effect's body temperature rate times the frame time and passes it to
			// UpdateTemperature.
			float curTVF = 0;

			// Update player effects, some effects are infinite (-1), while other will expire after a certain amount of time.
			if(playerEffects.Count != 0)
			{
				foreach(PlayerEffect effect in playerEffects)
				{
					#region Update Player Effects

					// If the effect has a timed limit, check for that.
					if( effect.effectTime > 0 && effect.curEffectTime > effect.effectTime)
					{
						// The StatusEffect objects are shared, so the clock starts again for the next time.
						effect.curEffectTime = 0f;
						// The list changes here, so the return stops the foreach from continuing
						// over it; it also ends this whole LateUpdate, so stats, visuals, sound
						// and ratios are skipped for this frame.
						playerEffects.Remove(effect);
						return;
					}
					else
					{
						// Apply effects.
						_bodyFluids += _bodyFluids * ( effect.waterEffectRate/100 )*Time.deltaTime;
						// Each term compounds on the current value: with _health at 4000,
						// HEALTHREGEN's 0.25 and a 0.02 s frame, health gains 4000 × 0.0025 × 0.02
						// = 0.2.
						_calorieStore += _calorieStore * ( effect.calorieEffectRate/100 )*Time.deltaTime;
						curTVF += ( effect.bodyTempEffectRate ) * Time.deltaTime;
						_health += _health *( effect.healthEffectRate/100 )*Time.deltaTime;

						// Only timed effects advance their clock; permanent ones with −1 are
						// removed by the threshold checks instead.
						if(effect.effectTime > 0)
							effect.curEffectTime += Time.deltaTime;
						
						// Passing the effect name lets TriggerDeathSequence choose the animation;
						// Die ignores any call after the first.
						if( _health <= 10)
							Die(effect.effectName);

					}
					#endregion
				}
			}
			
			// Temperature may add ILLNESS, hunger STARVING, fluids DEHYDRATION, breath DROWNING
			// and health HEALTHREGEN; effects added here act from the next frame's loop.
			UpdateTemperature(curTVF);
			// Update Player stats.
			UpdatePlayerHunger();
			
			UpdatePlayerFluids();
			
			UpdatePlayerBreath();
			
			UpdatePlayer_health();
		}
		
		VisualiseStatusEffects();

		#region Sound

		// On land the running loop is kept playing and only its volume changes, rising 0.1 per
		// second while sprinting, so it reaches full volume after 10 seconds.
		if(!inWater)
		{
			if( _playerAudioManager.sourceDrowning.isPlaying )
				_playerAudioManager.sourceDrowning.Stop();

			if( !_playerAudioManager.sourceRunning.isPlaying )
			{
				// A loop restarted after a swim starts silent so it fades in rather than jumping.
				_playerAudioManager.sourceRunning.volume = 0f;
				_playerAudioManager.sourceRunning.Play();
			}

			if(extremeCalorieBurn)
				_playerAudioManager.sourceRunning.volume += 0.1f * Time.deltaTime;
			else if( _playerAudioManager.sourceRunning.volume > 0 )
				_playerAudioManager.sourceRunning.volume -= 0.1f * Time.deltaTime;
		}
		else
		{
			if(_playerAudioManager.sourceRunning.isPlaying)
				_playerAudioManager.sourceRunning.Stop();

			// Floating keeps the head up, so the drowning sound only plays while submerged.
			if(floatingOnWater)
			{
				if(_playerAudioManager.sourceDrowning.isPlaying)
					_playerAudioManager.sourceDrowning.Stop();
			}
			else
			{
				if( !_playerAudioManager.sourceDrowning.isPlaying )
				{
					_playerAudioManager.sourceDrowning.volume = 0f;
					_playerAudioManager.sourceDrowning.Play();
				}

				// Volume is 0 at intensity 80 (breath 20), 0.5 at 90 and 1 at 100 (breath 0).
				_playerAudioManager.sourceDrowning.volume = ((drowningIntensity - 80) / 100) * 5;
			}
		}
		#endregion

		// Update percent health for GUI.
		_healthPercent 		   = _health / _maxHealth;
		// Ratios of current to maximum, for example 1250 of 2500 calories gives 0.5.
		_calorieStorePercent   = _calorieStore / _maxCalorieStore;
		_bodyFluidsPercent     = _bodyFluids / _maxBodyFluids;
	}

	/// <summary>
	/// Reacts to the current effect list and movement state, and runs even when Invincible so cues
	/// still show.
	/// </summary>
	private void VisualiseStatusEffects()
	{
		// Update drowning texture intensity.
		if(drowningIntensity <= 0)
		{
			drowningTexture.enabled = false;
		}
		else
		{
			drowningTexture.enabled = true;
			// Intensity 0..100 maps to alpha 0..1.
			drowningTexture.alpha = drowningIntensity/100;
		}
		
		// Illness visual cues.
		if(_lastCough < _coughTimer+1f)
			_lastCough += Time.deltaTime;
		
		// _coughTimer starts at 0, so the first frame of illness on land coughs at once; later
		// coughs wait the random delay set below.
		if(playerEffects.Contains(StatusEffect.ILLNESS) 
		&& _lastCough >= _coughTimer 
		&& !inWater )
		{
			_playerAudioManager.PlaySoundRange(_playerAudioManager.coughingClip);
			
			_lastCough = 0f;
			// The int overload excludes its upper bound, so the next cough comes 60 to 299 seconds
			// later.
			_coughTimer = Random.Range(60, 300);
		}
		
		// Decal blood effect shows if the player is bleeding.
		Color bDColor = bleedingDecal.renderer.sharedMaterial.color;
		
		// Decal opacity lives in the shared material, so it carries over between frames and
		// changes every renderer that uses that material. It steps 0.01 per frame, so a full fade
		// takes 100 frames at any frame rate.
		Color pDColor = poisonDecal.renderer.sharedMaterial.color;
		// Poison UI effect and decals.
		if(playerEffects.Contains(StatusEffect.POISON))
		{
			if(pDColor.a < 1)
				pDColor.a += .01f;
		}
		else if(pDColor.a > 0)
			pDColor.a -= .01f;
		
		if(pDColor.a <= 0)
		{
			// A fully faded decal is hidden instead of drawn transparent.
			poisonDecal.renderer.enabled = false;
		}
		else
		{
			if(poisonDecal.renderer.enabled == false)
				poisonDecal.renderer.enabled = true;
			
			// Writes the color back only while fading; at full opacity it stays unchanged.
			if(pDColor.a < 1)
			{
				poisonDecal.renderer.sharedMaterial.color = pDColor;
			}
		}
		
		// Bleeding symptoms.
		if(playerEffects.Contains(StatusEffect.BLEEDING))
		{
			// The bandage is hidden while bleeding, so a wound shows instead of a dressing.
			if(armBandage.renderer.enabled)
			{
				armBandage.renderer.enabled = false;
			}
			
			if(bDColor.a < 1)
				bDColor.a += .01f;
		}
		else if(bDColor.a > 0)
			bDColor.a -= .01f;
		
		if(playerEffects.Contains(StatusEffect.BLEEDING))
		{
			// Submerged means in water and not floating, which switches to the underwater emitter.
			if(_playerMovement.inWater && !_playerMovement.isFloating)
			{
				if(_bleedingParticles != null)
				{
					// Blood dispersion underwater is too much. 
					if(!_bleedingParticles.isStopped)
						_bleedingParticles.Stop(true);
				}
				
				if(_bleedingUnderWaterParticles != null)
				{
					if(_bleedingUnderWaterParticles.isStopped)
						_bleedingUnderWaterParticles.Play(true);
				}
			}
			else
			{
				if(_bleedingUnderWaterParticles != null)
				{
					if(_bleedingUnderWaterParticles.isPlaying)
						_bleedingUnderWaterParticles.Stop(true);
				}
				
				if(_bleedingParticles != null)
				{
					if(_bleedingParticles.isStopped)
						_bleedingParticles.Play(true);
				}
			}
		}
		else
		{
			if(_bleedingParticles != null)
			{
				if(!_bleedingParticles.isStopped)
					_bleedingParticles.Stop(true);
			}
			
			if(_bleedingUnderWaterParticles != null)
			{
				if(_bleedingUnderWaterParticles.isPlaying)
					_bleedingUnderWaterParticles.Stop(true);
			}
		}
		
		if(bDColor.a <= 0)
		{
			bleedingDecal.renderer.enabled = false;
		}
		else
		{
			if(bleedingDecal.renderer.enabled == false)
				bleedingDecal.renderer.enabled = true;
			
			if(bDColor.a < 1)
			{
				bleedingDecal.renderer.sharedMaterial.color = bDColor;
			}
		}
		
		// Breath particles.
		if(_breathParticles != null)
		{
			// Breath vapour shows only with HYPOTHERMIA and only out of the water, and is stopped
			// every frame otherwise.
			if(playerEffects.Contains(StatusEffect.HYPOTHERMIA) && !inWater)
				_breathParticles.Play(true);
			else
				_breathParticles.Stop(true);
		}
		
		// Broken arm bone.
		if (playerEffects.Contains(StatusEffect.BROKENBONES))
		{
			// Set every frame while the effect lasts, forcing a bent wrist pose on X and Z while
			// keeping Y.
			_brokenWristBone.localEulerAngles = new Vector3(37,
			                                                _brokenWristBone.localEulerAngles.y,
			                                                -15);
		}
	}

	// Update player health.
	private void UpdatePlayer_health()
	{
		// Check for death.
		if(_health <= 10)
			Die();
		
		// Player naturally regains _health if full.
		if(_calorieStore >= 2000.0f && _bodyFluids >= 2000.0f)
		{
			// Regeneration needs both stores at 2000 or more of 2500, that is 80%, and is dropped
			// as soon as either falls below.
			ApplyStatusEffect(StatusEffect.HEALTHREGEN);
		}
		else
		{
			RemoveStatusEffect(StatusEffect.HEALTHREGEN);
		}

		// This is the only place health is bounded, so effects and damage can leave it outside
		// 0..5000 until this runs.
		_health = Mathf.Clamp(_health, 0, _maxHealth);
	}
	
	// Update player hunger.
   	void UpdatePlayerHunger()
	{
		// Multipliers: land walking 1.2, land sprinting 1.5, floating 1.65 or 1.725, submerged
		// 2.225 or 2.525.
		calorieMultiplier  = 1.0f;
		
		if(inWater)
		{
			if(floatingOnWater)
			{
				if(extremeCalorieBurn)
				{
					calorieMultiplier = 1.15f * 1.5f; // Add a multiplier for cold water .
				}
				else
				{
					calorieMultiplier = 1.1f * 1.5f; // Add a multiplier for cold water .
				}
			}
			else
			{
				if(extremeCalorieBurn)
				{
					calorieMultiplier = 2.525f; // Add a multiplier for cold water .
				}
				else
				{
					calorieMultiplier = 2.225f; // Add a multiplier for cold water .
				}
			}
		}
		else if(extremeCalorieBurn)
		{
			calorieMultiplier = 1.5f;
		}
		else
		{
			calorieMultiplier = 1.2f;
		}
		
		// Calculation for losing each tick. Calorie Store / 24 Hours / 60 minutes X calorieMutiplier / 2.5.
		calorieBurnFactor = _maxCalorieStore / (1440/Singleton<Atmosphere>.Instance.TimeScale) / 60 * calorieMultiplier / 2.5f * 1.25f; 
		
		// With Atmosphere.TimeScale at 60, 1440/60 = 24, so the walking burn is 2500/24/60 × 1.2 /
		// 2.5 × 1.25 ≈ 1.04 per second, and a full store lasts about 40 minutes.
		if(_calorieStore > 0)
		{
			// Clamping also trims any surplus Eat added above the maximum.
			_calorieStore   = Mathf.Clamp( _calorieStore -= (Time.deltaTime*calorieBurnFactor), 0, _maxCalorieStore );
		}
		
		// Check for player starving.
		if(_calorieStore < 200.0f)
		{
			// ApplyStatusEffect deduplicates by name, so calling it every frame below 200 adds
			// STARVING only once.
			ApplyStatusEffect(StatusEffect.STARVING);
		}
		else
		{
			RemoveStatusEffect(StatusEffect.STARVING);
		}
	}

	// Update The Players Body Fluids
	void UpdatePlayerFluids()
	{
		// Repeats the hunger multiplier table and overwrites calorieMultiplier with the same
		// value.
		calorieMultiplier  = 1.0f;
		
		if(inWater)
		{
			if(floatingOnWater)
			{
				if(extremeCalorieBurn)
				{
					calorieMultiplier = 1.15f * 1.5f; // Add a multiplier for cold water .
				}
				else
				{
					calorieMultiplier = 1.1f * 1.5f; // Add a multiplier for cold water .
				}
			}
			else
			{
				if(extremeCalorieBurn)
				{
					calorieMultiplier = 2.525f; // Add a multiplier for cold water .
				}
				else
				{
					calorieMultiplier = 2.225f; // Add a multiplier for cold water .
				}
			}
		}
		else if(extremeCalorieBurn)
		{
			calorieMultiplier = 1.5f;
		}
		else
		{
			calorieMultiplier = 1.2f;
		}
		
		// Calculation for losing each tick. Calorie Store / 24 Hours / 60 minutes X calorieMutiplier / 2.5.
		calorieBurnFactor = _maxCalorieStore / (1440/Singleton<Atmosphere>.Instance.TimeScale) / 60 * calorieMultiplier / 2.5f * 0.5f;
		
		if(_bodyFluids > 0)
		{
			// Fluids use 0.5 instead of 1.25: at TimeScale 60 walking drains about 0.42 per
			// second, so 2500 lasts about 100 minutes.
			_bodyFluids = Mathf.Clamp( _bodyFluids -= (Time.deltaTime*calorieBurnFactor), 0, _maxBodyFluids );
		}
		
		// Check for player dehydration
		if(_bodyFluids < 200.0f)
		{
			ApplyStatusEffect(StatusEffect.DEHYDRATION);
		}
		else
		{
			RemoveStatusEffect(StatusEffect.DEHYDRATION);
		}
	}
	
	// Update the player's body temperature
	void UpdateTemperature(float effectTemperature)
	{
		// In water the temperature comes from the ocean at the player's height; on land it is the
		// air's apparent temperature.
		float _envTemp = inWater ? Singleton<Atmosphere>.Instance.GetOceanTemperatureForDepth(transform.position.y)
			: Singleton<Atmosphere>.Instance.ApparentTemperature;

		// Only the band above 32 and up to 45 adds ILLNESS. Because ILLNESS expires after 300
		// seconds and its timer resets on removal, staying in that band adds it again fresh.
		if (_envTemp <= 32)
		{
			// Player is now cold
		}
		else if (_envTemp <= 45)
		{
			// _health decay
			ApplyStatusEffect(StatusEffect.ILLNESS);
		}
	}

	// Update player breath.
	void UpdatePlayerBreath()
	{
		// If player is above water, regain breath.
		if(Cameras.MainTransform.position.y > Singleton<Ocean>.Instance.WaterHeight)
		{
			// Check to play drowning sound.
			if(_underWaterTime > 10.0f)
			{
				// The gasp grows with time under: over 10 up to 12 seconds light, up to 20 medium,
				// beyond that heavy.
				if(_underWaterTime < 12)
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Light);
				}
				else if(_underWaterTime < 20)
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Med);
				}
				else
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Heavy);
				}
				
				// Reset only after a gasp, so dives of 10 seconds or less leave the count in place
				// for the next dive.
				_underWaterTime = 0;
			}
			
			if(breath < maxBreath)
			{
				breath  += 1.0f*(Time.deltaTime * breathRegainSpeed);
			}
		}
		else
		{
			// Stop other audio when going under.
			if(_underWaterTime == 0)
			{
				// Runs only on a frame when the counter is still 0, the first frame under after a
				// reset.
				_playerAudioManager.StopAudio();
			}
			
			_underWaterTime += Time.deltaTime;
			
			if(breath > 0)
			{
				// Make the player run out of breath more quickly, dependent on player velocity.
				
				if(velocity > 5)
				{
					// Draining 100 breath takes 20 seconds above speed 5, about 28.6 seconds above
					// 0.2, and 50 seconds when still.
					breath -= 5.0f*(Time.deltaTime * breathDrainSpeed);
				}
				else if(velocity > .2f)
				{
					breath -= 3.5f*(Time.deltaTime * breathDrainSpeed);
				}
				else
				{
					breath -= 2.0f * (Time.deltaTime * breathDrainSpeed);
				}
			}
		}
		
		if(breath <= 0)
		{
			// DROWNING stays while breath is at 0 and is removed on the first frame any breath
			// returns.
			ApplyStatusEffect(StatusEffect.DROWNING);
		}
		else
		{
			RemoveStatusEffect(StatusEffect.DROWNING);
		}
		
		breath = Mathf.Clamp(breath, 0, maxBreath);
		
		// 0 with full lungs and 100 with none; it drives the drowning overlay and sound.
		drowningIntensity = maxBreath - breath;
	}
	#endregion
	
	#region Public Player Stat Functions
	/// <summary>
	/// attackCause is forwarded to Die so the death sequence can pick an animation for it.
	/// </summary>
	public void ApplyDamage(float damage, string attackCause = "")
	{
		// Player is invincible.
		if(Invincible)
			return;
		
		// Kill the player!
		if(_health <= 10)
		{
			// At 10 health or below a hit kills instead of subtracting.
			Die(attackCause);
			return;
		}
		else
		// Player takes damage.
		{
			// Health can go below 10 or 0 here; the next UpdatePlayer_health call or the next hit
			// triggers death.
			_health -= damage;
			
			// GUI effect.
			StartCoroutine("DamageUI");
			_cameraMovement.PlayAnimationClip("TakeDamage", true, 0.1f);
			
			// The submerged clip is used only when in water and not floating, matching the
			// drowning sound rule.
			if(inWater && !floatingOnWater)
			{
				_playerAudioManager.PlaySoundRange( _playerAudioManager.takeDamageUnderwater );
			}
			else
			{
				_playerAudioManager.PlaySoundRange( _playerAudioManager.takeDamage );
			}
		}
	}

	// Called when the player is tired.
	public void Sleep(float sleptTime)
	{
		// Sleep is given in minutes and turned into seconds. With TimeScale 60, 2000 calories,
		// multiplier 1.2 and 10 minutes: 2000/24/60 × 1.2 × 600 = 1000. The same amount is taken
		// from fluids.
		float sleepCalorieBurn = (_calorieStore / (1440/Singleton<Atmosphere>.Instance.TimeScale) / 60 * calorieMultiplier)*(sleptTime*60);
		
		_calorieStore -= sleepCalorieBurn;
		_bodyFluids -= sleepCalorieBurn;
	}
	
	#region UI
	
	// Poison effect UI.
	IEnumerator PoisonUI()
	{
		// The overlay fades from 1 at 0.06 per second, about 16.7 seconds, and hides once alpha
		// drops below 0.
		poisonTexture.enabled = true;
		poisonTexture.alpha = 1;
		while(poisonTexture.alpha >= 0)
		{	
			poisonTexture.alpha -= .06f*Time.deltaTime;
			yield return null;
		}
		poisonTexture.enabled = false;
	}

	// Damage UI effect.
	IEnumerator DamageUI()
	{
		damageTexture.enabled   = true; // red panic screen.
		// Alpha fades at 0.06 per second, so the red screen lasts about 16.7 seconds; several hits
		// start overlapping fades.
		damageTexture.alpha     = 1;
		
		// HeartBeatPanic starts a heartbeat only if none is running.
		HeartBeatPanic();
		
		while(damageTexture.alpha >= 0)
		{	
			damageTexture.alpha -= 0.06f * Time.deltaTime;
			yield return null;
		}
		damageTexture.enabled = false;
	}
	
	public void HeartBeatPanic()
	{
		// The flag is cleared only when HeartBeat finishes, so at most one heartbeat coroutine
		// runs at a time.
		if(!_heartBeatActive)
		{
			_heartBeatActive = true;
			StartCoroutine(HeartBeat());
		}
	}
	
	// Heartbeat coroutine.
	IEnumerator HeartBeat()
	{
		// Runs for 20 seconds. The gap between beats starts at 0.3 seconds and grows 0.007 per
		// beat until it reaches 0.8. Volume starts at 1 and falls 0.05 per second, reaching about
		// 0 as the loop ends.
		float heartBeatTime = 0.0f;
		float heartBeatRate = 0.3f;
		float currentRate = 0.3f;
		_playerAudioManager.sourceHeartBeat.volume = 1.0f;
		
		while(heartBeatTime < 20)
		{
			heartBeatTime += 1.0f*Time.deltaTime;
			
			currentRate += 1.0f*Time.deltaTime;
			
			if(currentRate >= heartBeatRate)
			{
				currentRate = 0;
				
				// Speed up heartbeat over time.
				if(heartBeatRate < 0.8f)
					heartBeatRate += .007f;
				
				_playerAudioManager.sourceHeartBeat.Play();
			}
			
			// fade the sound out slowly.
			_playerAudioManager.sourceHeartBeat.volume -= 0.05f*Time.deltaTime; 
			
		   	yield return null;
		}
		
		_heartBeatActive = false;
		_playerAudioManager.sourceHeartBeat.Stop();
	}
	#endregion
	
	// Player is on fire.
	public void ApplyFire(float fireDensity)
	{
		float _fireDensity = 5;
		
		if(fireDensity > _fireDensity)
		{
		}
	}

	// Player has fallen from a great height.
	public void ApplyFallDamage(float fallDistance)
	{
		// Damage is 200 per unit fallen: 10 units costs 2000 of 5000 health.
		ApplyDamage(fallDistance * 200, "Fall_damage");

		// Only falls over 5 units can break bones, with a 50% chance.
		if (Random.value > 0.5f && fallDistance > 5)
		{
			ApplyStatusEffect(StatusEffect.BROKENBONES);
		}
	}
	
	// Player has died.
	private void Die(string deathCause = "")
	{
		// Set once and not cleared in this class; the reload in TriggerDeathSequence replaces the
		// whole scene.
		if(playerDead)
			return;

		playerDead = true;
		StartCoroutine(TriggerDeathSequence(deathCause));
	}
	
	private IEnumerator TriggerDeathSequence(string deathCause)
	{
		// Adjust these for sequence time.
		float sequenceTime = 4f;
		
		// lock player and camera
		_playerMovement.IsBusy += 1;
		// IsBusy counters are raised and never lowered here, because the level reload discards
		// this state.
		_cameraMovement.IsBusy += 1;
		_cameraMovement.MouseLook.enabled = false;
		
		// Find what caused the player's death.
		string deathAnimation = "Death_";
		
		// Each matching cause sets the animation; sequenceTime is 4 in every branch. An unmatched
		// cause, such as Die() with no argument, leaves "Death_".
		if (deathCause == StatusEffect.BLEEDING.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}
		
		if (deathCause == StatusEffect.BROKENBONES.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}
		
		if (deathCause == StatusEffect.DEHYDRATION.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}
		
		if (deathCause == StatusEffect.DROWNING.effectName)
		{
			// Drowning leaves the crouch state alone, unlike the collapse causes.
			deathAnimation = "Death_Drown";
			sequenceTime = 4f;
		}
		
		if (deathCause == StatusEffect.HYPOTHERMIA.effectName)
		{

			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}

		if (deathCause == StatusEffect.ILLNESS.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}

		if (deathCause == StatusEffect.POISON.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}
		
		if (deathCause == StatusEffect.STARVING.effectName)
		{
			deathAnimation = "Death_Collapse";
			_playerMovement.crouched = false;
			sequenceTime = 4f;
		}
		
		// "Shark", "Shark_nip" and "Fall_damage" are causes passed as strings to ApplyDamage, not
		// status effect names.
		if (deathCause == "Shark")
		{
			deathAnimation = "Death_Collapse";
			sequenceTime = 4f;
		}
		
		if (deathCause == "Shark_nip")
		{
			deathAnimation = "Death_Shark_Nip";
			sequenceTime = 4f;
		}

		if (deathCause == "Fall_damage")
		{
			deathAnimation = "Death_Collapse";
			sequenceTime = 4f;
		}
		
		// Stare at death!
		_cameraMovement.LookAtPosition( Vector3.up * 100, 10, 4);

		// Trigger sequence;
		Singleton<Fader>.Instance.FadeOut(sequenceTime * .9f);

		// Play animation.
		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation(deathAnimation, 10, 1));
		
		// Wait for the scene to end.
		yield return new WaitForSeconds(sequenceTime);
		
		// Wait for the scene to fade out before resetting the level.
		yield return new WaitForSeconds(1);

		// The fade takes 3.6 seconds, then 4 + 1 seconds pass before scene index 0 in the build
		// list loads.
		Application.LoadLevel(0);
	}

	/// <summary>
	/// vomitChance is a percentage; calorieGain and fluidGain are raw amounts before the ×2.5
	/// scaling below.
	/// </summary>
	public void Eat(int calorieGain, float fluidGain = 0, float vomitChance = 0)
	{
		// Illness raises the odds by half, for example 20 becomes 30.
		if(playerEffects.Contains(StatusEffect.ILLNESS))
			vomitChance *= 1.5f;
		
		_statsManager.statCalories += calorieGain;
		_statsManager.statHydration += fluidGain;
		
		// Each unit eaten adds 2.5 to the store: 400 calories adds 1000. The next hunger update
		// clamps any excess.
		_calorieStore += calorieGain * 2.5f;
		_bodyFluids += fluidGain * 2.5f;
		
		// Draws 0..99, so chance 0 never vomits and 100 or more always does.
		int chance = Random.Range(0,100);
		if(chance < vomitChance)
		{
			// The loss is 75% of the raw gain, so eating 400 and vomiting removes 300 of the 1000
			// added. The delay is a random 1.5 to 5 seconds.
			StartCoroutine(Vomit((int)(calorieGain*.75f), fluidGain*.75f, Random.Range(1.5f, 5)));
		}
	}
	
	IEnumerator Vomit(int calorieLoss, float fluidLoss, float vomitWaitTime)
	{
		// Counted as soon as vomiting is scheduled, before the delay.
		_statsManager.statVomit++;
		
		yield return new WaitForSeconds(vomitWaitTime);
		
		// Movement stays busy for a second wait equal to the first; the decrement at the end
		// balances this increment.
		_playerMovement.IsBusy += 1;
		
		_calorieStore -= calorieLoss;
		_bodyFluids -= fluidLoss;

		_cameraMovement.PlayAnimationClip("Vomit", true, 0.1f);
		
		_playerAudioManager.PlaySoundRange( _playerAudioManager.vomit );
		StartCoroutine("PoisonUI");

		_vomitParticles.time = 0;
		_vomitParticles.Play(true);

		yield return new WaitForSeconds(vomitWaitTime);
		_vomitParticles.Stop(true);

		_playerMovement.IsBusy -= 1;
	}

	public void ApplyStatusEffect(PlayerEffect pE)
	{
		// Check that the player already has the effect.
		int indEF = playerEffects.FindIndex(o => o.effectName == pE.effectName);
		
		if(indEF == -1)
		{
			playerEffects.Add(pE);
			
			if(pE == StatusEffect.BROKENBONES)
			{
				_playerAudioManager.PlaySound( _playerAudioManager.brokenWrist );
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I think i broke something...", "FFE400"), 7);
			}
			if(pE == StatusEffect.POISON)
			{
				StartCoroutine("PoisonUI");
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I feel strange...", "FFE400"), 7);
			}
			if(pE == StatusEffect.ILLNESS)
			{
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I feel ill...", "FFE400"), 7);
			}
			if(pE == StatusEffect.HYPOTHERMIA)
			{
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("So cold...", "FFE400"), 7);
			}
			if(pE == StatusEffect.DEHYDRATION)
			{
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I need to find water", "FFE400"), 7);
			}
			if(pE == StatusEffect.STARVING)
			{
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I have to eat something.. so weak", "FFE400"), 7);
			}
			if(pE == StatusEffect.BLEEDING)
			{
				Singleton<NotificationSystem>.Instance.NewNotification(NGUITools.FormatColor("I better patch myself up", "FFE400"), 7);
			}
		}
		else
		{
			// Applying poison again while poisoned restarts the overlay, which can overlap the
			// fade already running.
			if(pE == StatusEffect.POISON)
				StartCoroutine("PoisonUI");
		}
	}
	
	// Remove effect.
	public bool RemoveStatusEffect(PlayerEffect pE)
	{
		int indEF = playerEffects.FindIndex(o => o.effectName == pE.effectName);
		
		if(indEF != -1)
		{
			// The name lookup decides the return value, while List.Remove takes out the first
			// entry equal to pE.
			playerEffects.Remove(pE);
			return true;
		}
		
		return false;
	}
	
	public bool RemoveStatusEffect(string _effectName)
	{	
		int indEF = playerEffects.FindIndex(o => o.effectName == _effectName);
		
		if(indEF != -1)
		{
			// Removes exactly the entry the name lookup found.
			playerEffects.Remove(playerEffects[indEF]);
			return true;
		}
		
		return false;
	}
	#endregion

	#region ISaveable
	
	#region Private Variables
	/// <summary>
	/// Guards Die so only the first death starts the sequence.
	/// </summary>
	private bool playerDead = false;
	#endregion

	public JObject Save()
	{
		JObject data = new JObject();
		
		data.AddField( "player_health",       JSerializer.Serialize( _health          ) );
		data.AddField( "playerCalorie",      JSerializer.Serialize( _calorieStore    ) );
		data.AddField( "playerBodyfluid",    JSerializer.Serialize( _bodyFluids      ) );
		data.AddField( "playerBreath",       JSerializer.Serialize( breath           ) );
		data.AddField( "playerBodytemp",     JSerializer.Serialize( bodyTemperature  ) );
		
		JObject pEff = new JObject();
		int i = 0;
		foreach(PlayerEffect pe in playerEffects)
		{
			JObject save = SavingUtilities.Save(pe);
			
			// Keys are "[0]PlayerEffect", "[1]PlayerEffect" and so on; Load walks the children in
			// order and does not read these keys.
			pEff.AddField("[" + i + "]" + "PlayerEffect", save);
			
			i ++;
		}
		
		// Health, calories, fluids, breath and temperature are stored, but environment temperature
		// and drowning timers are not.
		data.AddField("PlayerEffects", pEff);
		
		return data;
	}

	public void Load(JObject data)
	{	
		// Type 0 is treated as empty data, and nothing is loaded.
		if (data != null && data.Type != 0)
		{
			var _player_health 		= data.GetField("player_health").GetValue<float>();
				_health 			= _player_health;
			
			var _playerCalorie 	= data.GetField("playerCalorie").GetValue<float>();
			    _calorieStore 		= _playerCalorie;
			
			var _playerBodyfluid 	= data.GetField("playerBodyfluid").GetValue<float>();
			    _bodyFluids 		= _playerBodyfluid;
			
			var _playerBreath 	= data.GetField("playerBreath").GetValue<float>();
			    breath 			= _playerBreath;
			
			var _playerBodyTemp 	= data.GetField("playerBodytemp").GetValue<float>();
			    bodyTemperature 	= _playerBodyTemp;
			
			JObject pEffData = data.GetField("PlayerEffects");
			
			if(pEffData != null && !pEffData.IsNull() && pEffData.Children.Count > 0)
			{
				foreach(JObject childData in pEffData.Children)
				{
					PlayerEffect pEff = new PlayerEffect();
					// Only the names below are restored, as the shared constants, so a saved
					// curEffectTime is discarded. health_Regeneration is not restored;
					// UpdatePlayer_health adds it back when both stores allow.
					if(SavingUtilities.Load(pEff, childData))
					{
						// Assign the correct effect for the loaded stat.
						
						if(pEff.effectName == "Bleeding")
							playerEffects.Add(StatusEffect.BLEEDING);
						
						if(pEff.effectName == "Starving")
							playerEffects.Add(StatusEffect.STARVING);
						
						if(pEff.effectName == "Dehydration")
							playerEffects.Add(StatusEffect.DEHYDRATION);
						
						if(pEff.effectName == "Broken_Bones")
							playerEffects.Add(StatusEffect.BROKENBONES);
						
						if(pEff.effectName == "Illness")
							playerEffects.Add(StatusEffect.ILLNESS);
						
						if(pEff.effectName == "Hypothermia")
							playerEffects.Add(StatusEffect.HYPOTHERMIA);
						
						if(pEff.effectName == "Poison")
							playerEffects.Add(StatusEffect.POISON);
						
						if(pEff.effectName == "Drowning")
							playerEffects.Add(StatusEffect.DROWNING);
					}
					else
					{
						Debug.LogError("PlayerStatistics::Load(): Error loading effect.", this);
					}
				}
			}
			
			Debug.Log("PlayerStatistics::Load(): Loaded.");
		}
		else
		{
			Debug.LogError("PlayerStatistics::Load(): Save Data was null or empty.");
		}
	}
	
	#endregion
}
