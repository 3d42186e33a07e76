/*
 * Once Init is called, spawns the configured numbers of ammo, fuel and mine crates at random
 * points. While a game runs, it keeps the ammo count constant by replacing each destroyed ammo
 * crate. Only ammo crates are tracked, so fuel and mine crates are never replaced.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsumableManager : MonoBehaviour
{
    public int maxAmmoCrates;
    public int maxFuelCrates;
    public int maxMineCrates;

    public GameObject ammoPrefab;
    public GameObject fuelPrefab;
    public GameObject minePrefab;

    private List<GameObject> ammoCrates;
    private bool cratesStarted = false;

    private static ConsumableManager instance;

    public static ConsumableManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The list is created in Start, so Init must run after Start or Add would hit a null list;
        // GameManager calls Init from StartGame.
        ammoCrates = new List<GameObject>();
        cratesStarted = true;
    }

    public void Init()
    {
        for (int i = 0; i < maxAmmoCrates; i++)
        {
            ammoCrates.Add(Instantiate(ammoPrefab, new Vector3(Random.Range(10f, 110f), 0, Random.Range(10f, 110f)), ammoPrefab.transform.rotation));
        }
        for (int i = 0; i < maxFuelCrates; i++)
        {
            Instantiate(fuelPrefab, new Vector3(Random.Range(10f, 110f), 0, Random.Range(10f, 110f)), fuelPrefab.transform.rotation);
        }
        for (int i = 0; i < maxMineCrates; i++)
        {
            Instantiate(minePrefab, new Vector3(Random.Range(10f, 110f), 0, Random.Range(10f, 110f)), minePrefab.transform.rotation);
        }
    }

    private void Update()
    {
        if (GameManager.Instance.gameRunning)
        {
            if (cratesStarted)
            {
                for (int i = 0; i < ammoCrates.Count; i++)
                {
                    // A destroyed crate compares equal to null in Unity, so its slot is refilled
                    // at a fresh random spot on the next frame.
                    if (ammoCrates[i] == null)
                    {
                        ammoCrates[i] = Instantiate(ammoPrefab, new Vector3(Random.Range(10f, 110f), 0, Random.Range(10f, 110f)), ammoPrefab.transform.rotation);
                    }
                }
            }
        }
    }
}
