/*
 * Switches between an overhead camera and a tank-following camera on F1 and F2, stores the active
 * one in currentCamera for other scripts, and tells every tank canvas which layout to show.
 * Instance is set in Awake, so other scripts should read it only after that.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public Camera camera1;
    public Camera camera2;

    public Camera currentCamera;

    private static CameraManager instance;

    public static CameraManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        // currentCamera starts as camera1, but neither camera's active state is changed here.
        currentCamera = camera1;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            camera1.gameObject.SetActive(true);
            camera2.gameObject.SetActive(false);
            currentCamera = camera1;
            TankCanvasManager[] canvases = FindObjectsOfType<TankCanvasManager>();
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].ChangeToTopView();
            }

        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            camera1.gameObject.SetActive(false);
            camera2.gameObject.SetActive(true);
            currentCamera = camera2;
            // Each F2 press moves TankCamera on to the next tank, so repeated presses cycle
            // through them.
            camera2.gameObject.GetComponent<TankCamera>().ChangeView();
            TankCanvasManager[] canvases = FindObjectsOfType<TankCanvasManager>();
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].ChangeToPlayerView();
            }
        }
    }
}
