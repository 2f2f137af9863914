/*
 * Drives one weather event. Fog, audio sources, particle systems, shader fades and illuminary
 * colors ramp in over the build time, hold for the duration, then ramp back over the dissipate
 * time. StartEvent runs StartEvent_Sequence, prepared by InitializeEvent, which ends by calling
 * StopEvent; StopEvent_Sequence fades everything out and deactivates the GameObject. The _fading
 * flag sets the direction each Update step moves in, and per-second rates are worked out up front
 * so each value reaches its target as its phase ends. The Get color methods let other code blend
 * these colors in by the current fade.
 */
using UnityEngine;
using System.Collections;

public class WeatherEvent : MonoBehaviour
{
	#region Variables

	#region STATE
	private float						_startTime;
	#endregion

	#region PROBABILITY DATA
	[SerializeField]
	[HideInInspector]
	private int							_percentage;

	[SerializeField]
	[HideInInspector]
	private float						_buildTime;

	[SerializeField]
	[HideInInspector]
	private float						_duration;

	[SerializeField]
	[HideInInspector]
	private float						_dissipateTime;

	[SerializeField]
	[HideInInspector]
	private float						_temperature;

	[SerializeField]
	[HideInInspector]
	private float						_humidity;

	private float						_normalizedElapsed;
	private float						_normalizedBuildTime;
	private float						_normalizedDissipateTime;
	private float						_normalizedBuildRate;
	private float						_normalizedDissipateRate;
	/// <summary>
	/// True from InitializeEvent until CeaseEvent. The Update methods and the color getters use it
	/// to choose build or dissipate values and directions.
	/// </summary>
	private bool						_fading;
	#endregion

	#region FOG DATA
	[SerializeField]
	[HideInInspector]
	private BravaNiaAtmosphericSphericalFogVolume	_fog;

	/// <summary>
	/// This and _fogHeight are the fog values at full build. The fog's own OriginalVisibility and
	/// OriginalHeight are the clear-weather ends.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float						_fogVisibility;

	[SerializeField]
	[HideInInspector]
	private float						_fogHeight				= 80.0f;

	private float						_fogHeightRate;
	private float						_fogVisibilityRate;

	[SerializeField]
	[HideInInspector]
	private bool						_affectSpecular;
	#endregion
	
	#region PARTICLE DATA
	[SerializeField]
	private Particles[]					_particles;
	#endregion

	#region AUDIO DATA
	[SerializeField]
	private Audio[]						_audio;

	[SerializeField]
	private AudioLowPassFilter[]		_audioEffects;
	#endregion

	#region ILLUMINARY DATA
	[SerializeField]
	[HideInInspector]
	private bool						_affectIlluminaries;

	[SerializeField]
	[HideInInspector]
	private Gradient					_sunColorGradient;

	private Color						_sunColor;

	[SerializeField]
	[HideInInspector]
	private Gradient					_moonColorGradient;

	private Color						_moonColor;

	[SerializeField]
	[HideInInspector]
	private Gradient					_ambientSkyColorGradient;

	private Color						_ambientSkyColor;

	[SerializeField]
	[HideInInspector]
	private Gradient					_ambientGroundColorGradient;

	private Color						_ambientGroundColor;
	
	/// <summary>
	/// At full build _SkyFade equals this value and _StormFade equals _affectFogPercent, so 0.5
	/// gives a half-strength sky fade.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	[Range(0,1)]
	private float						_affectSkyPercent;

	[SerializeField]
	[HideInInspector]
	[Range(0,1)]
	private float						_affectFogPercent;

	[SerializeField]
	[HideInInspector]
	private bool						_inscattering;
	#endregion
	
	private Atmosphere					_atmosphere;
	private AtmosphereStorm				_atmosphereStorm;
	
	#region Properties
	public float StartTime 						{ get { return _startTime; } set { _startTime = value; } }
	public int Percentage 						{ get { return _percentage; } }
	public float BuildTime 						{ get { return _buildTime; } }
	public float Duration 						{ get { return _duration; } }
	public float DissipateTime 					{ get { return _dissipateTime; } }
	public float Temperature 					{ get { return _temperature; } }
	/// <summary>
	/// Converts Fahrenheit to Celsius, with 0.555555 being about 5/9. For example, 50 gives 10.
	/// </summary>
	public float TemperatureC					{ get { return ( _temperature - 32.0f ) * 0.555555f; } }
	public float Humidity 						{ get { return _humidity; } }
	public BravaNiaAtmosphericSphericalFogVolume Fog { get { return _fog; } }
	public float FogVisibility 					{ get { return _fogVisibility; } }
	public float FogHeight						{ get { return _fogHeight; } set { _fogHeight = value; } }
	public bool AffectSpecular 					{ get { return _affectSpecular; } }
	public bool AffectIlluminaries 				{ get { return _affectIlluminaries; } }
	public float AffectSkyPercent 				{ get { return _affectSkyPercent; } }
	public float AffectFogPercent 				{ get { return _affectFogPercent; } }
	public bool Inscattering					{ get { return _inscattering; } }
	#endregion
	#endregion

	#region MONO
	void Awake()
	{
		_atmosphere 					= Singleton<Atmosphere>.Instance;
		_atmosphereStorm 				= Singleton<AtmosphereStorm>.Instance;

		// Awake runs once per instance, so these times are divided by TimeScale only once, even
		// when the event is deactivated and later restarted. The coroutines then measure them
		// against summed Time.deltaTime.
		_buildTime 						= _buildTime / _atmosphere.TimeScale;
		_duration 						= _duration / _atmosphere.TimeScale;
		_dissipateTime 					= _dissipateTime / _atmosphere.TimeScale;
	}

	void Start()
	{
		// Subscribes only when there are filters to switch. OnDestroy uses the same test, so
		// adding and removing stay paired.
		if ( _audioEffects.Length > 0 && Singleton<Cameras>.Instance )
		{
			Singleton<Cameras>.Instance.CameraEvent += ToggleAudio;
		}
	}

	void OnDestroy()
	{
		if ( _audioEffects.Length > 0 && Singleton<Cameras>.Instance )
		{
			Singleton<Cameras>.Instance.CameraEvent -= ToggleAudio;
		}
	}

	private void ToggleAudio( bool underwater )	
	{
		for ( int i = 0; i < _audioEffects.Length; ++i )
		{
			// The filters are on only while the camera is underwater.
			_audioEffects[i].enabled = underwater;
		}
	}
	#endregion

	#region METHODS

		#region STATE
			#region EVENT START / STOP
			public void StartEvent()
			{
				// Unity cannot start a coroutine on an inactive GameObject, and StopEvent_Sequence
				// leaves the object inactive, so it is switched on first.
				if ( !gameObject.activeSelf )
				{
					gameObject.SetActive( true );
				}
				
				// Stops any stop sequence still running, so two sequences never drive the same
				// values at once.
				StopAllCoroutines();
				StartCoroutine( StartEvent_Sequence() );
			}

			public void StopEvent()
			{
				// Also reached from the end of StartEvent_Sequence, where this stops that sequence
				// before the fade-out begins.
				StopAllCoroutines();
				StartCoroutine( StopEvent_Sequence() );
			}

			private IEnumerator StartEvent_Sequence()
			{
				InitializeEvent();

				float 				elapsed 				= 0.0f;

				while ( elapsed < _buildTime + _duration )
				{
					elapsed 								= elapsed + Time.deltaTime;
					_normalizedElapsed						= Mathf.Clamp01( elapsed / ( _buildTime + _duration ) );
					// Rises from 0 to 1 over _buildTime, then stays at 1 for the duration. With a
					// build of 10 and a duration of 20, it is 0.5 at elapsed 5 and 1 from 10 to
					// 30.
					_normalizedBuildTime 					= Mathf.Clamp01( elapsed / _buildTime );

					UpdateFog();
					UpdateAudio();
					UpdateColors();
					UpdateParticles();
					UpdateIlluminaries();

					Shader.SetGlobalFloat( "_SkyFade", _normalizedBuildTime * _affectSkyPercent );
					Shader.SetGlobalFloat( "_StormFade", _normalizedBuildTime * _affectFogPercent );
					yield return null;
				}

				StopEvent();
			}

			private IEnumerator StopEvent_Sequence()
			{
				// Must run first. It captures the fade reached so far, so stopping mid-build fades
				// out from that partial value instead of from 1.
				CeaseEvent();
				
				float 				elapsed 				= 0.0f;

				while ( elapsed < _dissipateTime )
				{
					elapsed 								= elapsed + Time.deltaTime;
					// Counts down from the reached fade value at that value/_dissipateTime per
					// second, so it reaches 0 as elapsed reaches _dissipateTime.
					_normalizedDissipateTime				= _normalizedDissipateTime - _normalizedDissipateRate * Time.deltaTime;
					_normalizedDissipateTime				= Mathf.Clamp01( _normalizedDissipateTime );

					UpdateFog();
					UpdateAudio();
					UpdateColors();
					UpdateParticles();
					UpdateIlluminaries();

					Shader.SetGlobalFloat( "_SkyFade", _normalizedDissipateTime * _affectSkyPercent );
					Shader.SetGlobalFloat( "_StormFade", _normalizedDissipateTime * _affectFogPercent );
					yield return null;
				}
				
				// After the fade, the sources and particle objects are switched off and the storm
				// slot and fog storm state are cleared. Deactivating the object then ends this
				// coroutine.
				DisableAudio();
				DisableParticles();

				ResetWeatherEvent();
				gameObject.SetActive( false );
			}
			#endregion

			#region SWITCHES
			private void InitializeEvent()
			{
				_normalizedBuildTime					= 0.0f;
				_normalizedBuildRate 					= GetBuildRatio( 1.0f );

				SetWeatherEvent();
				InitializeFog();
				InitializeAudio();
				InitializeParticles();
				InitializeIlluminaries();

				Shader.SetGlobalFloat( "_Inscattering", _inscattering ? 1 : 0 );
				// Set last, so the next Update steps move toward the storm values.
				_fading 								= true;
			}

			private void CeaseEvent()
			{
				// Read before _fading is cleared, so GetNormalizedFadeValue still returns build
				// progress. The rate takes that value to 0 over the dissipate time; 0.6 over 3
				// gives 0.2 per second.
				_normalizedDissipateTime				= GetNormalizedFadeValue();
				_normalizedDissipateRate				= GetDissipateRatio( _normalizedDissipateTime );
				
				CeaseFog();
				CeaseAudio();
				CeaseParticles();
				CeaseIlluminaries();
	
				_fading 								= false;
			}
			#endregion

			#region INITIALIZE
			private void InitializeFog()
			{
				if ( !_fog )
				{
					return;
				}

				// Rates are magnitudes over the build time. An original visibility of 100 and a
				// storm visibility of 40 with a build time of 10 gives 6 per second.
				_fogVisibilityRate						= GetBuildRatio( _fog.OriginalVisibility - _fogVisibility );
				_fogHeightRate 							= GetBuildRatio( _fog.OriginalHeight - _fogHeight );

				_fog.SetStorm( true );
			}

			private void InitializeAudio()
			{
				if ( _audio.Length <= 0 )
				{
					return;
				}

				for ( int i = 0; i < _audio.Length; ++i )
				{
					_audio[i].AudioSource.gameObject.SetActive( true );
					_audio[i].AudioSource.Play();

					// The original volume is read only on the first run. A later run would find
					// the source faded to 0 by the previous dissipate, so the stored value is
					// reused.
					if ( !_audio[i].Initialized )
					{
						_audio[i].OriginalVolume 			= _audio[i].AudioSource.volume;
					}
					_audio[i].VolumeRate 					= GetBuildRatio( _audio[i].OriginalVolume );
					
					// Starts silent and rises at VolumeRate, reaching OriginalVolume at the end of
					// the build time.
					_audio[i].AudioSource.volume 			= 0.0f;

					_audio[i].Initialized					= true;
				}
			}

			private void InitializeParticles()
			{
				if ( _particles.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _particles.Length; ++i )
				{
					_particles[i].ParticleSystem.gameObject.SetActive( true );
					_particles[i].ParticleSystem.Play();

					if ( !_particles[i].Initialized )
					{
						// Captures emission once, for the same reason InitializeAudio captures
						// volume once.
						_particles[i].OriginalEmission 			= _particles[i].ParticleSystem.emissionRate;
					}
					_particles[i].EmissionRate 					= GetBuildRatio( _particles[i].OriginalEmission );

					_particles[i].ParticleSystem.emissionRate 	= 0.0f;

					_particles[i].Initialized					= true;
				}			
			}

			private void InitializeIlluminaries()
			{
				if ( !_affectIlluminaries )
				{
					return;
				}
			}
			#endregion

			#region UPDATE
			private void UpdateFog()
			{
				if ( !_fog )
				{
					return;
				}

				// While fading, visibility falls and height rises at their rates, and during
				// dissipate they move back. Clamping between the storm value and the original
				// stops overshoot on the last frame.
				_fog.Visibility 				-= ( _fading ? _fogVisibilityRate : -_fogVisibilityRate ) * Time.deltaTime;
				_fog.Visibility 				= Mathf.Clamp( _fog.Visibility, 
															   Mathf.Min( _fogVisibility, _fog.OriginalVisibility ), 
															   Mathf.Max( _fogVisibility, _fog.OriginalVisibility ) );
				
				_fog.Height 					+= ( _fading ? _fogHeightRate : -_fogHeightRate ) * Time.deltaTime;
				_fog.Height 					= Mathf.Clamp( _fog.Height,
															   Mathf.Min( _fogHeight, _fog.OriginalHeight ),
															   Mathf.Max( _fogHeight, _fog.OriginalHeight ) );
			}

			private void UpdateAudio()
			{
				if ( _audio.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _audio.Length; ++i )
				{
					// Volume climbs while fading and falls while dissipating, clamped to 0 to
					// OriginalVolume.
					_audio[i].AudioSource.volume 					+= ( _fading ? _audio[i].VolumeRate : -_audio[i].VolumeRate ) * Time.deltaTime;
					_audio[i].AudioSource.volume 					= Mathf.Clamp( _audio[i].AudioSource.volume, 0.0f, _audio[i].OriginalVolume );
				}
			}

			private void UpdateColors()
			{
				// TimeOfDay 0 to 24 maps to a gradient position of 0 to 1, so hour 18 samples at
				// 0.75.
				float					day	 					= ( 1 / 24.0f ) * _atmosphere.TimeOfDay;
				_sunColor 										= _sunColorGradient.Evaluate( day );
				_moonColor 										= _moonColorGradient.Evaluate( day );
				_ambientSkyColor 								= _ambientSkyColorGradient.Evaluate( day );
				_ambientGroundColor 							= _ambientGroundColorGradient.Evaluate( day );
			}

			private void UpdateParticles()
			{
				if ( _particles.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _particles.Length; ++i )
				{
					_particles[i].ParticleSystem.emissionRate 		+= ( _fading ? _particles[i].EmissionRate : -_particles[i].EmissionRate ) * Time.deltaTime;
					_particles[i].ParticleSystem.emissionRate 		= Mathf.Clamp( _particles[i].ParticleSystem.emissionRate, 0.0f, _particles[i].OriginalEmission );
				}
			}

			private void UpdateIlluminaries()
			{
				if ( !_affectIlluminaries )
				{
					return;
				}
			}
			#endregion

			#region CEASE
			private void CeaseFog()
			{
				if ( !_fog )
				{
					return;
				}

				// Rates come from the distance left back to the original, so each value arrives as
				// _dissipateTime ends. Visibility at 70, with an original of 100 and a dissipate
				// time of 5, returns at 6 per second.
				_fogVisibilityRate									= GetDissipateRatio( _fog.OriginalVisibility - _fog.Visibility );
				_fogHeightRate 										= GetDissipateRatio( _fog.OriginalHeight - _fog.Height );
			}

			private void CeaseAudio()
			{
				if ( _audio.Length == 0 )
				{
					return;
				}
				
				for ( int i = 0; i < _audio.Length; ++i )
				{
					// The current volume divided by the dissipate time reaches silence exactly at
					// the end; 0.6 over 3 gives 0.2 per second.
					_audio[i].VolumeRate 							= GetDissipateRatio( _audio[i].AudioSource.volume );
				}
			}

			private void CeaseParticles()
			{
				if ( _particles.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _particles.Length; ++i ) 
				{
					// Emission drains the same way, from its current rate to 0 over the dissipate
					// time.
					_particles[i].EmissionRate 			= GetDissipateRatio( _particles[i].ParticleSystem.emissionRate );
				}			
			}

			private void CeaseIlluminaries()
			{
				if ( !_affectIlluminaries )
				{
					return;
				}
			}
			#endregion

			#region DISABLE
			private void DisableAudio()
			{
				if ( _audio.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _audio.Length; ++i )
				{
					_audio[i].AudioSource.gameObject.SetActive( false );
				}
			}

			private void DisableParticles()
			{
				if ( _particles.Length == 0 )
				{
					return;
				}

				for ( int i = 0; i < _particles.Length; ++i ) 
				{
					_particles[i].ParticleSystem.gameObject.SetActive( false );
				}
			}
			#endregion

			#region RESETS
			private void SetWeatherEvent()
			{
				if ( _atmosphereStorm )
				{
					_atmosphereStorm.CurrentWeatherEvent 	= this;
				}
			}

			private void ResetWeatherEvent()
			{
				if ( _atmosphereStorm )
				{
					// Clearing the slot lets AtmosphereStorm roll a new event on a later day.
					_atmosphereStorm.CurrentWeatherEvent 	= null;
				}
				
				if ( _fog )
				{
					_fog.SetStorm( false );
				}
								
				// Sets _Inscattering back to 1, whatever InitializeEvent set it to.
				Shader.SetGlobalFloat( "_Inscattering", 1.0f );
			}
			#endregion
		#endregion

		#region HELPERS
		private float GetBuildRatio( float value )
		{
			// Abs makes each rate a magnitude, and the Update methods take the direction from
			// _fading.
			return Mathf.Abs( value / _buildTime );
		}

		private float GetDissipateRatio( float value )
		{
			return Mathf.Abs( value / _dissipateTime );
		}
		#endregion

		#region PUBLIC
		public float GetNormalizedFadeValue()
		{
			// The 0 to 1 strength of the event now: build progress while fading, then the falling
			// dissipate value.
			return _fading ? _normalizedBuildTime : _normalizedDissipateTime;
		}

		public Color GetSunColor( Color sunColor )
		{
			if ( !_affectIlluminaries )
			{
				return sunColor;
			}

			// Blends the caller's color toward the storm gradient color by the fade. The color is
			// returned unchanged when illuminaries are not affected.
			return Color.Lerp( sunColor, _sunColor, _fading ? _normalizedBuildTime : _normalizedDissipateTime );
		}

		public Color GetMoonColor( Color moonColor )
		{
			if ( !_affectIlluminaries )
			{
				return moonColor;
			}

			return Color.Lerp( moonColor, _moonColor, _fading ? _normalizedBuildTime : _normalizedDissipateTime );
		}

		public Color GetAmbientSkyColor( )
		{
			// Returned without blending, unlike the other getters.
			return _ambientSkyColor;
		}

		public Color GetAmbientGroundColor( Color groundColor )
		{
			// Blended by the fade even when _affectIlluminaries is false.
			return Color.Lerp( groundColor, _ambientGroundColor, _fading ? _normalizedBuildTime : _normalizedDissipateTime );
		}
		#endregion
	
	#endregion
	
	#region NESTED
	/// <summary>
	/// Per-entry state. OriginalEmission is captured once, EmissionRate is the per-second change
	/// for the current phase, and Initialized marks that the capture is done.
	/// </summary>
	[System.Serializable]
	public class Particles
	{
		#region VARIABLES
		[SerializeField]
		private ParticleSystem			_particleSystem;
		
		private float					_originalEmission;
		private float					_emissionRate;
		private bool					_initialized;
		#endregion

		#region PROPERTIES
		public ParticleSystem ParticleSystem { get { return _particleSystem; } }
		public float OriginalEmission { get { return _originalEmission; } set { _originalEmission = value; } }
		public float EmissionRate { get { return _emissionRate; } set { _emissionRate = value; } }
		public bool Initialized { get { return _initialized; } set { _initialized = value; } }
		#endregion
	}

	/// <summary>
	/// The audio counterpart of Particles, holding the source's captured volume and its per-second
	/// change.
	/// </summary>
	[System.Serializable]
	public class Audio
	{
		#region VARIABLES
		[SerializeField]
		private AudioSource				_audioSource;

		private float					_originalVolume;
		private float					_volumeRate;
		private bool					_initialized;
		#endregion

		#region PROPERTIES
		public AudioSource AudioSource { get { return _audioSource; } }
		public float OriginalVolume { get { return _originalVolume; } set { _originalVolume = value; } }
		public float VolumeRate { get { return _volumeRate; } set { _volumeRate = value; } }
		public bool Initialized { get { return _initialized; } set { _initialized = value; } }
		#endregion
	}
	#endregion
}
