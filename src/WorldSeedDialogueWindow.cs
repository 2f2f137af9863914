/*
 * Dialogue that asks for a world seed. On each Show the input is pre-filled with the current tick
 * count, and clicking Yes writes either the typed number or a fresh tick count into
 * TerrainGeneration.WORLD_SEED.
 */
using UnityEngine;
using System;

/// <summary>
/// Dialogue window.
/// </summary>
public class WorldSeedDialogueWindow : DialogueWindow
{
	/// <summary>
	/// The ui input.
	/// </summary>
	[SerializeField]
	private UIInput _UIInput;

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();

		// Eight digits, at most 99,999,999, stay within int range, so typed input parses without
		// overflow.
		_UIInput.characterLimit = 8;
		_UIInput.validation = UIInput.Validation.Integer;

		YesButton.onClick.Add(new EventDelegate(OkButton_Click));
	}

	protected override void Show()
	{
		base.Show();

		_UIInput.isSelected = true;
		_UIInput.selectAllTextOnFocus = true;

		_UIInput.value = Environment.TickCount.ToString();
	}

	#endregion

	#region Functions

	/// <summary>
	/// Uses random/custom seed based on user's action
	/// </summary>
	public void OkButton_Click()
	{
		int seed;

		// Empty, non-numeric or zero input falls back to a random seed; typing "0" gives a random
		// seed, typing "12345" gives seed 12345.
		if (string.IsNullOrEmpty(_UIInput.value) || !int.TryParse(NGUIText.StripSymbols(_UIInput.value), out seed) || seed == 0)
		{
			TerrainGeneration.WORLD_SEED = System.Environment.TickCount;

			Debug.Log("WorldSeed:: Random [" + TerrainGeneration.WORLD_SEED + "]");
		}
		else
		{
			TerrainGeneration.WORLD_SEED = seed;

			Debug.Log("WorldSeed:: Custom [" + TerrainGeneration.WORLD_SEED + "]");
		}
	}

	#endregion
}
