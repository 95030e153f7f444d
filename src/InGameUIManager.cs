/*
 * Drives the in-game speed readout and two timed UI effects through a lazily found singleton.
 * RefreshSpeedLabel scales the player's current speed into a display number. The two coroutines
 * switch a speed-up object or four tweens on, wait, then switch them off, and callers must run
 * them with StartCoroutine for the waits to happen. The label, tween and object references are
 * assigned in the inspector and exposed through plain properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal sealed class InGameUIManager : MonoBehaviour
{
    private static InGameUIManager instance;
    private int speed;
    /// <summary>
    /// Label value shown when the player's current speed equals the vehicle's minimumSpeed;
    /// RefreshSpeedLabel scales linearly from it.
    /// </summary>
    private int minimumSpeedLabelThreshold = 60;
    /// <summary>
    /// Upper cap on the displayed number; faster readings still show this value.
    /// </summary>
    private int maximumSpeedLabelThreshold = 120;
    private int baseSpeedIncreaseValue = 20;

    [SerializeField]
    private UILabel speedLabel;

    [SerializeField]
    private TweenScale speedTextTweenScale;

    [SerializeField]
    private TweenScale speedLabelTweenScale;

    [SerializeField]
    private TweenColor speedTextTweenColor;

    [SerializeField]
    private TweenColor speedLabelTweenColor;

    [SerializeField]
    private GameObject speedUpGo;

    [SerializeField]
    private UILabel lifeCountLabel;

    [SerializeField]
    private GameObject roadWarnings;

    /// <summary>
    /// Returns the cached instance, else the first one found in the scene, else a new GameObject
    /// with a fresh component. A component created that way has none of the serialized references
    /// assigned, so the label, tween and object members stay null until set through the properties.
    /// </summary>
    internal static InGameUIManager Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = FindObjectOfType(typeof(InGameUIManager)) as InGameUIManager;

            if (instance != null)
                return instance;

            GameObject container = new GameObject("InGameUIManager");
            instance = container.AddComponent<InGameUIManager>();
            return instance;
        }
    }

    internal UILabel SpeedLabel
    {
        get
        {
            return speedLabel;
        }
        set
        {
            speedLabel = value;
        }
    }

    internal TweenScale SpeedTextTweenScale
    {
        get
        {
            return speedTextTweenScale;
        }
        set
        {
            speedTextTweenScale = value;
        }
    }

    internal TweenScale SpeedLabelTweenScale
    {
        get
        {
            return speedLabelTweenScale;
        }
        set
        {
            speedLabelTweenScale = value;
        }
    }

    internal TweenColor SpeedTextTweenColor
    {
        get
        {
            return speedTextTweenColor;
        }
        set
        {
            speedTextTweenColor = value;
        }
    }

    internal TweenColor SpeedLabelTweenColor
    {
        get
        {
            return speedLabelTweenColor;
        }
        set
        {
            speedLabelTweenColor = value;
        }
    }

    internal GameObject SpeedUpGo
    {
        get
        {
            return speedUpGo;
        }
        set
        {
            speedUpGo = value;
        }
    }

    internal UILabel LifeCountLabel
    {
        get
        {
            return lifeCountLabel;
        }
        set
        {
            lifeCountLabel = value;
        }
    }

    internal GameObject RoadWarnings
    {
        get
        {
            return roadWarnings;
        }
        set
        {
            roadWarnings = value;
        }
    }

    internal int MinimumSpeedLabelThreshold
    {
        get
        {
            return minimumSpeedLabelThreshold;
        }
        set
        {
            minimumSpeedLabelThreshold = value;
        }
    }

    internal int MaximumSpeedLabelThreshold
    {
        get
        {
            return maximumSpeedLabelThreshold;
        }
        set
        {
            maximumSpeedLabelThreshold = value;
        }
    }

    internal int BaseSpeedIncreaseValue
    {
        get
        {
            return baseSpeedIncreaseValue;
        }
        set
        {
            baseSpeedIncreaseValue = value;
        }
    }

    internal void RefreshSpeedLabel(VehicleProperties vehicleProperties)
    {
        // Linear scaling truncated to int: with minimumSpeed 20 and CurrentSpeed 30, 30 * 60 / 20
        // gives 90, while CurrentSpeed 50 gives 150, which the next line shows as 120. The speed
        // field keeps the uncapped value.
        speed = (int)((PlayerControls.Instance.CurrentSpeed * this.MinimumSpeedLabelThreshold) / vehicleProperties.minimumSpeed);
        SpeedLabel.text = speed <= this.maximumSpeedLabelThreshold ? speed.ToString() : this.maximumSpeedLabelThreshold.ToString();
    }

    internal IEnumerator SetSpeedUpLabelActivation()
    {
        SpeedUpGo.SetActive(true);

        // Waits as long as the "animSpeedUp" clip on the object's legacy Animation component, so
        // the object hides when that clip ends; a clip with that name must exist.
        yield return new WaitForSeconds(SpeedUpGo.animation["animSpeedUp"].length);

        SpeedUpGo.gameObject.SetActive(false);
    }

    internal IEnumerator ActivateSpeedLabelTween()
    {
        this.SpeedLabelTweenScale.enabled = true;
        this.SpeedTextTweenScale.enabled = true;
        this.SpeedLabelTweenColor.enabled = true;
        this.SpeedTextTweenColor.enabled = true;

        // All four tweens run together for one second of scaled game time, then are disabled
        // together.
        yield return new WaitForSeconds(1.0f);

        this.SpeedLabelTweenScale.enabled = false;
        this.SpeedTextTweenScale.enabled = false;
        this.SpeedLabelTweenColor.enabled = false;
        this.SpeedTextTweenColor.enabled = false;
    }
}
