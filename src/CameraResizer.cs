/*
 * Sizes an orthographic camera once in Awake from the screen's height-to-width ratio and lifts it
 * to a matching height. A singleton accessor finds or creates the component.
 */
using UnityEngine;

sealed class CameraResizer : MonoBehaviour
{
    private static CameraResizer instance;

    #region Properties

    internal static CameraResizer Instance
    {
        get
        {
            // Found already.
            if (instance != null) {
                return instance;
            }

            instance = FindObjectOfType(typeof(CameraResizer)) as CameraResizer;
            if (instance != null) {
                return instance;
            }

            // Create new instance if one doesn't already exist.
            var singleton = new GameObject("CameraResizer");
            instance = singleton.AddComponent<CameraResizer>();
            
            return instance;
        }
    }
    
    internal Transform T { get { return transform; } }

    internal Camera Cam { get { return camera; }}
    #endregion

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // For 1080x1920 the ratio is about 1.778, giving size about 1.184 and camera y about
        // 2.667, with x and z kept.
        float cameraAspect = Screen.height / (float)Screen.width;
        Cam.orthographicSize = cameraAspect * 0.666F;
        Cam.transform.position = new Vector3(T.position.x, cameraAspect * 1.5F, T.position.z);
    }
}
