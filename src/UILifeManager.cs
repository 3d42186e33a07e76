/*
 * Keeps a floating life bar over each tank on screen. PlaceLifeBars creates one bar for each tank
 * that exists at that moment, links bar and tank both ways, and only then turns on monitoring.
 * Each Update projects every tank's position to screen space, places the life, fuel and name parts
 * above it and sets the fill amounts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILifeManager : MonoBehaviour
{
    public UILife lifeBarPrefab;
    public GameObject healthBarParentObject;

    List<UILife> lifeBars;

    bool isMonitoring = false;

    private static UILifeManager instance;
    public static UILifeManager Instance { get { return instance; } }

    private void Awake()
    {
        instance = this;
    }

    public void PlaceLifeBars()
    {
        lifeBars = new List<UILife>();
        TankManager[] tanks = FindObjectsOfType<TankManager>();

        for (int i = 0; i < tanks.Length; i++)
        {
            tanks[i].uiLifeBar = Instantiate(lifeBarPrefab, healthBarParentObject.transform);
            tanks[i].uiLifeBar.SetTankReference(tanks[i]);

            tanks[i].uiLifeBar.nameText.text = tanks[i].tank.name;

            lifeBars.Add(tanks[i].uiLifeBar);
        }

        isMonitoring = true;
    }

    void Update()
    {
        if (!isMonitoring)
            return;

        for (int i = 0; i < lifeBars.Count; i++)
        {
            // Bars of destroyed tanks stay in the list, and these null checks skip them once Unity
            // has destroyed the bar or the tank.
            if (lifeBars[i] != null &&
                lifeBars[i].tankReference != null)
            {
                Vector3 screenPos = CameraManager.Instance.currentCamera.WorldToScreenPoint(lifeBars[i].tankReference.gameObject.transform.position);

                foreach(RectTransform rect in lifeBars[i].life.GetComponentsInChildren<RectTransform>())
                {
                    // Offsets are screen pixels: the name sits 30 above, life 12 and fuel 6, all
                    // shifted 5 to the left.
                    rect.position = new Vector3(screenPos.x - 5, screenPos.y +12, 0);
                }
                foreach(RectTransform rect in lifeBars[i].fuel.GetComponentsInChildren<RectTransform>())
                {
                    rect.position = new Vector3(screenPos.x - 5, screenPos.y + 6, 0);
                }
                foreach(RectTransform rect in lifeBars[i].nameObj.GetComponentsInChildren<RectTransform>())
                {
                    rect.position = new Vector3(screenPos.x - 5, screenPos.y + 30, 0);
                }



                // Life is shown as a share of the starting life and fuel as a share of the
                // maximum, so 40 of 100 fills 0.4.
                lifeBars[i].currentLifeImage.fillAmount = lifeBars[i].tankReference.life / SettingsManager.tankInitialLife;
                lifeBars[i].currentFuelImage.fillAmount = lifeBars[i].tankReference.fuel / SettingsManager.tankMaxFuel;
            }
        }
    }
}
