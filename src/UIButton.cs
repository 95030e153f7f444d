using UnityEngine;

/// <summary>
/// This script makes it possible for a button to be disabled and gray out its sprite.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.grey;

    /// <summary>
    /// A disabled button snaps to disabledColor at once instead of running the base enable
    /// behaviour.
    /// </summary>
    protected override void OnEnable()
    {
        if (isEnabled)
        {
            base.OnEnable();
        }
        else
        {
            UpdateColor(false, true);
        }
    }

    /// <summary>
    /// OnHover triggers a color tween.
    /// </summary>

    public override void OnHover(bool isOver)
    {
        if (isEnabled) base.OnHover(isOver);
    }

    /// <summary>
    /// OnPress triggers a color tween.
    /// </summary>

    public override void OnPress(bool isPressed)
    {
        if (isEnabled) base.OnPress(isPressed);
    }

    /// <summary>
    /// Whether the button is currently active.
    /// </summary>

    public bool isEnabled
    {
        // Enabled state lives in the collider; without one the button always reads as disabled and
        // the setter does nothing.
        get
        {
            Collider col = collider;
            return col && col.enabled;
        }
        set
        {
            Collider col = collider;
            if (!col) return;

            // Only an actual change toggles the collider and starts a colour tween.
            if (col.enabled != value)
            {
                col.enabled = value;
                UpdateColor(value, false);
            }
        }
    }

    /// <summary>
    /// Update the button's visual state.
    /// </summary>

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        if (tweenTarget)
        {
            // Init runs once, before defaultColor is read.
            if (!mStarted)
            {
                mStarted = true;
                Init();
            }

            Color c = shouldBeEnabled ? defaultColor : disabledColor;
            TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);

            // The tween is created and then forced to its final colour and stopped, so the change
            // shows without the 0.15 second fade.
            if (immediate)
            {
                tc.color = c;
                tc.enabled = false;
            }
        }
    }
}
