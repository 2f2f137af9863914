/*
 * Tracks how far a burnable object has cooked. Burn lowers the cooking points by heat over time,
 * pushes the cooked fraction to the materials' shader, and marks the object cooked once the points
 * reach zero. Save and Load keep the points and the flag, and Load reapplies the shader value.
 */
using UnityEngine;
using Prinelix.Serialization.Json;

/*	Class:			Cooking
 *	Description:	Creates a level of cooking progression to determine the 
                    state and type of object that it is in a burning effect.
				
 *	Inherits:		Burning
 *	File:			Cooking.cs
 */

[RequireComponent(typeof(InteractiveObject))]
public class Cooking : Burning
{
    // Private
    [SerializeField]
    private bool _hasToBeCooked;

    [SerializeField]
    private float _cookingPoints;
    private float _originalCookingPoints;
	
	private bool _cooked;

    // Accessor/Mutator
    public bool HasToBeCooked
    {
        get { return _hasToBeCooked; }
        set { _hasToBeCooked = value; }
    }
    
    public float CookingPoints
    {
        get { return _cookingPoints; }
        set { _cookingPoints = value; }
    }
    
    public float OriginalCookingPoints
    {
        get { return _originalCookingPoints; }
    }
    
    public bool Cooked
    {
        get { return _cooked; }
        set { _cooked = value; }
    }
              
                    
    // Methods 
	public override void Awake ()
	{
		base.Awake();
				
		InteractiveObject.Cooking = this;
		// The inspector value is the full amount of cooking still needed; it serves as the 100
		// percent mark and as the divisor for the shader fraction.
		_originalCookingPoints = _cookingPoints;
	}
	
	public float GetCookingProgress ()
	{		    
	    // Returns the share still remaining, not the share done: with 10 original points and 4
	    // left, the result is 40.
	    if (_hasToBeCooked && _cookingPoints >= 0)
	    {
	        float percentPerUnit = 1f / _originalCookingPoints;
	        float units = Mathf.Abs(_cookingPoints) * percentPerUnit;
	        
	        return 100f * units;
        }
        
        else return 0f;
	}
	
	public override void Burn (float heat) 
	{										
        // Points drop by heat per second and stay between 0 and the original; with heat 5 and a
        // 0.02 second frame, 10 points become 9.9.
        _cookingPoints -= heat * Time.deltaTime;
        _cookingPoints = Mathf.Clamp(_cookingPoints, 0f, _originalCookingPoints);
        
		SetCookingInShader();
				
		// The cooked flag makes the rename and the sound happen once.
		if (_cookingPoints <= 0f && !_cooked)
		{
			_cooked = true;

			InteractiveObject.DisplayName = "Cooked " + InteractiveObject.DisplayName;
			Singleton<AudioManager>.Instance.PlaySound(Singleton<AudioManager>.Instance.SOUNDEFFECT_COOKING_COMPLETED, 1f, true);
		}
	}
	
	void SetCookingInShader ()
	{				
        foreach (Material[] materials in InteractiveObject.originalMaterials)
        {		
            foreach (Material material in materials)
            {
                // _Cooked runs from 0 for raw to 1 for done. It is set on both the original and
                // the highlighted materials, so switching the highlight keeps the same look.
                material.SetFloat("_Cooked", 1f - (_cookingPoints / _originalCookingPoints));
            }
        }
        
        foreach (Material[] materials in InteractiveObject.highlightedMaterials)
        {
            foreach (Material material in materials)
            {
                material.SetFloat("_Cooked", 1f - (_cookingPoints / _originalCookingPoints));
            }
        }
	}
	
    void OnApplicationFocus(bool focus)
    {
        // Reapplies the shader value when the application regains focus.
        if (focus) SetCookingInShader();
    }  
	
	// Save/Load
	public JObject Save ()
	{
		JObject data = base.Save();

		data.AddField("cookingPoints", JSerializer.Serialize(_cookingPoints));
		data.AddField("cooked", JSerializer.Serialize(_cooked));

		return data;
	}
	
	public void Load (JObject data)
	{	
		base.Load(data);
		
		float cookingPoints = data.GetField("cookingPoints").GetValue<float>();
		_cookingPoints = cookingPoints;
		
		bool cooked = data.GetField("cooked").GetValue<bool>();
		_cooked = cooked;

		SetCookingInShader();		
	}	
}
