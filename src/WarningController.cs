/*
 * Shows the lane warning sign. A caller sets LaneNumber and IsStartToWarn, and on the next Update
 * the label is moved over that lane, enabled, and its animation played. The label is hidden again
 * once the animWarning clip's length has passed since the start, and on every frame while the game
 * is over.
 */
using UnityEngine;

internal sealed class WarningController : MonoBehaviour
{
    private static WarningController instance;
    [SerializeField]
    private UISprite warningLabel;
    /// <summary>
    /// Time.time when the current warning started, compared with the clip length to decide when to
    /// hide the label.
    /// </summary>
    private float passedTime;
    private bool isAnimationBegin;
    private bool isStartToWarn;
    private int laneNumber;

    internal static WarningController Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(WarningController)) as WarningController);
            if (instance != null)
                return instance;
            instance = new GameObject("WarningController").AddComponent<WarningController>();
            return instance;
        }
    }

    internal bool IsStartToWarn
    {
        get
        {
            return this.isStartToWarn;
        }
        set
        {
            this.isStartToWarn = value;
        }
    }

    internal int LaneNumber
    {
        get
        {
            return this.laneNumber;
        }
        set
        {
            this.laneNumber = value;
        }
    }

    internal UISprite WarningLabel
    {
        get
        {
            return this.warningLabel;
        }
        set
        {
            this.warningLabel = value;
        }
    }

    private Transform T
    {
        get
        {
            return this.transform;
        }
    }

    private Animation Animation
    {
        get
        {
            // Returns the Animation on this same GameObject through the component's animation
            // property.
            return this.animation;
        }
    }

    private void Update()
    {
        this.UpdateWarnings();
    }

    private void UpdateWarnings()
    {
        if (GameManager.Instance.IsGameOver)
            this.WarningLabel.enabled = false;
        if (this.IsStartToWarn)
            this.StartWarnings();
        // Hides the label once Time.time passes start plus clip length while a warning is running.
        // Example: a 1.5 s clip started at 10 hides on the first frame after 11.5.
        if (this.Animation["animWarning"].length + this.passedTime >= Time.time || !this.isAnimationBegin)
            return;
        this.WarningLabel.enabled = false;
        this.isAnimationBegin = false;
    }

    private void StartWarnings()
    {
        this.SetLane();
        this.WarningLabel.enabled = true;
        this.Animation.Play();
        this.passedTime = Time.time;
        this.isAnimationBegin = true;
        // Cleared here so that a single request plays once.
        this.IsStartToWarn = false;
    }

    private void SetLane()
    {
        // Lanes 0, 1 and 2 map to x -125, 0 and 125 at height 100 in the parent's space; any other
        // number keeps the previous position.
        switch (this.LaneNumber)
        {
            case 0:
                this.T.localPosition = new Vector3(-125f, 100f, 0.0f);
                break;
            case 1:
                this.T.localPosition = new Vector3(0.0f, 100f, 0.0f);
                break;
            case 2:
                this.T.localPosition = new Vector3(125f, 100f, 0.0f);
                break;
        }
    }
}
