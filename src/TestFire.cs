using UnityEngine;

/// <summary>
/// Pressing F makes a random tank fire at (60, 0, 60).
/// </summary>
public class TestFire : MonoBehaviour
{
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.F))
        {
            TankManager[] tanks = FindObjectsOfType<TankManager>();

            // With no tank on the map nothing fires.
            if (tanks.Length > 0)
                tanks[Random.Range(0, tanks.Length)].Fire(new Vector3(60, 0, 60));
        }
    }
}
