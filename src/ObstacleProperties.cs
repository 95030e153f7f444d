/*
 * Behaviour of one obstacle on the road. On player contact, speed lanes record the player's speed
 * and then push it each frame toward a level-scaled offset, while roadblocks and lane narrowings
 * cost a life and play a crash sound. The trigger callbacks only set flags. Update reads those
 * flags to drive PlayerControls, and it also hides the obstacle once it falls behind the camera,
 * clearing ObstacleGenerator's IsObstacleCreate. A lane-narrowing obstacle also hands its lane to
 * WarningController when it starts.
 */
using UnityEngine;

public sealed class ObstacleProperties : MonoBehaviour
{
    public ObstacleProperties.ObstacleTypes obstacleType;
    public int speedUpValue;
    public int slowDownValue;
    /// <summary>
    /// Added to the z position when testing whether the obstacle has fallen behind the camera.
    /// </summary>
    public float length;
    public float speedIncreaseRate;
    public float speedDecreaseRate;
    public GameObject warningSignal;
    public int laneNumber;
    private Vector2 offset;
    private bool isEnterTrigger;
    private float playerTriggeredSpeed;
    private bool isSlowDownLaneEnter;
    private bool isSlowDownLaneExit;
    private bool isSpeedUpLaneEnter;
    private bool isSpeedUpLaneExit;
    private float passedTime;
    private bool isAnimationBegin;

    internal GameObject GO
    {
        get
        {
            return this.gameObject;
        }
    }

    internal Transform T
    {
        get
        {
            return this.transform;
        }
    }

    /// <summary>
    /// Searched on each access, not cached.
    /// </summary>
    internal Renderer R
    {
        get
        {
            return this.GetComponentInChildren<Renderer>();
        }
    }

    private void Start()
    {
        this.Initialize();
    }

    /// <summary>
    /// Start runs once in a component's lifetime, so the warning is requested on the object's first
    /// activation only. Later reactivations by ObstacleGenerator do not repeat it.
    /// </summary>
    private void Initialize()
    {
        if (this.obstacleType != ObstacleProperties.ObstacleTypes.LaneNarrowing)
            return;
        WarningController.Instance.LaneNumber = this.laneNumber;
        WarningController.Instance.IsStartToWarn = true;
    }

    private void Update()
    {
        // The off-screen check runs first, and the speed handling still runs in the same frame
        // even if that check just deactivated the object.
        this.UpdateDestroyOperation();
        this.UpdatePlayerSpeed();
    }

    private void UpdatePlayerSpeed()
    {
        // While inside, SpeedUp lanes request increases and SlowDown lanes request decreases with
        // speedTime 0.05. After leaving, the opposite call is made with speedTime 1 and the same
        // rate.
        if (this.isEnterTrigger)
        {
            if (this.isSpeedUpLaneEnter)
            {
                this.SpeedUpPlayer(this.SpeedUpRate(), 0.05f);
                return;
            }
            if (!this.isSlowDownLaneEnter)
                return;
            this.SlowDownPlayer(this.SlowDownRate(), 0.05f);
        }
        else if (this.isSpeedUpLaneExit)
        {
            this.SlowDownPlayer(this.SpeedUpRate(), 1f);
        }
        else
        {
            if (!this.isSlowDownLaneExit)
                return;
            this.SpeedUpPlayer(this.SlowDownRate(), 1f);
        }
    }

    private void UpdateDestroyOperation()
    {
        // Example: at z 100 with length 20, the obstacle stays while the camera is at z 120 or
        // less and is hidden once it passes 120.
        if (this.T.position.z + this.length >= CameraMovement.Instance.CamT.position.z)
            return;
        this.GO.SetActive(false);
        ObstacleGenerator.Instance.IsObstacleCreate = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        // Contact is ignored while the player is shielded, under respawn protection or respawning.
        // No flags are set then, so the matching exit is ignored as well.
        if (!(col.tag == "Player") || PlayerControls.Instance.IsShieldProtection || (PlayerControls.Instance.IsRespawnProtection || PlayerControls.Instance.IsRespawn))
            return;
        this.DoTriggerEnterOperations();
    }

    private void OnTriggerExit(Collider col)
    {
        // Requires a counted entry, so an exit from a contact that was ignored on entry does
        // nothing.
        if (!(col.tag == "Player") || !this.isEnterTrigger || PlayerControls.Instance.IsRespawn)
            return;
        this.DoTriggerExitOperations();
    }

    private void DoTriggerEnterOperations()
    {
        this.isEnterTrigger = true;
        switch (this.obstacleType)
        {
            case ObstacleProperties.ObstacleTypes.SpeedUp:
                this.isSpeedUpLaneEnter = true;
                // The speed at entry is the base that SpeedUpPlayer and SlowDownPlayer measure
                // against.
                this.playerTriggeredSpeed = PlayerControls.Instance.CurrentSpeed;
                PlayerControls.Instance.TriggeredObstacleName = "SpeedUp";
                PlayerControls.Instance.IsSpeedLane = true;
                break;
            case ObstacleProperties.ObstacleTypes.SlowDown:
                this.isSlowDownLaneEnter = true;
                this.playerTriggeredSpeed = PlayerControls.Instance.CurrentSpeed;
                PlayerControls.Instance.TriggeredObstacleName = "SlowDown";
                PlayerControls.Instance.IsSpeedLane = true;
                break;
            case ObstacleProperties.ObstacleTypes.Roadblock:
            case ObstacleProperties.ObstacleTypes.LaneNarrowing:
                // Both blocking types share this path: the hit lane is set before ReduceLife, and
                // the crash sound is skipped when sound effects are off.
                PlayerControls.Instance.HittedObstacleLaneNumber = this.laneNumber;
                PlayerControls.Instance.ReduceLife("Obstacle");
                if (SoundManager.Instance.IsSoundFxOff())
                    break;
                PlayerControls.Instance.PlayTrafficAccidentSound();
                break;
        }
    }

    private void DoTriggerExitOperations()
    {
        PlayerControls.Instance.IsSpeedLane = false;
        PlayerControls.Instance.IsSpeedLaneSpeed = true;
        this.isEnterTrigger = false;
        switch (this.obstacleType)
        {
            case ObstacleProperties.ObstacleTypes.SpeedUp:
                this.isSpeedUpLaneExit = true;
                break;
            case ObstacleProperties.ObstacleTypes.SlowDown:
                this.isSlowDownLaneExit = true;
                break;
        }
    }

    private float SpeedUpRate()
    {
        // Example: level 3, speedIncreaseRate 2 and speedUpValue 10 give 3 * 2 + 10 = 16.
        return GameManager.Instance.LevelNumber * this.speedIncreaseRate + this.speedUpValue;
    }

    private float SlowDownRate()
    {
        return GameManager.Instance.LevelNumber * this.speedDecreaseRate + this.slowDownValue;
    }

    private void SpeedUpPlayer(float speedValue, float speedTime)
    {
        // Keeps requesting an increase while speed is below the target plus 0.5. Example: entered
        // at 40 with rate 16, the target is 56, and requests stop once speed reaches 56.5.
        if (PlayerControls.Instance.CurrentSpeed - (this.playerTriggeredSpeed + speedValue) >= 0.5f)
            return;
        PlayerControls.Instance.IncreaseSpecialPowerSpeed(speedTime);
    }

    private void SlowDownPlayer(float speedValue, float speedTime)
    {
        // Requests a decrease while speed is more than 0.5 above entry speed minus the rate.
        // Example: entered at 40 with rate 10, requests stop at 30.5 or below.
        if (PlayerControls.Instance.CurrentSpeed - (this.playerTriggeredSpeed - speedValue) <= 0.5f)
            return;
        PlayerControls.Instance.DecreaseSpecialPowerSpeed(speedTime);
    }

    public enum ObstacleTypes
    {
        SpeedUp,
        SlowDown,
        Roadblock,
        LaneNarrowing,
    }
}
