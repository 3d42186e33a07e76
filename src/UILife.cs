/*
 * Holds one tank's overlay parts (life and fuel images and name) and the tank it follows, for
 * UILifeManager to place and fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILife : MonoBehaviour
{
    public Image currentLifeImage;
    public Image currentFuelImage;
    public Text nameText;

    public GameObject life;
    public GameObject fuel;
    public GameObject nameObj;

    [HideInInspector]
    public TankManager tankReference;



    public void SetTankReference(TankManager whichTank)
    {
        tankReference = whichTank;
    }
}
