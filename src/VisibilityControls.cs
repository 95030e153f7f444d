/*
 * Tracks whether this object's renderer is seen by any camera, using Unity's OnBecameVisible and
 * OnBecameInvisible callbacks, which need a Renderer on the same GameObject.
 */
using UnityEngine;

internal sealed class VisibilityControls : MonoBehaviour
{
    private static VisibilityControls instance;
    private bool isVisible;

    /// <summary>
    /// The shared Instance reflects only the first component found in the scene, or a bare new one
    /// whose flag stays false.
    /// </summary>
    internal static VisibilityControls Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = FindObjectOfType(typeof(VisibilityControls)) as VisibilityControls;

            if (instance != null)
                return instance;

            GameObject container = new GameObject("VisibilityControls");
            instance = container.AddComponent<VisibilityControls>();
            return instance;
        }
    }

    internal bool IsVisible
    {
        get
        {
            return isVisible;
        }
        set
        {
            isVisible = value;
        }
    }

    void OnBecameVisible()
    {
        this.IsVisible = true;
    }

    void OnBecameInvisible()
    {
        this.IsVisible = false;
    }
}
