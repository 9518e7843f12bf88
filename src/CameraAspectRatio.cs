/*
 * Caches its Camera and keeps a static zoom value; SetZoom changes that value and re-applies the
 * stored width and height through SetAllAspectRatio without changing resolution.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraAspectRatio : MonoBehaviour
{
    private Rect orgRect;

    Camera _camera;

    static float currentWidth;
    static float currentHeight;

    bool initialized;

    public static List<CameraAspectRatio> cameras = new List<CameraAspectRatio>();

    public static float zoomValue = 1;

    void Awake()
    {
    }

    public Camera GetCamera()
    {
        // Unity's bool check also treats a destroyed camera as missing and fetches it again.
        if (!_camera)
        {
            _camera = GetComponent<Camera>();
        }
        return _camera;
    }

    void Start()
    {
    }

    void Initialize()
    {
    }

    public static void SetAllAspectRatio(float width, float height, bool changeResolution = true)
    {
        
    }

    /// <summary>
    /// Turns fullscreen off for one frame, then back on.
    /// </summary>
    IEnumerator SetFullScreens()
    {
        Screen.fullScreen = false;
        yield return 0;
        Screen.fullScreen = true;
    }

    public static void SetZoom(float zoom)
    {
        // zoom is a change, not a target: for example, 1.0 + (−0.3) = 0.7, which the clamp raises
        // to 0.9.
        zoomValue += zoom;
        zoomValue = Mathf.Clamp(zoomValue, 0.9f, 1.0f);
        SetAllAspectRatio(currentWidth, currentHeight, false);
    }

   
    public void SetAspectRatio(float width, float height)
    {
    }
}
