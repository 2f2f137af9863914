/*
 * Decides once per in-game day whether to start a weather event, which event to start and at what
 * hour. Start hooks CheckWeather to the atmosphere's DayTick. A winning roll runs
 * CreateWeatherEvent, which picks a weighted event and a start hour, then polls every three
 * seconds until TimeOfDay reaches that hour. While an event is current, no new one is rolled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Atmosphere))]
public class AtmosphereStorm : Singleton<AtmosphereStorm>
{	
	private Atmosphere.Illuminary		_sunIlluminary;
	private Atmosphere.Illuminary		_moonIlluminary;
	
	[SerializeField]
	private WeatherEvent				_currentWeatherEvent;
	
	[SerializeField]
	private List<WeatherEvent>			_weatherEvents;

	private Atmosphere					_atmosphere;
	
	private int							_lastRainyDay;
	private int							_lastDayChecked;

	[SerializeField]
	[Range(0,100)]
	private int							_percentage			= 70;

	#region Properties
	public int Percentage { get{ return _percentage; } }
	public WeatherEvent CurrentWeatherEvent { get { return _currentWeatherEvent; } set { _currentWeatherEvent = value; } }
	public List<WeatherEvent> WeatherEvents { get { return _weatherEvents; } }
	#endregion

	#region MONO
	void Start()
	{
		_atmosphere = Singleton<Atmosphere>.Instance;
		_atmosphere.DayTick += CheckWeather;
	}

	void OnDestroy()
	{
		_atmosphere.DayTick -= CheckWeather;
	}
	#endregion

	#region METHODS
	private void CheckWeather()
	{
		// if we haven't checked this day yet...
		if ( _lastDayChecked != _atmosphere.Day )
		{
			if ( _lastRainyDay != _atmosphere.Day )
			{
			 	// CONSTRAIN TO ONE WEATHER EVENT AT A TIME...
			 	if ( _currentWeatherEvent != null )
			 	{
			 		_lastRainyDay = _atmosphere.Day;
			 	}
			 	else if ( UnityEngine.Random.Range( 1, 11 ) > 10 - _percentage / 10 )
			 	{
				 	// Random.Range(1, 11) gives 1 to 10, and _percentage / 10 is integer division.
				 	// With 70, any roll from 4 to 10 wins, a 7 in 10 chance. 75 acts like 70, 0
				 	// never wins and 100 always does.
				 	_lastRainyDay = _atmosphere.Day;
				 	CreateWeatherEvent();	
			 	}
			}
			
			_lastDayChecked = _atmosphere.Day;
		}
	}
	
	private void CreateWeatherEvent()
	{
		// Go through all weather events and add a percentage to this list
		List<WeatherEvent> 		allWeatherEvents 	= new List<WeatherEvent>();
		
		for ( int i = 0; i < _weatherEvents.Count; ++i )
		{
			// Each event is added to the pool Percentage / 10 times. Events with 30 and 50 are
			// picked 3 and 5 times in 8, and an event below 10 never enters the pool.
			for ( int j = 0, percentageCount = _weatherEvents[i].Percentage / 10; j < percentageCount; ++j )
			{
				allWeatherEvents.Add( _weatherEvents[i] );
			}
		}

		// Create a random weather event
		int 					randomEvent 		= UnityEngine.Random.Range( 0, allWeatherEvents.Count );
		_currentWeatherEvent 						= allWeatherEvents[ randomEvent ];
		// The start hour is on the 0 to 24 TimeOfDay scale that PollTimeForWeatherEvent compares
		// against.
		_currentWeatherEvent.StartTime				= UnityEngine.Random.Range( 4f, 16f );

		InvokeRepeating( "PollTimeForWeatherEvent", 0.0f, 3.0f );
	}

	private void PollTimeForWeatherEvent()
	{
		if ( _atmosphere.TimeOfDay >= _currentWeatherEvent.StartTime )
		{
			Debug.Log( "AtmosphereStorm:: Weather event [" + _currentWeatherEvent.name + "] started." );
			CancelInvoke( "PollTimeForWeatherEvent" );
			StartWeatherEvent();
		}
	}

	public void StartWeatherEvent()
	{
		if ( _currentWeatherEvent )
		{
			_currentWeatherEvent.StartEvent();
		}
	}

	public void StopWeatherEvent()
	{
		if ( _currentWeatherEvent )
		{
			_currentWeatherEvent.StopEvent();
		}
	}
	#endregion
}
