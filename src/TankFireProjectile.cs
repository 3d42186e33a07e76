/*
 * Moves a shot at shotSpeed in a straight line to a ground target using iTween. On arrival it
 * shows an explosion, damages every tank within shotDamageRadius, and tells the shooter about each
 * hit. An ammo crate within 2 units of the landing point also explodes, damages the same tanks
 * again, and is destroyed. StartCustom must be called after spawning, or the shot never moves.
 */
using UnityEngine;

public class TankFireProjectile : MonoBehaviour
{
    public AudioClip hitSound;

    public float speed;
    public GameObject hitExplosion;
    public float radiusOfExplosion = 12f;

    private Vector3 hitDestination;
    private int whoShotIndex;

    public void StartCustom(Vector3 destination, int whoShotMeIndex)
    {
        this.whoShotIndex = whoShotMeIndex;
        // This value is replaced below, so the shot travels to y 0 while its effects appear at y
        // 1.2.
        this.hitDestination = new Vector3(destination.x, 1.2f, destination.z);

        speed = SettingsManager.shotSpeed;

        Debug.Log("Tiro começou a andar");

        hitDestination = new Vector3(destination.x, 0, destination.z);

        // iTween calls ReachedDestination by name when the move ends; with linear easing, a
        // 40-unit shot at speed 20 takes 2 seconds.
        iTween.MoveTo(this.gameObject, iTween.Hash("position", hitDestination, "speed", speed, "oncompletetarget", this.gameObject, "oncomplete", "ReachedDestination", "easetype", iTween.EaseType.linear));
    }

    private void ReachedDestination()
    {
        Debug.Log("Tiro chegou no destino");
        Instantiate(hitExplosion, new Vector3(hitDestination.x, 1.2f, hitDestination.z), hitExplosion.transform.rotation);
        AudioSource.PlayClipAtPoint(hitSound, CameraManager.Instance.transform.position, 1.0f);
        // confere se alguém foi atingido
        TankManager[] tanks = FindObjectsOfType<TankManager>();
        for (int i = 0; i < tanks.Length; i++)
        {
            // Distance is measured from the shot's position on arrival: with radius 12, a tank 11
            // units away is hit and one 12 units away is not.
            if (Vector3.Distance(this.gameObject.transform.position, tanks[i].gameObject.transform.position) < SettingsManager.shotDamageRadius)
            {
                Debug.Log("Tiro achou alguém, dando dano!");
                // No tank is excluded, so the shooter's own tank is damaged if it stands within
                // range.
                tanks[i].TakeDamage(SettingsManager.shotDamage, whoShotIndex);
                // Message form is "youhavehitenemy3at|x|y|z", with the target's index written into
                // the tag without a separator.
                string hitMessage = "youhavehitenemy" + tanks[i].tank.index.ToString() + "at|" + tanks[i].gameObject.transform.position.x.ToString() + 
                                                "|" + tanks[i].gameObject.transform.position.y.ToString() + 
                                                "|" + tanks[i].gameObject.transform.position.z.ToString();
                GameManager.Instance.MessageToClient(whoShotIndex, hitMessage);
            }
        }

        Consumable[] consumables = FindObjectsOfType<Consumable>();
        for (int i = 0; i < consumables.Length; i++)
        {
            // Only ammo crates react to shots; fuel and mine crates in range are untouched.
            if (consumables[i].ammo)
            {
                if (Vector3.Distance(this.gameObject.transform.position, consumables[i].gameObject.transform.position) < 2)
                {
                    Instantiate(hitExplosion, new Vector3(hitDestination.x, 1.2f, hitDestination.z), hitExplosion.transform.rotation);
                    Instantiate(hitExplosion, new Vector3(hitDestination.x - 1f, 1.2f, hitDestination.z), hitExplosion.transform.rotation);
                    Instantiate(hitExplosion, new Vector3(hitDestination.x + 1f, 1.2f, hitDestination.z), hitExplosion.transform.rotation);
                    Instantiate(hitExplosion, new Vector3(hitDestination.x, 1.2f, hitDestination.z + 1f), hitExplosion.transform.rotation);
                    Instantiate(hitExplosion, new Vector3(hitDestination.x, 1.2f, hitDestination.z - 1f), hitExplosion.transform.rotation);

                    for (int j = 0; j < 5; j++)
                    {
                        AudioSource.PlayClipAtPoint(hitSound, CameraManager.Instance.transform.position, 1.0f);
                    }
                    // confere se alguém foi atingido
                    TankManager[] tanks2 = FindObjectsOfType<TankManager>();
                    for (int j = 0; j < tanks2.Length; j++)
                    {
                        if (Vector3.Distance(this.gameObject.transform.position, tanks2[j].gameObject.transform.position) < SettingsManager.shotDamageRadius)
                        {
                            Debug.Log("Tiro achou alguém, dando dano!");
                            // A tank in range takes shotDamage above plus this damage, and takes
                            // it once more for each additional crate that explodes.
                            tanks2[j].TakeDamage(SettingsManager.ammoCrateDamageWhenExploded, whoShotIndex);
                            string hitMessage = "youhavehitenemy" + tanks2[j].tank.index.ToString() + "at|" + tanks2[j].gameObject.transform.position.x.ToString() +
                                                            "|" + tanks2[j].gameObject.transform.position.y.ToString() +
                                                            "|" + tanks2[j].gameObject.transform.position.z.ToString();
                            GameManager.Instance.MessageToClient(whoShotIndex, hitMessage);
                        }
                    }
                    Destroy(consumables[i].gameObject);
                }
            }
        }

        UIManager.Instance.UpdateScoresValues();

        Destroy(this.gameObject);
    }
}
