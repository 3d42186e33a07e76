/*
 * Drives one server-side tank. Awake loads its stats from SettingsManager and keeps one randomly
 * chosen model from tankOptions. Init then names the tank after its client. Move and Fire are
 * commands gated by fuel, by ammo and by a fire cycle that Invoke splits into a delay before the
 * shot and a cooldown after it. Update burns fuel once a second, turns the turret and reports
 * nearby live tanks to this tank's client. Damage and mines send text messages through
 * GameManager, credit the shooter's score and, at zero life, destroy the tank and its life bar.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using DigitalRuby.PyroParticles;

public class TankManager : MonoBehaviour
{
    public AudioClip deathSound;
    public AudioClip shotSound;
    public float timeToHit = 1f;
    /// <summary>
    /// Awake replaces this inspector value with the SettingsManager value, as it does for life,
    /// ammo and fuel.
    /// </summary>
    public float enemyAwareRadius = 15f;

    public float life = 100f;
    /// <summary>
    /// Seconds between the enemy-proximity reports sent from Update.
    /// </summary>
    public float messageRefreshRate = 0.5f;

    public GameObject canonBezzelPrefab;
    public GameObject deathExplosionPrefab;
    public TankFireProjectile tankFirePrefab;
    
    public float fuel = 20f;
    public int ammo;
    public int score;
    public int outlineSize = 10;

    /// <summary>
    /// The model kept by Awake. After Init it also carries the player's name, ip and index.
    /// </summary>
    public EachTank tank { get; private set; }

    [System.Serializable]
    public class EachTank
    {
        public string tankType;
        public string name;
        public string ip;
        public int index;

        public GameObject turretBase;
        public GameObject tankComplete;
        public Transform turretPoint;
    }

    /// <summary>
    /// State of the shot in progress. isFiring blocks new Fire calls, and target is where the
    /// turret aims and the projectile goes.
    /// </summary>
    [System.Serializable]
    public class EachTankFire
    {
        public bool isFiring;
        public Vector3 target = Vector3.zero;
    }

    public EachTank[] tankOptions;

    public Client tcpClient;

   

    NavMeshAgent navMeshAgent;

    [HideInInspector]
    public UILife uiLifeBar;

    Outline outline;

    EachTankFire fire;
    float refreshLastTimeCheck;

    /// <summary>
    /// Time of the last fuel deduction, set by Init and by each deduction in Update.
    /// </summary>
    float fuelLastTimeCheck;

    [HideInInspector]
    public bool isAlive;

    private void Awake()
    {
        life = SettingsManager.tankInitialLife;
        enemyAwareRadius = SettingsManager.tankEnemyPerceptionRadius;

        ammo = SettingsManager.tankInitialAmmo;

        fuel = SettingsManager.tankInitialFuel;

        isAlive = true;

        refreshLastTimeCheck = Time.time;


        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.speed = SettingsManager.tankSpeed;


        // Random.Range with int bounds excludes the maximum, so with three options selectedTank is
        // 0, 1 or 2.
        int selectedTank = Random.Range(0, tankOptions.Length);

        for (int i = 0; i < tankOptions.Length; i++)
        {
            if (i == selectedTank)
            {
                tankOptions[i].tankComplete.SetActive(true);
                tank = tankOptions[i];
            }
            else
            {
                // The unused models are destroyed rather than hidden.
                Destroy(tankOptions[i].tankComplete);
            }
        }

        fire = new EachTankFire();
    }


    public void Init(string playerName, string ip, int index)
    {
        tank.name = playerName;
        tank.ip = ip;

        // An empty player name falls back to the IP address.
        if (tank.name == "")
        {
            tank.name = ip;
        }

        tank.index = index;

        fuelLastTimeCheck = Time.time;
    }


    public void Move(Vector3 pos)
    {
        // A tank with 1 fuel or less ignores move orders, while Update only stops the agent at 0.
        if (fuel <= 1)
            return;

        navMeshAgent.SetDestination(pos);
        // Clears the stop that Update sets when fuel runs out.
        navMeshAgent.isStopped = false;
    }

    public void Fire(Vector3 pos)
    {
        if (fire.isFiring || ammo <= 0)
            return;

        ammo -= 1;

        if (ammo < 0)
            ammo = 0;


        fire.target = pos;

        fire.isFiring = true;


        // One third of the fire cycle passes before the shot and two thirds after it. With
        // tankFireRate 3 the projectile leaves after 0.99 s and isFiring clears 1.98 s later.
        Invoke("FireProjectile", SettingsManager.tankFireRate * 0.33f);
    }

    private void FireProjectile()
    {
        Debug.Log("Fired!");

        Instantiate(canonBezzelPrefab, tank.turretPoint.position, canonBezzelPrefab.transform.rotation);

        // Reads the target that Fire stored, because the shot happens after a delay. The
        // projectile also gets this tank's index.
        Instantiate(tankFirePrefab, tank.turretPoint.position, tankFirePrefab.transform.rotation).StartCustom(fire.target, tank.index);

        // The sound plays at the camera's position at full volume, so it is equally loud for every
        // tank.
        AudioSource.PlayClipAtPoint(shotSound, CameraManager.Instance.transform.position, 1f);

        Invoke("FireProjectileFinished", SettingsManager.tankFireRate * 0.66f);
    }

    void FireProjectileFinished()
    {
        fire.isFiring = false;
    }


    /// <summary>
    /// For each other live tank closer than enemyAwareRadius, sends this tank's client one
    /// enemyspotted|index|x|y|z| message. The coordinates are formatted with ToString's
    /// current-culture format.
    /// </summary>
    void CheckSurroundingEnemies()
    {
        TankManager[] tanks = FindObjectsOfType<TankManager>();

        for (int i = 0; i < tanks.Length; i++)
        {
            if (tanks[i] != this && tanks[i].isAlive)
            {
                if (Vector3.Distance(gameObject.transform.position, tanks[i].gameObject.transform.position) < enemyAwareRadius)
                {
                    string msg = "";
                    msg += "enemyspotted" + "|";
                    msg += tanks[i].tank.index + "|";
                    msg += tanks[i].gameObject.transform.position.x.ToString() + "|";
                    msg += tanks[i].gameObject.transform.position.y.ToString() + "|";
                    msg += tanks[i].gameObject.transform.position.z.ToString() + "|";

                    GameManager.Instance.MessageToClient(tank.index, msg);
                }
            }
        }
    }

    public void TakeDamage(float damage, int whoShotMeIndex)
    {
        // Hits on a dead tank are ignored, so a tank cannot die or give points twice in the second
        // before it is removed.
        if (!isAlive)
            return;


        string msg = "";
        msg += "damagetaken" + "|";
        msg += damage.ToString();

        GameManager.Instance.MessageToClient(tank.index, msg);
       

        TankManager[] tanks = FindObjectsOfType<TankManager>();

        // Every other tank whose index matches the shooter gets the hit bonus, so self-hits score
        // nothing.
        for (int i = 0; i < tanks.Length; i++)
        {
            if (tanks[i] != this && tanks[i].tank.index == whoShotMeIndex)
            {
                tanks[i].score += SettingsManager.scorePerHit;
            }
        }




        // Example: with 100 life and three hits of 40, life goes to 60, then 20, then -20, and the
        // third hit destroys the tank.
        life -= damage;

        if (life <= 0)
        {
            isAlive = false;

            msg = "youhavebeendestroyed";
            GameManager.Instance.MessageToClient(tank.index, msg);

            // Sent to index -1 rather than to this tank's client. With tank index 3 the text is
            // tank3wasdestroyed.
            msg = "tank" + tank.index.ToString() + "wasdestroyed";
            GameManager.Instance.MessageToClient(-1, msg);

            // The same shooter also gets the kill bonus, on top of the hit bonus added above.
            for (int i = 0; i < tanks.Length; i++)
            {
                if (tanks[i] != this && tanks[i].tank.index == whoShotMeIndex)
                {
                    tanks[i].score += SettingsManager.scorePerTankDestroyed;
                }
            }

            AudioSource.PlayClipAtPoint(deathSound, CameraManager.Instance.transform.position, 1f);

            Instantiate(deathExplosionPrefab, transform.position, deathExplosionPrefab.transform.rotation);

            // The life bar goes at once, while the tank object stays for one more second.
            Destroy(uiLifeBar.gameObject);

            Destroy(gameObject, 1f);
        }


    }


    /// <summary>
    /// Adds ammoCrateValue and caps the result at tankMaxAmmo. Example: with ammo 8, a crate value
    /// of 5 and a max of 10, ammo becomes 10.
    /// </summary>
    public void ConsumableAmmo(float value)
    {
        ammo += SettingsManager.ammoCrateValue;

        if (ammo >= SettingsManager.tankMaxAmmo)
        {
            ammo = SettingsManager.tankMaxAmmo;
        }

        string msg = "yougotammo";
        GameManager.Instance.MessageToClient(tank.index, msg);

    }
    /// <summary>
    /// Adds fuelCrateValue and caps the result at tankMaxFuel.
    /// </summary>
    public void ConsumableFuel(float value)
    {
        fuel += SettingsManager.fuelCrateValue;

        if (fuel > SettingsManager.tankMaxFuel)
        {
            fuel = SettingsManager.tankMaxFuel;
        }

        string msg = "yougotfuel";
        GameManager.Instance.MessageToClient(tank.index, msg);

    }

    public void ConsumableMine(float value)
    {
        // The mine notice goes out even to a dead tank, and only the damage below is skipped.
        string msg = "youhitamine";
        GameManager.Instance.MessageToClient(tank.index, msg);

        if (!isAlive)
            return;

        msg = "";
        msg += "damagetaken" + "|";
        msg += SettingsManager.mineCrateValue.ToString();

        GameManager.Instance.MessageToClient(tank.index, msg);

        // Mine damage credits no shooter, unlike TakeDamage.
        life -= SettingsManager.mineCrateValue;

        if (life <= 0)
        {
            isAlive = false;

            msg = "youhavebeendestroyed";
            GameManager.Instance.MessageToClient(tank.index, msg);

            msg = "tank" + tank.index.ToString() + "wasdestroyed";
            GameManager.Instance.MessageToClient(-1, msg);

            AudioSource.PlayClipAtPoint(deathSound, CameraManager.Instance.transform.position, 1f);

            Instantiate(deathExplosionPrefab, transform.position, deathExplosionPrefab.transform.rotation);

            Destroy(uiLifeBar.gameObject);

            Destroy(gameObject, 1f);
        }

    }

    private void OnDestroy()
    {
        // The death path may already have destroyed uiLifeBar. Unity's overloaded null check
        // treats a destroyed object as null.
        if (this != null &&
            uiLifeBar != null &&
            uiLifeBar.gameObject != null)
        {
            Destroy(uiLifeBar.gameObject);
        }
    }


    private void Update()
    {
        if(!isAlive)
            return;

        // Fuel is charged in whole steps once per second, not scaled by frame time. Example: with
        // 20 fuel and 2 per second, the agent stops after about 10 s.
        if (fuel > 0 && Time.time > fuelLastTimeCheck + 1f)
        {
            fuelLastTimeCheck = Time.time;

            fuel -= SettingsManager.tankFuelConsumptionPerSecond;

            if (fuel <= 0)
            {
                fuel = 0;

                navMeshAgent.isStopped = true;

            }
        }



        // While a shot is in progress, the turret tracks fire.target. Otherwise it eases back to
        // its local zero rotation.
        if (fire.isFiring)
        {
            iTween.LookUpdate(tank.turretBase,
                iTween.Hash(
                    "axis", "y",
                    "time", 5f,
                    "looktarget", fire.target));

        }
        else
        {
            iTween.RotateTo(tank.turretBase,
                iTween.Hash(
                    "axis", "y",
                    "time", 0.5f,
                    "islocal", true,
                    "rotation", Vector3.zero));
        }



        // Proximity reports are throttled to one per messageRefreshRate seconds.
        if (isAlive && Time.time > refreshLastTimeCheck + messageRefreshRate)
        {
            refreshLastTimeCheck = Time.time;

            CheckSurroundingEnemies();
        }


    }


}
