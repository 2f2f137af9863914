/*
 * Tracks fuel and drains it while burning. StartBurning runs a coroutine that subtracts heat times
 * frame time each frame until StopBurning clears the flag. Save and Load keep the remaining fuel
 * under fuelPoints.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using UnityEngine;

[RequireComponent(typeof(InteractiveObject))]
public class Burning : MonoBehaviour
{
    [SerializeField]
    private float _fuelPoints;

    private InteractiveObject _interactiveObject;
    private bool _burning;

    public float FuelPoints { get { return _fuelPoints; } }

    public InteractiveObject InteractiveObject { get { return _interactiveObject; } }

    public virtual void Awake()
    {
        _interactiveObject = GetComponent<InteractiveObject>();
        _interactiveObject.Burning = this;
    }

    public virtual void StartBurning(float heat)
    {
        StartCoroutine(Burning_Sequence(heat));
    }
    public virtual void StopBurning()
    {
        _burning = false;
    }

    /// <summary>
    /// Only the value before subtracting is checked, so fuel can end below zero. For example, 0.1
    /// fuel with heat 10 and a 0.02 frame leaves -0.1.
    /// </summary>
    public virtual void Burn(float heat)
    {
        if (_fuelPoints > 0)
        {
            _fuelPoints -= Time.deltaTime * heat;
        }
    }

    protected virtual IEnumerator Burning_Sequence(float heat)
    {
        _burning = true;
        while (_burning)
        {
            Burn(heat);
            yield return null;
        }
    }

    public JObject Save()
    {
        JObject jObject = new JObject();

        jObject.AddField("fuelPoints", JSerializer.Serialize(_fuelPoints));

        return jObject;
    }
    public void Load(JObject data)
    {
        var fuelPoints = data.GetField("fuelPoints").GetValue<float>();
        _fuelPoints = fuelPoints;
    }
}
