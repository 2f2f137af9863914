/*
 * Drives the cabin tutorial as one coroutine loop that polls completion flags and advances through
 * prompts with notified flags, each step clearing its own flag and setting the next. The else-if
 * chain tests later steps first, so only the most advanced pending step runs on a pass, and any
 * wait inside a step pauses the whole loop. PrivateJet reads craftTutorialComplete to begin the
 * crash and sets findLifeRaft after it.
 */
using UnityEngine;
using System.Collections;

public class PrivateJetTutorial : Singleton<PrivateJetTutorial>
{

	[SerializeField]
	private GameObject _player;
	[SerializeField]
	private GameObject _lighterPrefab;
	[SerializeField]
	private Transform craftingTutorialPos;
	[SerializeField]
	private GameObject craftingTutorialBarrier;

	// Player Criteria
	[HideInInspector]
	public bool craftedDrink;
	/// <summary>
	/// These criteria are never set in this class; the loop only polls them.
	/// </summary>
	[HideInInspector]
	public bool craftTutorialComplete;
	[HideInInspector]
	public bool drinkLit;
	[HideInInspector]
	public bool lighterSelected;
	[HideInInspector]
	public bool findLifeRaft;

	// General
	private bool notified0,
	notified1,
	notified2,
	notified3,
	notified4,
	notified5,
	notified6,
	notified7,
	notified8;

	/// <summary>
	/// Set once the crafting raycast first hits a TUTORIAL_ITEMS object; step 1 waits on it.
	/// </summary>
	private bool _seenTutorialItems;


	/// <summary>
	/// The lighter handed over in step 3, kept so step 5 can take it back out of the inventory.
	/// </summary>
	private InteractiveObject_LIGHTER tutorialLighter;
	
	
	private void Start()
	{
		if (!_player)
		{
			_player = GameObject.FindGameObjectWithTag("Player");
		}

		StartCoroutine(TutorialInstruction());
	}


	/// <summary>
	/// This part of the private jet scene explains the crafting system of items (Cocktail in this instance)
	/// </summary>
	/// <returns>The instruction.</returns>
	private IEnumerator TutorialInstruction()
	{
		// Initial 7 s delay before any prompt.
		yield return new WaitForSeconds(7);

		while (true)
		{
			// Outside the else-if chain, so the life raft prompt fires once, 4 s after PrivateJet
			// first raises findLifeRaft, whatever step the chain has reached.
			if (findLifeRaft)
			{
				if (!notified8)
				{
					notified8 = true;
					yield return new WaitForSeconds(4);
					Singleton<NotificationSystem>.Instance.NewNotification(string.Format("Get to a {0} on the surface.", NGUITools.FormatColor("Life Raft", "FF4F00")), 7f);
				}
			}

			if (notified7)
			{
				notified7 = false;
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("{0}It's going to be a long flight...", NGUITools.FormatColor("Head back to your seat.\n", "FFE400")), 7f);
				// Hides the barrier raised in step 1.
				craftingTutorialBarrier.SetActive(false);
			}
			else if (craftTutorialComplete && notified6)
			{
				notified6 = false;
				// Restores the locked, hidden cursor Start set.
				Screen.lockCursor = true;
				Screen.showCursor = false;
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("All {0} and  {1} combinations in Stranded Deep are constructed with this physical system.", NGUITools.FormatColor("crafting", "FF4F00"), NGUITools.FormatColor("building", "FF4F00")), 5f);
				yield return new WaitForSeconds(5f);
				notified7 = true;
			}
			else if (notified5 && drinkLit)
			{	
				notified5 = false;
				yield return new WaitForSeconds(1.5f);
				// Takes back the lighter granted in step 3.
				Singleton<PlayerInventory>.Instance.RemoveAndDestroyObject(tutorialLighter);
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				// The 1000 s duration keeps the prompt up until the next step calls
				// KillCurrentNotification.
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("Pickup {0} and drink {1} your {2}.", NGUITools.FormatColor("[E]", "FFE400"), NGUITools.FormatColor("[LMB]", "FFE400"), NGUITools.FormatColor("Cocktail", "FF4F00")), 1000f);
				notified6 = true;
			}
			else if (notified4)
			{
				notified4 = false;
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("{0} to use the {1} on the {2}.", NGUITools.FormatColor("[LMB]", "FFE400"), NGUITools.FormatColor("Lighter", "FF4F00"), NGUITools.FormatColor("Cocktail", "FF4F00")), 1000f);
				notified5 = true;
			}
			else if (notified3 && craftedDrink)
			{
				notified3 = false;
				yield return new WaitForSeconds(1.5f);
				GameObject obj = Instantiate(_lighterPrefab) as GameObject;

				tutorialLighter = obj.GetComponent<InteractiveObject_LIGHTER>();

				Singleton<PlayerInventory>.Instance.PickupObject(tutorialLighter);
				// Selects slot 7; the loop below then blocks until that lighter is what the player
				// holds.
				Singleton<PlayerInventory>.Instance.SelectSlot(7);
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("{0} to open your inventory and select your {1}", NGUITools.FormatColor("[Tab]", "FFE400"), NGUITools.FormatColor("Lighter.", "FF4F00")), 1000f);

				while (Singleton<PlayerInventory>.Instance.HoldingObject != tutorialLighter)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.5f);
				notified4 = true;
			}
			else if (notified2)
			{
				notified2 = false;
				Singleton<NotificationSystem>.Instance.KillCurrentNotification();
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("Hold {0} to craft a {1} using the crafting group on the trolly.", NGUITools.FormatColor("[LMB]", "FFE400"), NGUITools.FormatColor("Cocktail", "FF4F00")), 1000f);
				notified3 = true;
			}
			else if (Vector3.Distance(_player.transform.position, craftingTutorialPos.position) < 0.5f && !notified1)
			{
				// Within 0.5 units of craftingTutorialPos, raises the barrier, unlocks crafting
				// and blocks until a TUTORIAL_ITEMS object is aimed at.
				notified1 = true;
				craftingTutorialBarrier.SetActive(true);
				// Unblocked here rather than at the end of the pass, because the wait loop below
				// runs before that line is reached.
				Singleton<PlayerCrafting>.Instance.IsBusy = false;
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("Craftable objects are highlighted in {0}. You can make new groups by dragging {1} items together.", NGUITools.FormatColor("orange", "FF4F00"), NGUITools.FormatColor("[RMB]", "FFE400")), 1000f);
				while (!_seenTutorialItems)
				{
					if (Singleton<PlayerCrafting>.Instance.HitObject && Singleton<PlayerCrafting>.Instance.HitObject.Type == InteractiveObjectType.TUTORIAL_ITEMS)
					{
						_seenTutorialItems = true;
					}

					yield return null;
				}

				yield return new WaitForSeconds(1.5f);
				notified2 = true;
			}
			else if (!notified0)
			{
				// Runs once, when the player is not yet at the crafting spot and no later step is
				// pending.
				notified0 = true;
				yield return new WaitForSeconds(2);
				Singleton<NotificationSystem>.Instance.NewNotification(string.Format("Find a serving trolly and make yourself a {0}.", NGUITools.FormatColor("Cocktail", "FF4F00")), 5f);
			}
			// Crafting stays blocked on every pass until step 1 sets notified1; since that flag is
			// never cleared, crafting stays unblocked afterwards.
			Singleton<PlayerCrafting>.Instance.IsBusy = !notified1;
			yield return null;
		}
	}
}
