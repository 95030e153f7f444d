/*
 * Thickens and clears scene fog over time by stepping RenderSettings.fogEndDistance. ActivateMist
 * starts a coroutine that lowers it toward 30, while DeactivateMist and RemoveFog start one that
 * raises it toward 300. The two coroutines are started and stopped by name, so each cancels the
 * other. They share isActive and the theme number at which mist last began, and each clearing that
 * finishes narrows the random theme gap before the next mist.
 */
using System;
using System.Collections;
using UnityEngine;

internal sealed class MistControls : MonoBehaviour
{
    private static MistControls instance;
    /// <summary>
    /// Range for how many themes must pass after the last mist before another; both bounds shrink
    /// toward minimumActivateRate.
    /// </summary>
    private Vector2 activateRate = new Vector2(2f, 5f);
    private Vector2 minimumActivateRate = new Vector2(1f, 3f);
    private int lastActivatedThemeNumber;
    private bool isActive;

    internal static MistControls Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(MistControls)) as MistControls);
            if (instance != null)
                return instance;
            instance = new GameObject("MistControls").AddComponent<MistControls>();
            return instance;
        }
    }

    internal void ActivateMist()
    {
        // Mist starts only when the current theme exceeds the last one plus a random float drawn
        // from activateRate. Example: last theme 4 with range (2, 5) drawing 3.2 gives a threshold
        // of 7.2, so theme 8 qualifies and theme 7 does not.
        if (RoadGenerator.Instance.ThemeNumber <= this.lastActivatedThemeNumber + UnityEngine.Random.Range(this.activateRate.x, this.activateRate.y))
            return;
        // Both fog coroutines are started by name so that each can stop the other.
        this.StartCoroutine("DecreaseFog", 30f);
    }

    internal void DeactivateMist()
    {
        if (!this.isActive)
            return;
        this.StartCoroutine("IncreaseFog", 300f);
    }

    private IEnumerator DecreaseFog(float targetValue)
    {
        // A clearing still under way is stopped, as IncreaseFog stops the descent.
        this.StopCoroutine("IncreaseFog");
        this.isActive = true;
        this.lastActivatedThemeNumber = RoadGenerator.Instance.ThemeNumber;
        // Steps one unit every 0.015 s; going from 300 down to 30 takes 270 steps, a little over 4
        // s plus frame overhead.
        while (RenderSettings.fogEndDistance > targetValue)
        {
            RenderSettings.fogEndDistance--;
            yield return new WaitForSeconds(0.015f);
        }
    }

    private IEnumerator IncreaseFog(float targetValue)
    {
        this.StopCoroutine("DecreaseFog");
        this.isActive = false;
        while (RenderSettings.fogEndDistance < targetValue)
        {
            RenderSettings.fogEndDistance++;
            yield return new WaitForSeconds(0.015f);
        }
        // Only a clearing that runs to the end narrows the gap; one stopped by DecreaseFog does
        // not.
        this.SetActivateRate();
    }

    internal void RemoveFog()
    {
        if (PowerUpControls.Instance.CanUseFog())
            this.StartCoroutine("IncreaseFog", 300f);
        else
            GameManager.Instance.PauseForItems();
    }

    /// <summary>
    /// Example: (2, 5) becomes (1, 4), then (1, 3), and stays there.
    /// </summary>
    private void SetActivateRate()
    {
        if (this.activateRate.x > this.minimumActivateRate.x)
            --this.activateRate.x;
        if (this.activateRate.y <= this.minimumActivateRate.y)
            return;
        --this.activateRate.y;
    }
}
