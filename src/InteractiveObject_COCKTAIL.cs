using UnityEngine;

/// <summary>
/// Tutorial drink: it is inert until lit, then can be picked up and used to finish the crafting
/// tutorial.
/// </summary>
public class InteractiveObject_COCKTAIL : InteractiveObject
{
	protected override void Start()
	{
		base.Start();

		CanDrag = false;
		CanPickup = false;
		CanUse = false;

        IsInteractive = true;

        // Start runs when the drink appears, so creating it marks the crafting step done.
        Singleton<PrivateJetTutorial>.Instance.craftedDrink = true;

	    audioManager.PlaySound( _craftedAudioClip );
	}

	protected override void InteractWithObject(InteractiveObject io)
	{
        if (io.Type == InteractiveObjectType.TOOLS_LIGHTER)
        {
            // Lights the drink when given the lighter
            Light();
            // The lighter is told it was used after the drink is lit.
            io.Interact_();
        }
	}
	
	// public to allow the tutorial lighter to light it
	public void Light()
	{
		CanPickup = true;
		CanUse = true;

		IsInteractive = false;
		
		flamingCocktail.SetActive(true);
        Singleton<PrivateJetTutorial>.Instance.drinkLit = true;
	}

    public override void Hold(bool val)
    {
        base.Hold(val);

        // The flame is hidden while held and shown again when released, but only once the drink
        // has been lit (Light is what makes it usable).
        if (CanUse)
            flamingCocktail.SetActive(!val);
    }

	protected override void UseEvent()
	{
		base.UseEvent();
        Singleton<PrivateJetTutorial>.Instance.craftTutorialComplete = true;
		playerInventory.RemoveAndDestroyObject(this);
	}
	
	[SerializeField]
	private GameObject flamingCocktail;

    [SerializeField]
    private AudioClip _craftedAudioClip;
}
