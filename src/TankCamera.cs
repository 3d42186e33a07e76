/*
 * Follows one tank at a time, chosen by ChangeView, which steps through the scene's tanks in turn.
 * Each frame the camera eases toward a point 12.5 units up and 20 behind on z while turning to
 * face the tank.
 */
using UnityEngine;

public class TankCamera : MonoBehaviour
{
    private TankManager chosenTank;
    private int whichTank;

    public void ChangeView()
    {
        TankManager[] tanks = FindObjectsOfType<TankManager>();
        if (tanks.Length == 0)
        {
            return;
        }
        if (whichTank >= tanks.Length)
        {
            whichTank = 0;
        }
        this.chosenTank = tanks[whichTank];
        whichTank++;
    }

    private void Update()
    {
        if (chosenTank != null)
        {
            iTween.LookUpdate(this.gameObject, iTween.Hash("looktarget", chosenTank.gameObject.transform.position, "time", 2f));
            iTween.MoveUpdate(this.gameObject, iTween.Hash("x", chosenTank.gameObject.transform.position.x, "y", 12.5f, "z", chosenTank.gameObject.transform.position.z - 20f, "time", 1f));
        }
    }
}
