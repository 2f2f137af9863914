using Prinelix.Serialization.Json;
using UnityEngine;

// ReSharper disable once CheckNamespace

/// <summary>
/// Subclass of InteractiveObject that handles the rock interacitve object.
/// </summary>

public class InteractiveObject_ROCK : InteractiveObject
{
	[SerializeField]
	private GameObject _rockPrefab;
	[SerializeField]
	private GameObject _modifiedRock0;
	[SerializeField]
	private GameObject _modifiedRock1;
	[SerializeField]
	private GameObject _modifiedRock2;

	private bool _loading;

	#region DAMAGE
	/// <summary>
	/// Override damage. Chinks off little bits of the rock based on how badly damaged it is
	/// </summary>
	public override void Damage(float damage)
	{
		HealthPoints -= damage;

		DamageCheck();
	}

	/// <summary>
	/// Runs on every hit and on load, so the visible rock stage follows the current health. Health
	/// below 2 shows stage 1 and below 1 shows stage 2. Each hit that lands in a band spawns one
	/// rock, and the final hit spawns one more before destruction.
	/// </summary>
	private void DamageCheck()
	{
		if (HealthPoints <= 0)
		{
			MineRock();
			Destroy();
		}
		else if (HealthPoints < 1)
		{
			_modifiedRock0.SetActive(false);
			_modifiedRock1.SetActive(false);

			_modifiedRock2.SetActive(true);
			MineRock();
		}
		else if (HealthPoints < 2)
		{
			_modifiedRock0.SetActive(false);
			_modifiedRock1.SetActive(true);
			_modifiedRock2.SetActive(false);
			MineRock();
		}
	}
	#endregion

	/// <summary>
	/// Instantiates a rock prefab.
	/// </summary>
	private void MineRock()
	{
		if (_loading) return;
		Instantiate(_rockPrefab);
	}

	public override void Load(JObject data)
	{
		base.Load(data);
		// Restores the damage stage matching the saved health without spawning a rock.
		_loading = true;
		DamageCheck();
		_loading = false;
	}
}
