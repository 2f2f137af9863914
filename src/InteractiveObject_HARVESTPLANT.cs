/*
 * Grows a harvestable plant on a 10-second tick and yields harvest items when it is broken at more
 * than 80% growth, then restarts it small. Growth is tracked in _currentGrowthTime against
 * _growthTime. That value drives both the plant's scale and whether its colliders are enabled.
 * Hits also wobble the model with LeanTween. Only the growth value is saved.
 */
using System;
using Prinelix.Serialization.Json;
using UnityEngine;

public class InteractiveObject_HARVESTPLANT : InteractiveObject
{
	[SerializeField] private float _growthTime = 100f;
	[SerializeField] private Transform _plant;
	[SerializeField] private GameObject[] _harvestPrefabs;
	[SerializeField] private int _rewardAmount = 1;
	[SerializeField] private Transform _harvestPrefabsPosition;
	[SerializeField] private Transform _model;

	private float _rangeOfMotion = 3f;
	private float _currentGrowthTime;
	private float _growthIncrement;
	private float _lastGrowTime;
	private float _startGrowthTime;
	private Vector3 _axis = Vector3.zero;
	private float _interval = 10f;

	protected override void Start()
	{
		base.Start();
		// A fresh plant starts fully grown.
		_currentGrowthTime = _growthTime;
		// This works out to _interval, so with the defaults each tick adds 10.
		_growthIncrement = _growthTime / (_growthTime / _interval);
		float _startGrowth = _currentGrowthTime / _growthTime;
		_plant.localScale = Vector3.one * _startGrowth;

		InvokeRepeating("GrowPlant", 1, _interval);
	}

	public override void Damage(float damage)
	{
		HealthPoints -= damage;

		// Breaking the plant before 80% growth gives nothing.
		if (HealthPoints <= 0 && _currentGrowthTime > _growthTime * 0.8f)
		{
			SpawnHarvest();
		}

		Vector3 heading = transform.position - playerMovement.transform.position;

		// The wobble axis is perpendicular both to the line from player to plant and to up.
		_axis = Vector3.Cross(-heading, Vector3.up);

		LeanTween.value(_model.gameObject, RotatePlant, 0f, _rangeOfMotion, 0.1f).setEase(LeanTweenType.easeOutSine).setOnComplete(RotateBack);
	}

	private void RotatePlant(float rotation)
	{
		_model.localRotation = Quaternion.Euler(rotation * _axis);
	}

	private void RotateBack()
	{
		LeanTween.value(_model.gameObject, RotatePlantBack, 0f, _rangeOfMotion, 0.2f).setEase(LeanTweenType.easeInCubic);
	}

	private void RotatePlantBack(float rotation)
	{
		_model.localRotation = Quaternion.Euler((_rangeOfMotion - rotation) * _axis);
	}

	void GrowPlant()
	{
		if (_currentGrowthTime < _growthTime)
		{
			float growOvertime = Time.time - _lastGrowTime;
			int growIntervals = (int)(growOvertime / _interval);
			_currentGrowthTime += _growthIncrement;
			float growth = _currentGrowthTime / _growthTime;
			_plant.localScale = Vector3.one * Mathf.Clamp01(growth);
		}

		foreach (Collider col in colliders)
		{
			// Colliders are on only above 80% growth, so a regrowing plant has no active
			// colliders. For example, after a harvest sets growth to 1, with the defaults the
			// ticks give 11, 21, up to 81, which enables the colliders on the 8th tick. Growth
			// stops at 101 on the 10th tick, with the scale clamped to 1.
			col.enabled = _currentGrowthTime > _growthTime * 0.8f;
		}

		_lastGrowTime = Time.time;
	}

	void SpawnHarvest()
	{
		HealthPoints = OriginalHealthPoints;
		_currentGrowthTime = 1f;

		_plant.localScale = new Vector3(0.1f, 0.1f, 0.1f);

		foreach (GameObject prefab in _harvestPrefabs)
		{
			for (int i = 0; i < _rewardAmount; i++)
			{
				// Each prefab spawns _rewardAmount times with a small random offset above the
				// spawn point.
				Instantiate(prefab, _harvestPrefabsPosition.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(0f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f)), Quaternion.identity);
			}
		}

		foreach (Collider col in colliders)
		{
			col.enabled = false;
		}
	}

	public override JObject Save()
	{
		var dataObj = base.Save();

		dataObj.AddField("currentGrowthTime", JSerializer.Serialize(_currentGrowthTime));

		return dataObj;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		float _loadCurrentGrowthTime = data.GetField("currentGrowthTime").GetValue<float>();

		_currentGrowthTime = _loadCurrentGrowthTime;

		float _startGrowth = _currentGrowthTime / _growthTime;
		_plant.localScale = Vector3.one * _startGrowth;
	}
}
