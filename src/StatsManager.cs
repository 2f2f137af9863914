using System;
using UnityEngine;
using Prinelix.Serialization.Json;

/// <summary>
/// Keeps gameplay counters as Inspector-visible fields, exposes them through unchecked read/write
/// properties, and persists them through ISaveable as one JSON object. Start schedules CheckStats
/// every 5 seconds, where each counter is compared against fixed thresholds.
/// </summary>
public class StatsManager : Singleton<StatsManager>, ISaveable
{
	[SerializeField]
	private int _statDays;
	[SerializeField]
	private int _statCrafted;
	[SerializeField]
	private int _statBuild;
	
	[SerializeField]
	private float _statCalories;
	[SerializeField]
	private float _statHydration;
	[SerializeField]
	private int _statVomit;
	
	[SerializeField]
	private float _statWalked;
	[SerializeField]
	private float _statSwam;
	[SerializeField]
	private float _statUnderwater;
	
	[SerializeField]
	private int _statTree;
	[SerializeField]
	private int _statContainer;
	[SerializeField]
	private int _statCrab;
	[SerializeField]
	private int _statFish;
	[SerializeField]
	private int _statShark;
	[SerializeField]
	private int _statSharkAttack;

	public int statDays { get { return _statDays; } set { _statDays = value; } }
	public int statCrafted { get { return _statCrafted; } set { _statCrafted = value; } }
	public int statBuild { get { return _statBuild; } set { _statBuild = value; } }
	
	public float statCalories { get { return _statCalories; } set { _statCalories = value; } }
	public float statHydration { get { return _statHydration; } set { _statHydration = value; } }
	public int statVomit { get { return _statVomit; } set { _statVomit = value; } }
	
	public float statWalked { get { return _statWalked; } set { _statWalked = value; } }
	public float statSwam { get { return _statSwam; } set { _statSwam = value; } }
	public float statUnderwater { get { return _statUnderwater; } set { _statUnderwater = value; } }
	
	public int statTree { get { return _statTree; } set { _statTree = value; } }
	public int statContainer { get { return _statContainer; } set { _statContainer = value; } }
	public int statCrab { get { return _statCrab; } set { _statCrab = value; } }
	public int statFish { get { return _statFish; } set { _statFish = value; } }
	public int statShark { get { return _statShark; } set { _statShark = value; } }
	public int statSharkAttack { get { return _statSharkAttack; } set { _statSharkAttack = value; } }

	void Start ()
	{
		// Runs after a 5-second delay and then every 5 seconds. The method is found by its name
		// string, so renaming CheckStats requires changing this literal too.
		InvokeRepeating("CheckStats", 5, 5f);
	}
	
	private void CheckStats()
	{
		// Because this is an else-if chain, a value of 25 matches only the >= 20 branch and never
		// the >= 10 one.
		if (_statDays >= 20)
		{
		}
		else if (_statDays >= 10)
		{
		}
		
		if (_statCrafted >= 25)
		{
		}
		
		if (_statBuild >= 10)
		{
		}
		
		if (_statCalories >= 25000)
		{
		}
		
		if (_statHydration >= 25000)
		{
		}
		
		if (_statVomit >= 1)
		{
		}
		
		if (_statWalked >= 16100)
		{
		}
		
		if (_statSwam >= 16100)
		{
		}
		
		if (_statUnderwater >= 16100)
		{
		}
		
		if (_statTree >= 25)
		{
		}
		
		if (_statContainer >= 1)
		{
		}
		
		if (_statTree >= 25)
		{
		}
		
		// This is an exact equality test, so 49 and 51 do not match.
		if (_statTree == 50)
		{
		}
	}
	
	public JObject Save()
	{
		// Writes all 15 counters under keys that Load reads back by the same names. Calories,
		// hydration, walked, swam and underwater are floats, and the rest are ints.
		JObject data = new JObject();
		
		data.AddField("statDays", _statDays.Serialize());
		data.AddField("statCrafted", _statCrafted.Serialize());
		data.AddField("statBuild", _statBuild.Serialize());
		
		data.AddField("statCalories", _statCalories.Serialize());
		data.AddField("statHydration", _statHydration.Serialize());
		data.AddField("statVomit", _statVomit.Serialize());
		
		data.AddField("statWalked", _statWalked.Serialize());
		data.AddField("statSwam", _statSwam.Serialize());
		data.AddField("statUnderwater", _statUnderwater.Serialize());
		
		data.AddField("statTree", _statTree.Serialize());
		data.AddField("statContainer", _statContainer.Serialize());
		data.AddField("statCrab", _statCrab.Serialize());
		data.AddField("statFish", _statFish.Serialize());
		data.AddField("statShark", _statShark.Serialize());
		data.AddField("statSharkAttack", _statSharkAttack.Serialize());
		
		return data;
	}
	
	public void Load(JObject data)
	{
		// A null object or a JSON null leaves every counter at its current value.
		if (data == null || data.Type == JObject.FieldType.NULL)
			return;
		
		// Each field is read with the same numeric type it was saved with, and it overwrites any
		// value set in the Inspector.
		int statDays = data.GetField("statDays").GetValue<int>();
		_statDays = statDays;
		
		int statCrafted = data.GetField("statCrafted").GetValue<int>();
		_statCrafted = statCrafted;
		
		int statBuild = data.GetField("statBuild").GetValue<int>();
		_statBuild = statBuild;
		
		float statCalories = data.GetField("statCalories").GetValue<float>();
		_statCalories = statCalories;
		
		float statHydration = data.GetField("statHydration").GetValue<float>();
		_statHydration = statHydration;
		
		int statVomit = data.GetField("statVomit").GetValue<int>();
		_statVomit = statVomit;
		
		float statWalked = data.GetField("statWalked").GetValue<float>();
		_statWalked = statWalked;
		
		float statSwam = data.GetField("statSwam").GetValue<float>();
		_statSwam = statSwam;
		
		float statUnderwater = data.GetField("statUnderwater").GetValue<float>();
		_statUnderwater = statUnderwater;
		
		int statTree = data.GetField("statTree").GetValue<int>();
		_statTree = statTree;
		
		int statContainer = data.GetField("statContainer").GetValue<int>();
		_statContainer = statContainer;
		
		int statCrab = data.GetField("statCrab").GetValue<int>();
		_statCrab = statCrab;
		
		int statFish = data.GetField("statFish").GetValue<int>();
		_statFish = statFish;
		
		int statShark = data.GetField("statShark").GetValue<int>();
		_statShark = statShark;
		
		int statSharkAttack = data.GetField("statSharkAttack").GetValue<int>();
		_statSharkAttack = statSharkAttack;
	}
}
