/*
 * On Space, orders every tank through Move to a random point with x and z between 5 and 115.
 */
using UnityEngine;

public class TestMove : MonoBehaviour
{
    TankManager[] tanks;
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            tanks = FindObjectsOfType<TankManager>();

            for (int i = 0; i < tanks.Length; i++)
            {
                tanks[i].Move(new Vector3(Random.Range(5f, 115f), 0, Random.Range(5f, 115f)));
            }
        }
    }
}
