/*
 * Drives the life and fuel bars above a tank. It has one canvas for the overhead view and one for
 * the follow view, switched by CameraManager. Each frame it fills the active bars and turns the
 * canvas to match the current camera's rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankCanvasManager : MonoBehaviour
{
    [System.Serializable]
    public class TankCanvas
    {
        public GameObject canvasObject;
        public Image lifeImage;
        public Image fuelImage;
        public Text nameText;
    }

    public TankCanvas canvasTop;
    public TankCanvas canvasPlayer;

    private TankCanvas currentCanvas;

    private TankManager tank;

    public void ChangeToTopView()
    {
        canvasTop.canvasObject.SetActive(true);
        canvasPlayer.canvasObject.SetActive(false);
        currentCanvas = canvasTop;
    }

    public void ChangeToPlayerView()
    {
        canvasPlayer.canvasObject.SetActive(true);
        canvasTop.canvasObject.SetActive(false);
        currentCanvas = canvasPlayer;
    }

    private void Start()
    {
        currentCanvas = canvasTop;
        canvasPlayer.canvasObject.SetActive(false);
        // Both canvases start hidden until F1 or F2 is pressed, though Update already fills the
        // top canvas's bars.
        canvasTop.canvasObject.SetActive(false);

        tank = gameObject.GetComponent<TankManager>();

    }

    private void Update()
    {
        // Example: life 50 with tankInitialLife 100 fills half the bar; fuel is measured against
        // tankMaxFuel.
        currentCanvas.lifeImage.fillAmount = tank.life / SettingsManager.tankInitialLife;
        currentCanvas.fuelImage.fillAmount = tank.fuel / SettingsManager.tankMaxFuel;

        currentCanvas.canvasObject.transform.LookAt(currentCanvas.canvasObject.transform.position + CameraManager.Instance.currentCamera.transform.rotation * Vector3.forward,
                                    CameraManager.Instance.currentCamera.transform.rotation * Vector3.up);

    }
}
