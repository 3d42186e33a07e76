/*
 * Makes a crate act as fuel, ammo or mine. At start it takes its value and perception radius from
 * SettingsManager, and twice a second it tells each tank within that radius where it lies. When a
 * tank touches the trigger, it gets the value through TankManager, an effect and a sound play, and
 * the crate is destroyed. A crate that lands on an obstacle jumps to a random spot.
 */
using UnityEngine;

public class Consumable : MonoBehaviour
{
    public bool fuel;
    public bool ammo;
    public bool mine;
    public float value;
    public float perceptionRadius;
    public GameObject capturePrefab;
    public AudioClip captureAudio;

    private float refreshLastTimeCheck;
    private float messageRefreshRate = 0.5f;

    private void Start()
    {
        refreshLastTimeCheck = Time.time;

        // These checks are not exclusive: if more than one flag is set, the later block wins, so
        // mine overrides ammo and ammo overrides fuel.
        if (fuel)
        {
            value = SettingsManager.fuelCrateValue;
            perceptionRadius = SettingsManager.fuelCratePerception;
        }
        if (ammo)
        {
            value = SettingsManager.ammoCrateValue;
            perceptionRadius = SettingsManager.ammoCratePerception;
        }
        if (mine)
        {
            value = SettingsManager.mineCrateValue;
            perceptionRadius = SettingsManager.mineCratePerception;
        }
    }

    private void Update()
    {
        if (GameManager.Instance.gameRunning)
        {
            // With messageRefreshRate at 0.5, a tank that stays in range gets one message per half
            // second rather than one per frame.
            if (Time.time > refreshLastTimeCheck + messageRefreshRate)
            {
                refreshLastTimeCheck = Time.time;
                foreach (TankManager tank in GameManager.Instance.tanks)
                {
                    // Unity's null check skips tanks that have already been destroyed.
                    if (tank != null && Vector3.Distance(tank.gameObject.transform.position, this.gameObject.transform.position) < perceptionRadius)
                    {
                        string message = "";
                        if (fuel)
                            message = "fuelspotted|";
                        else if (ammo)
                            message = "ammospotted|";
                        else if (mine)
                            message = "minespotted|";
                        // Example message: "ammospotted|40.5|0|72.1", with the position fields
                        // joined by '|' and no ';' at the end.
                        message += this.gameObject.transform.position.x + "|";
                        message += this.gameObject.transform.position.y + "|";
                        message += this.gameObject.transform.position.z;
                        GameManager.Instance.MessageToClient(tank.tank.index, message);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Tank")
        {
            if (fuel)
                other.gameObject.GetComponent<TankManager>().ConsumableFuel(value);
            else if (ammo)
                other.gameObject.GetComponent<TankManager>().ConsumableAmmo(value);
            else if (mine)
                other.gameObject.GetComponent<TankManager>().ConsumableMine(value);
            if (capturePrefab != null)
            {
                Instantiate(capturePrefab, transform.position, capturePrefab.transform.rotation);
            }

            // The clip plays at the CameraManager object's position, not at the crate.
            AudioSource.PlayClipAtPoint(captureAudio, CameraManager.Instance.transform.position, 1.0f);
            Destroy(this.gameObject);
        }
        else if (other.gameObject.GetComponent<StaticObstacles>() != null)
        {
            Debug.Log("Consumable - bati em um obstaculo, indo para outro lugar!");
            // The new spot is drawn from 10 to 110 on x and z, the same range ConsumableManager
            // spawns crates in.
            this.gameObject.transform.position = new Vector3(Random.Range(10f, 110f), 0, Random.Range(10f, 110f));
        }
    }
}
