using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the game's cameras by name. The main, GUI and perspective cameras are made beside the
/// manager when the scene has none of that name: the main camera sees the world layers, the GUI
/// camera the UI and GUI layers (in screen units), the perspective camera the 3D characters.
/// </summary>
public class CameraManager : SingletonComponent<CameraManager>
{
    public const string MAIN_CAMERA_NAME = "MainCamera";
    public const string GUI_CAMERA_NAME = "GUICamera";
    public const string PERSPECTIVE_CAMERA_NAME = "PerspectiveCamera";

    private const float CAMERA_DISTANCE = 1000f;
    private const float MAIN_CAMERA_SIZE = 384f;

    private readonly Dictionary<string, Camera> m_Cameras = new Dictionary<string, Camera>();

    public Camera MainCamera
    {
        get { return this[MAIN_CAMERA_NAME]; }
    }

    public Camera GUICamera
    {
        get { return this[GUI_CAMERA_NAME]; }
    }

    /// <summary>
    /// The live camera of that name, or null.
    /// </summary>
    public Camera this[string cameraName]
    {
        get
        {
            Camera camera;

            if (!m_Cameras.TryGetValue(cameraName, out camera) || camera == null)
            {
                camera = null;

                foreach (Camera sceneCamera in FindObjectsOfType<Camera>())
                {
                    if (sceneCamera.name == cameraName)
                    {
                        camera = sceneCamera;
                        break;
                    }
                }

                m_Cameras[cameraName] = camera;
            }

            return camera;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (this[MAIN_CAMERA_NAME] == null)
        {
            Camera main = AddCamera(MAIN_CAMERA_NAME, true, MAIN_CAMERA_SIZE);
            main.tag = "MainCamera";
        }

        if (this[GUI_CAMERA_NAME] == null)
        {
            AddCamera(GUI_CAMERA_NAME, true, Screen.height * 0.5f);
        }

        if (this[PERSPECTIVE_CAMERA_NAME] == null)
        {
            AddCamera(PERSPECTIVE_CAMERA_NAME, false, 0f);
        }
    }

    private Camera AddCamera(string cameraName, bool orthographic, float orthographicSize)
    {
        GameObject owner = new GameObject(cameraName);
        owner.transform.SetParent(transform, false);
        owner.transform.position = new Vector3(0f, 0f, -CAMERA_DISTANCE);

        Camera camera = owner.AddComponent<Camera>();
        camera.orthographic = orthographic;
        camera.farClipPlane = CAMERA_DISTANCE * 2f;

        if (orthographic)
        {
            camera.orthographicSize = orthographicSize;
        }

        m_Cameras[cameraName] = camera;
        return camera;
    }
}
