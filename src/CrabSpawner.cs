/*
 * Keeps a crab colony at one burrow: a fresh start births 3 to 9 crabs at the hole entrance, and a
 * load rebuilds crabs from the saved male and female counts. Every 1620 seconds spawnCrabs drops
 * destroyed crabs, has each female produce one age-1 crab while the colony is under 10, and ages
 * every crab, which grows and is destroyed past age 20. Save writes the gender counts, so
 * BirthCrab and RemoveCrab keep them in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Prinelix.Serialization.Json;

public class CrabSpawner : SaveablePrefab
{
    private const int maxPopulation = 10;

    private bool _loaded = false;

    List<Crab> _crabList = new List<Crab>();

    private Transform Player;
    public bool extinct = false;

    [SerializeField]
    private int femaleCount = 0;
    [SerializeField]
    private int maleCount = 0;

    public GameObject maleCrab;
    public GameObject femaleCrab;
    [SerializeField]
    private Transform holeEnterance;

    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player").transform;

        // While a save is loading, Load builds the colony instead, so starting one here as well
        // would add a second set of crabs.
        if (SaveManager.IsLoading == true) { return; }

        StartCrabColony();
    }

    private void StartCrabColony()
    {

        int birthAmount = Random.Range(3, maxPopulation);

        for (int a = 0; a < birthAmount; a++)
        {
            // The last crab is forced female (age 6 to 9) and the one before it male, unless
            // earlier births already brought that gender's count to exactly 1; with 3 crabs and a
            // random first female, the second is male and the third random.
            if (a == birthAmount - 1 && femaleCount != 1)
            {
                BirthCrab(2, Random.Range(6, maxPopulation));
            }
            else if (a == birthAmount - 2 && maleCount != 1)
            {
                BirthCrab(1, Random.Range(1, maxPopulation));
            }
            else
            {
                BirthCrab(0, Random.Range(1, maxPopulation));
            }
        }

        // First run after 1 second, then every 1620 seconds.
        InvokeRepeating("spawnCrabs", 1, 1620);
    }

    private void LoadCrabColony()
    {
        if (extinct)
        {
            return;
        }

        // The counts are already loaded, so isLoaded keeps BirthCrab from adding to them again;
        // ages are not saved and are rolled anew from 1 to 9.
        for (int a = 0; a < maleCount; a++)
        {
            BirthCrab(1, Random.Range(1, maxPopulation), true);
        }

        for (int a = 0; a < femaleCount; a++)
        {
            BirthCrab(2, Random.Range(1, maxPopulation), true);
        }

        InvokeRepeating("spawnCrabs", 1, 1620);
    }

    private void spawnCrabs()
    {
        float spawnerDist = Vector3.Distance(Player.position, transform.position);

        // Destroyed crabs compare equal to null in Unity, so this clears out crabs removed by
        // AgeCrabs or destroyed elsewhere.
        _crabList.RemoveAll(item => item == null);

        if (_crabList.Count <= 0)
        {
            return;
        }

        if (_crabList.Count >= maxPopulation)
        {
            AgeCrabs();
            return;
        }
        int amountToBirth = 0;
        // Counts are rebuilt from the live crabs, and each female adds one birth of random gender:
        // 3 females and 4 males give 3 new crabs.
        femaleCount = 0;
        maleCount = 0;
        foreach (Crab COIT in _crabList)
        {
            if (COIT.female)
            {
                femaleCount++;
            }
            else
            {
                maleCount++;
            }
            if (COIT.female == true)
            {
                amountToBirth++;
            }
        }

        for (int a = 0; a < amountToBirth; a++)
        {
            BirthCrab(0, 1);
        }
        AgeCrabs();
    }

    private void BirthCrab(int crabGender, int birthAge, bool isLoaded = false)
    {
        bool isFemale = false;

        // Gender 1 means male, 2 female and any other value a coin flip; loaded births set only
        // the sex and leave the counts alone.
        if (isLoaded)
        {
            if (crabGender == 2)
            {
                isFemale = true;
            }
        }
        else
        {
            if (crabGender == 1)
            {
                maleCount += 1;
            }
            else if (crabGender == 2)
            {
                isFemale = true;
                femaleCount += 1;
            }
            else if (Random.value > 0.5f)
            {
                isFemale = true;
                femaleCount += 1;
            }
            else
            {
                maleCount += 1;
            }
        }

        GameObject crabToBirth = maleCrab;

        if (isFemale)
        {
            crabToBirth = femaleCrab;
        }

        GameObject newCrab = (GameObject)Instantiate(crabToBirth, holeEnterance.position, Quaternion.identity);
        Crab crabInfo = newCrab.GetComponent<Crab>();

        if (isFemale)
        {
            crabInfo.female = true;
        }

        crabInfo.home = transform;
        crabInfo._crabAge = birthAge;
        crabInfo.CrabSpawner = this;

        InteractiveObject_CRAB interactiveObject = newCrab.GetComponent<InteractiveObject_CRAB>();
        // The crab is parented under the terrain seed node named after this spawner's parent, so
        // it moves with that terrain.
        interactiveObject.TransformParent = Singleton<TerrainGeneration>.Instance.GetSeedNodeTransform(transform.parent.name);
        interactiveObject.transform.parent = interactiveObject.TransformParent;

        _crabList.Add(crabInfo);
    }

    public void RemoveCrab(Crab crab)
    {
        if (crab.female)
        {
            femaleCount -= 1;
        }
        else
        {
            maleCount -= 1;
        }

        _crabList.Remove(crab);
    }

    private void AgeCrabs()
    {
        if (_crabList.Count <= 0)
        {
            return;
        }

        foreach (Crab COIT in _crabList)
        {
            COIT._crabAge += 1;

            // Scale is age over ten with a floor of 0.5: age 3 gives 0.5, age 12 gives 1.2, and
            // from age 15 the result reaches 1.5 and is set back to 1.
            float scaleAmount = Mathf.Max(0.5f, COIT._crabAge / 10f);

            if (scaleAmount < 1.5f)
            {
                COIT.transform.localScale = new Vector3(scaleAmount, scaleAmount, scaleAmount);
            }
            else
            {
                COIT.transform.localScale = new Vector3(1, 1, 1);
            }

            // Crabs past age 20 are destroyed here, and the list keeps them until the next
            // spawnCrabs pass clears them out.
            if (COIT._crabAge > 20)
            {
                BravaNia.Destroy(COIT.gameObject);
            }
        }
    }

    /// <summary>
    /// Writes the transform under its type name plus the extinct flag and both gender counts; Load
    /// reads the same field names back before rebuilding the crabs.
    /// </summary>
    public override JObject Save()
    {
        JObject saveData = base.Save();

        JObject transformObject = JSerializer.Serialize(transform);
        saveData.AddField(transform.GetType().Name, transformObject);

        saveData.AddField("extinct", JSerializer.Serialize(extinct));
        saveData.AddField("femaleCount", JSerializer.Serialize(femaleCount));
        saveData.AddField("maleCount", JSerializer.Serialize(maleCount));

        return saveData;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        if (data == null || data.IsNull()) { return; }

        JObject transformData = data.GetField(transform.GetType().Name);
        JSerializer.DeserializeInto(transformData, transform);

        //Load custom values
        //Extinct
        bool extinctLoad = data.GetField("extinct").GetValue<bool>();
        extinct = extinctLoad;

        //Female count
        int femaleLoad = data.GetField("femaleCount").GetValue<int>();
        femaleCount = femaleLoad;

        //Male count
        int maleLoad = data.GetField("maleCount").GetValue<int>();
        maleCount = maleLoad;

        LoadCrabColony();
    }
}
