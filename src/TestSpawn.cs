/*
 * On Start, spawns howMany tanks at random positions with x and z between 5 and 115.
 */
using UnityEngine;

public class TestSpawn : MonoBehaviour
{
    public int howMany;
    public TankManager tankPrefab;

    private void Start()
    {
        for (int i = 0; i < howMany; i++)
        {
            Instantiate(tankPrefab, new Vector3(Random.Range(5f, 115f), 0, Random.Range(5f, 115f)), tankPrefab.transform.rotation);
        }
    }

}
