/*
 * Drives the player's wrist watch. Every frame, Update copies health, hunger and water percentages
 * from PlayerStatistics and runs a timer that plays warning beeps as they fall. Show fills the
 * watch screen with those values plus temperature, time, date and a weather icon, lets the UseItem
 * key cycle between two screen modes, and renders the watch camera. Hide clears the open state.
 * Start must run before Show, because it caches the Atmosphere and PlayerStatistics singletons
 * that Show and Update read. It also subscribes the backlight to the Atmosphere sunset event, and
 * OnDestroy removes that subscription.
 */
using System;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class PlayerWatch : Singleton<PlayerWatch>
{
	private bool _isOpen;
	
	[SerializeField]
	private WatchCamera _watchScreenCamera;
	[SerializeField]
	private GameObject _watchMode1, _watchMode2;
	[SerializeField]
	private Renderer _watchScreenRenderer, _watchRenderer;
	
	[SerializeField]
	private AudioClip _beep, _beeping;
	
	[SerializeField]
	private UIPanel _watchUIPanel;
	
	[SerializeField]
	private UISlider _healthBar, _hungerBar, _waterBar;
	
	[SerializeField]
	private UISprite _dayNightUISprite;
	
	[SerializeField]
	private UILabel _clockLabel, _dateLabel, _temperatureLabel, _daysLabel;
	
	private PlayerStatistics _playerStats;
	private Atmosphere _atmosphere;
	private AudioSource _audioSource;
	
	public const string RAIN_ICON = "RAIN_ICON";
	public const string SUN_ICON = "SUN_ICON";
	public const string MOON_ICON = "MOON_ICON";

	/// <summary>
	/// Index of the active screen mode. It only takes the values 0 and 1.
	/// </summary>
	private int _currentMode;
	private float _emission;
	private bool _backlit;
	[SerializeField, Range(0.01f, 100)]
	private float _glow = 3;
	[SerializeField, Range(0, 1)]
	private float _volume = 0.3f;

	/// <summary>
	/// Set by Show. The next due warning check then only silences audio and postpones checks by 90
	/// seconds.
	/// </summary>
	private bool _delayed;
	/// <summary>
	/// Makes Show refresh the UI panel once per opening. Hide clears it.
	/// </summary>
	private bool _render;

	private float _healthPercent = 1f;
	private float _hungerPercent = 1f;
	private float _waterPercent = 1f;
	
	private bool _canNotifyHealth = true;
	private bool _canNotifyHunger = true;
	private bool _canNotifyWater = true;
	private bool _celsius;

	/// <summary>
	/// CheckWarning adds frame time to _timer and acts only once it reaches _time. Starting both at
	/// 0 makes the first frame run a check.
	/// </summary>
	private float _timer = 0;
	private float _time = 0;

	private float _healthNotifyResetValue;
	private float _hungerNotifyResetValue;
	private float _waterNotifyResetValue;

	public bool IsOpen { get { return this._isOpen; } set { this._isOpen = value; } }

	void Start ()
	{
		_playerStats = Singleton<PlayerStatistics>.Instance;
		_atmosphere = Singleton<Atmosphere>.Instance;
		_audioSource = GetComponent<AudioSource>();
		
		// The watch screen material displays the watch camera's target texture. Because this is
		// the shared material, every renderer using it shows that texture.
		_watchScreenRenderer.sharedMaterial.mainTexture = _watchScreenCamera.Target;
		
		NGUITools.SetActive(_watchMode1, true);
		NGUITools.SetActive(_watchMode2, false);
		
		LoadOptions();
		
		Singleton<Atmosphere>.Instance.SunsetEvent += ToggleBacklight;
	}

	public void LoadOptions()
	{
		// Load temperature settings
		_celsius = Options.GeneralSettings.Temperature == Temperature.CELSIUS;
		Debug.Log("PlayerWatch:: Loaded temperature unit settings");
	}

	void OnDestroy()
	{
		// The Unity null check skips unsubscribing when the Atmosphere singleton is already gone
		// or destroyed.
		if (Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent -= ToggleBacklight;
		}
	}
	
	void Update ()
	{
		_healthPercent = _playerStats.healthPercent;
		_hungerPercent = _playerStats.calorieStorePercent;
		_waterPercent = _playerStats.bodyFluidsPercent;

		CheckWarning();
	}

	public void Show()
	{
		_isOpen = true; // Watch is now active
		Singleton<PlayerInventory>.Instance.IsBusy = true;
		
		_delayed = true; // Suppress warnings while the watch is open.
		
		_healthBar.value = _healthPercent;
		_hungerBar.value = _hungerPercent;
		_waterBar.value = _waterPercent;
		
		float temperature = Singleton<PlayerMovement>.Instance.inWater ? _atmosphere.GetOceanTemperatureForDepth(Singleton<PlayerMovement>.Instance.transform.position.y) : _atmosphere.Temperature;
		// 0.555555 approximates 5/9. For example, 77 F gives (77 - 32) * 0.555555 = 24.999975,
		// which formats as " 25.0C".
		temperature = _celsius ? (temperature - 32) * 0.555555f : temperature; // Convert Fahrenheit to centigrade.
		_temperatureLabel.text = temperature.ToString("F1").PadLeft(5, ' ') + (_celsius ? "C" : "F");
		
		_clockLabel.text = _atmosphere.GetTimeOfDay();
		_dateLabel.text = _atmosphere.GetDate();
		_daysLabel.text = _atmosphere.DaysElapsed + " DAYS SURVIVED";
		
		// An active weather event takes precedence over the day/night icon.
		_dayNightUISprite.spriteName = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent != null ? RAIN_ICON : _atmosphere.DayTime ? SUN_ICON : MOON_ICON;
		
		if (CInput.GetKeyDown("UseItem"))
		{
			SwitchWatchMode();
		}
		
		if (!_render)
		{
			_render = true;
			_watchUIPanel.Refresh();
		}
		
		_watchScreenCamera.Render();
	}

	public void Hide()
	{
		if (_isOpen)
		{
			_isOpen = false; // Watch is now inactive
			_render = false;
			Singleton<PlayerInventory>.Instance.IsBusy = false;
		}
	}

	void ToggleBacklight()
	{
		for (int i = 0; i < _watchRenderer.sharedMaterials.Length; i++)
		{
			// Daytime sets the multiplier to 0, and night uses _glow. The change applies to the
			// shared materials, so it affects every renderer that uses them.
			_watchRenderer.sharedMaterials[i].SetFloat("_Multiplier", Singleton<Atmosphere>.Instance.DayTime ? 0f : _glow);
		}
	}

	void CheckWarning()
	{
		_timer += Time.deltaTime;
		if (_timer < _time)
		{
			return;
		}
		if (_delayed)
		{
			_delayed = false;
			
			_audioSource.Stop();
			
			_timer = 0;
			_time = 90;
			
			return;
		}
		// Bands are tested from most to least severe, so only the lowest stat decides. For
		// example, hunger at 0.08 with the others healthy skips the first band, plays one beep,
		// and schedules the next check 10 seconds later.
		if (_healthPercent < 0.04f || _hungerPercent < 0.04f || _waterPercent < 0.04f)
		{
			_audioSource.clip = _beeping;
			_audioSource.loop = true;
			_audioSource.volume = _volume;
			// The looping clip restarts on every 1-second check while any stat stays below 0.04. A
			// later check in a higher band stops it.
			_audioSource.Play();

			_timer = 0;
			_time = 1;
		}
		else if (_healthPercent < 0.1f || _hungerPercent < 0.1f || _waterPercent < 0.1f)
		{
			_audioSource.Stop();
			_audioSource.PlayOneShot(_beep, _volume);

			_timer = 0;
			_time = 10;
		}
		else if (_healthPercent < 0.25f || _hungerPercent < 0.25f || _waterPercent < 0.25f)
		{
			_audioSource.Stop();
			_audioSource.PlayOneShot(_beep, _volume);

			_timer = 0;
			_time = 30;
		}
		else
		{
			// With all stats at or above 0.25 nothing plays, and the next check comes 30 seconds
			// later.
			_timer = 0;
			_time = 30;
		}
	}

	void NotifyLooping()
	{
	}

	void NotifyOneShot()
	{
	}

	void SwitchWatchMode()
	{
		_audioSource.PlayOneShot(_beep, _volume);

		// Cycles through the modes 0, 1, 0, ...
		_currentMode++;
		if (_currentMode > 1)
		{
			_currentMode = 0;
		}

		switch (_currentMode)
		{
				case 0:
					NGUITools.SetActive(_watchMode2, false);
					NGUITools.SetActive(_watchMode1, true);
					_watchUIPanel.Refresh();
					break;
				case 1:
					NGUITools.SetActive(_watchMode1, false);
					NGUITools.SetActive(_watchMode2, true);
					_watchUIPanel.Refresh();
					break;
		}
	}
}
