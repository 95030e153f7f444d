/*
 * Drives the player's car each frame: it ramps CurrentSpeed up or down one unit at a time, moves
 * the car forward, steers it from device tilt, and swaps the engine sound to match. Update runs
 * SetSpeed, the forward move and the steering only once the camera's opening animation has
 * finished. Trigger callbacks react to roads, roadblocks, warnings and speed-up pickups.
 * ReduceLife sets the respawn flag that freezes the car, and Respawn then slides it back in front
 * of the camera. The sound coroutines are started and stopped by name and share a set of start
 * flags, so each one runs only once per speed transition.
 */
using UnityEngine;
using System.Collections;

sealed class PlayerControls : MonoBehaviour
{
    private const float soundDelaySec = .5f;

    private static PlayerControls instance;
    /// <summary>
    /// Time.time of the last one-unit speed change. All four increase and decrease helpers read and
    /// write it, so at most one step happens per interval across all of them.
    /// </summary>
    private float passedTime;
    /// <summary>
    /// Seconds between nitro speed steps, set in Initialize from the vehicle's acceleration.
    /// </summary>
    private float speedIncreaseDelay;
    private float speedDecreaseDelay;
    /// <summary>
    /// Smallest absolute x tilt that counts as steering; anything below it straightens the car.
    /// </summary>
    private const float handlingThreshold = 0.03f;
    private const float respawnProtectionTime = 3f;
    /// <summary>
    /// Road the car is on now, replaced whenever a "Road" trigger is entered; TargetPosition reads
    /// its lane x positions.
    /// </summary>
    private RoadProperties currentRoadProperties;
    private float currentHandling;    
    private const float rotateSpeed = 10;
    private const int minimumSpeedThreshold = 30;
    /// <summary>
    /// Time of the last spark start; StopSparkSound waits until soundDelaySec after it.
    /// </summary>
    private float soundPassedTime;
    private bool isNitroSoundIncreased;
    /// <summary>
    /// Guards that stop SetSpeed from restarting the same sound routine every frame. Each routine
    /// sets its own flag and clears the others, so the next change of direction can start.
    /// </summary>
    private bool isSpeedUpSoundStart, isSlowDownSoundStart, isNitroSoundIncreaseStart, isMotorSoundDecreaseStart, isMotorSoundIncreaseStart;

    [SerializeField] private GameObject nitroGO;
    [SerializeField] private Animation accidentAnim;
    [SerializeField] private BoxCollider coinsCollider;
    [SerializeField] private GameObject shieldGO;   
    [SerializeField] private AudioClip[] audioClips = new AudioClip[2];

    [SerializeField] private ParticleSystem leftSparkParticle;
    [SerializeField] private ParticleSystem rightSparkParticle;
    [SerializeField] private ParticleSystem leftSparkParticleBig;
    [SerializeField] private ParticleSystem rightSparkParticleBig;
    [SerializeField] private AudioSource sparkAudio;

    private VehicleProperties playerVehicleProperties;
    private bool isSpeedLane;
    private bool isSpeedLaneSpeed;
    private bool isRespawn;
    private bool isRespawnProtection;
    private bool isInTunnel;
    private bool isAccidentDone;
    private bool canUseNitro;
    private int hittedObstacleLaneNumber;
    private float currentSpeed;
    private float speedMultiplier = 3;
    private bool isNitroEffectDone;
    private float passedTimeForRespawn;
    private Vector3 triggeredVehiclePos;
    private VehicleProperties trafficVehicleProperties;
    private string triggeredObstacleName;
    private bool isShieldProtection;

    internal static PlayerControls Instance
    {
        get
        {
            // Lazily finds a PlayerControls in the scene. If there is none, it creates a new
            // GameObject with the component, so this getter does not return null.
            if (instance == null)
                instance = FindObjectOfType(typeof(PlayerControls)) as PlayerControls;

            if (instance == null)
            {
                GameObject go = new GameObject("PlayerControls");
                instance = go.AddComponent<PlayerControls>();
            }

            return instance;
        }
    }

    internal GameObject NitroGO { get { return nitroGO; } set { nitroGO = value; } }
    internal Animation AccidentAnim { get { return accidentAnim; } set { accidentAnim = value; } }
    internal BoxCollider CoinsCollider { get { return coinsCollider; } set { coinsCollider = value; } }
    internal GameObject ShieldGO { get { return shieldGO; } set { shieldGO = value; } }
    internal AudioClip[] AudioClips { get { return audioClips; } set { audioClips = value; } }
    internal ParticleSystem LeftSparkParticle { get { return leftSparkParticle; } set { leftSparkParticle = value; } }
    internal ParticleSystem RightSparkParticle { get { return rightSparkParticle; } set { rightSparkParticle = value; } }
    internal ParticleSystem LeftSparkParticleBig { get { return leftSparkParticleBig; } set { leftSparkParticleBig = value; } }
    internal ParticleSystem RightSparkParticleBig { get { return rightSparkParticleBig; } set { rightSparkParticleBig = value; } }
    internal AudioSource SparkAudio { get { return sparkAudio; } set { sparkAudio = value; } }

    internal Transform T { get { return transform; } }
    internal Animation Anim { get { return animation; } }

    internal VehicleProperties PlayerVehicleProperties { get { return playerVehicleProperties; } set { playerVehicleProperties = value; } }
    internal bool IsSpeedLane { get { return isSpeedLane; } set { isSpeedLane = value; } }
    internal bool IsSpeedLaneSpeed { get { return isSpeedLaneSpeed; } set { isSpeedLaneSpeed = value; } }
    internal bool IsRespawn { get { return isRespawn; } set { isRespawn = value; } }
    internal bool IsRespawnProtection { get { return isRespawnProtection; } set { isRespawnProtection = value; } }
    internal bool IsInTunnel { get { return isInTunnel; } set { isInTunnel = value; } }
    internal bool IsAccidentDone { get { return isAccidentDone; } set { isAccidentDone = value; } }
    internal bool CanUseNitro { get { return canUseNitro; } set { canUseNitro = value; } }
    internal int HittedObstacleLaneNumber { get { return hittedObstacleLaneNumber; } set { hittedObstacleLaneNumber = value; } }
    internal float CurrentSpeed { get { return currentSpeed; } set { currentSpeed = value; } }
    internal float SpeedMultiplier { get { return speedMultiplier; } set { speedMultiplier = value; } }
    internal bool IsNitroEffectDone { get { return isNitroEffectDone; } set { isNitroEffectDone = value; } }
    internal float PassedTimeForRespawn { get { return passedTimeForRespawn; } set { passedTimeForRespawn = value; } }
    internal Vector3 TriggeredVehiclePos { get { return triggeredVehiclePos; } set { triggeredVehiclePos = value; } }
    internal VehicleProperties TrafficVehicleProperties { get { return trafficVehicleProperties; } set { trafficVehicleProperties = value; } }
    internal string TriggeredObstacleName { get { return triggeredObstacleName; } set { triggeredObstacleName = value; } }
    internal bool IsShieldProtection { get { return isShieldProtection; } set { isShieldProtection = value; } }

    void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Mutes this object's AudioSource when sound effects are off; the sound routines below
        // also check the setting before starting.
        if (SoundManager.Instance.IsSoundFxOff())
            audio.volume = 0;

        PlayerVehicleProperties = T.GetComponent<VehicleProperties>();
        InGameUIManager.Instance.LifeCountLabel.text = "x " + PlayerVehicleProperties.lifeCount;
        passedTime = Time.time;
        
        // One speed unit per 1/(acceleration*4) seconds, so acceleration 5 gives a step every 0.05
        // s, or 20 units per second. Float division means an acceleration of 0 gives an infinite
        // delay and no nitro steps.
        speedIncreaseDelay = 1f / (PlayerVehicleProperties.acceleration * 4);
        speedDecreaseDelay = 1f / (PlayerVehicleProperties.deceleration * 4);
            
        // Starts from the first generated road, so RoadGenerator must have generated roads before
        // this runs.
        currentRoadProperties = RoadGenerator.Instance.generatedRoads[0].GetComponent<RoadProperties>();
    }

    void Update()
    {
        // Nothing moves while the game is over or paused, or before the player car has been
        // generated.
        if (GameManager.Instance.IsGameOver || GameManager.Instance.IsGamePaused || !PlayerGenerator.Instance.IsGenerated)
            return;
     
        if (CameraMovement.Instance.isInitialAnimDone)
        {
            UpdatePositionForward();
            UpdateMovement();
            InGameUIManager.Instance.RefreshSpeedLabel(PlayerVehicleProperties);
        }
        
        // Runs even before the camera animation is done, so the protection timer still expires.
        UpdateRespawnProtectionTime();
    }

    private void UpdatePositionForward()
    {
        // While respawning, both forward motion and speed changes stop, so CurrentSpeed is frozen
        // at its crash value.
        if (isRespawn)
            return;

        SetSpeed();   
        // Moves along the car's own forward axis, so the yaw from steering also drifts the car
        // sideways.
        T.position += T.forward * CurrentSpeed * Time.deltaTime;
    }

    private void UpdateMovement()
    {
        // Steering is blocked only while respawning after an accident; respawning alone does not
        // block it.
        if (IsRespawn && IsAccidentDone)
            return;

        if (!GameManager.Instance.IsGameStart)
            return;
        
        AndroidMovement();
    }

    private void UpdateRespawnProtectionTime()
    {
        // Protection ends 3 s after PassedTimeForRespawn, which this class never sets itself; it
        // only reads it.
        if (isRespawnProtection && Time.time > passedTimeForRespawn + respawnProtectionTime)
            isRespawnProtection = false;
    }

    private void StandaloneMovement()
    {
        float steerMove = Input.GetAxis("Horizontal") * PlayerVehicleProperties.handling * Time.deltaTime;
        T.Translate(steerMove, 0, 0);
    }

    private void AndroidMovement()
    {
        Vector3 dir = Vector3.zero;
        float sensitivity = 5f;
        
        // Scales the vehicle's handling by 10 to get the lateral speed factor for tilt steering.
        int handling = PlayerVehicleProperties.handling * 10;
        
        dir = Vector3.Lerp(dir, Input.acceleration, sensitivity * Time.deltaTime);
        Vector3 movement = new Vector3(dir.x, 0, 0);
        
        float tilt = Input.acceleration.x;

        // Clamps the lateral vector to length 1 so strong tilts cannot exceed the handling speed.
        if (movement.sqrMagnitude > 1)
            movement.Normalize();

        
        if (Mathf.Abs(tilt) > handlingThreshold)
        {
            // Multiplies by deltaTime before translating so the sideways speed does not depend on
            // frame rate.
            movement.x *= Time.deltaTime;
            T.Translate(movement * handling);
            
            // Target yaw in degrees is tilt times rotationAccuracy; for example, tilt 0.2 with
            // accuracy 30 aims at 6 degrees.
            float y = tilt * PlayerVehicleProperties.rotationAccuracy;
            Quaternion direction = Quaternion.Euler(0, y, 0);
            // Slerps by rotateSpeed*deltaTime, about 0.17 of the remaining angle per frame at 60
            // fps, so the yaw eases in rather than snapping.
            T.rotation = Quaternion.Slerp(T.rotation, direction, rotateSpeed * Time.deltaTime);           
        }
        else
        {
            // Below the threshold the car eases back to facing straight ahead using the same slerp
            // rate.
            Quaternion direction = Quaternion.Euler(0, 0, 0);
           T.rotation = Quaternion.Slerp(T.rotation, direction, rotateSpeed * Time.deltaTime);
        }   
    }

    private void SetSpeed()
    {
        // Outside a speed lane, speed is chosen from game state and input; inside one, this method
        // changes no speed and only handles sound and the nitro effect.
        if (!IsSpeedLane)
        {
            // Before the game starts, the car only climbs to minimumSpeed, one unit per 0.01 s.
            if (!GameManager.Instance.IsGameStart)
            {
                if (CurrentSpeed < PlayerVehicleProperties.minimumSpeed)
                    IncreaseSpeed(false);
            }
            else if (InputControls.Instance.MouseButtonPressing())
            {
                // Nitro unlocks once the car has reached minimumSpeed (see IncreaseSpeed) and is
                // cleared again by ReduceLife.
                if (CanUseNitro)
                {
                    // Holding the button accelerates toward maximumSpeed. If speed is already
                    // above it, for example after the base speed changes, it steps back down
                    // instead.
                    if (CurrentSpeed < PlayerVehicleProperties.maximumSpeed)
                    {
                        IncreaseSpeed(true);
                        NitroGO.SetActive(true);
                        
                        if (!isNitroSoundIncreaseStart && !SoundManager.Instance.IsSoundFxOff())
                            StartCoroutine("IncreaseNitroSound");
                    }
                    else if (CurrentSpeed > PlayerVehicleProperties.maximumSpeed)
                    {
                        DecreaseSpeed();
                        NitroGO.SetActive(false);
                        
                        if (!isMotorSoundDecreaseStart && !SoundManager.Instance.IsSoundFxOff())
                            StartCoroutine("DecreaseMotorSound");
                    }
                }
                else
                {
                    // Without nitro, holding the button acts like no input: speed settles back to
                    // minimumSpeed.
                    NitroGO.SetActive(false);
                    
                    if (CurrentSpeed > PlayerVehicleProperties.minimumSpeed)
                    {
                        if (!isMotorSoundDecreaseStart && !SoundManager.Instance.IsSoundFxOff())
                            StartCoroutine("DecreaseMotorSound");

                        // A speed-lane speed boost steps in 0.1 s intervals instead of the
                        // vehicle's deceleration delay.
                        if (IsSpeedLaneSpeed)
                            DecreaseSpecialPowerSpeed(0.1f);
                        else 
                            DecreaseSpeed();
                    }
                    else if (CurrentSpeed < PlayerVehicleProperties.minimumSpeed)
                    {
                        if (!isMotorSoundIncreaseStart && !SoundManager.Instance.IsSoundFxOff())
                            StartCoroutine("IncreaseMotorSound");

                        if (IsSpeedLaneSpeed)
                            IncreaseSpecialPowerSpeed(0.1f);
                        else 
                            IncreaseSpeed(false);
                    }
                }
            }
            else
            {
                NitroGO.SetActive(false);
                
                // With no input, speed drifts toward minimumSpeed from either side; at exactly
                // minimumSpeed nothing changes.
                if (CurrentSpeed > PlayerVehicleProperties.minimumSpeed)
                {
                    if (!isMotorSoundDecreaseStart && !SoundManager.Instance.IsSoundFxOff())
                        StartCoroutine("DecreaseMotorSound");

                    if (IsSpeedLaneSpeed)
                        DecreaseSpecialPowerSpeed(0.1f);
                    else 
                        DecreaseSpeed();
                }
                else if (CurrentSpeed < PlayerVehicleProperties.minimumSpeed)
                {
                    if (!isMotorSoundIncreaseStart && !SoundManager.Instance.IsSoundFxOff())
                        StartCoroutine("IncreaseMotorSound");

                    if (IsSpeedLaneSpeed)
                        IncreaseSpecialPowerSpeed(0.1f);
                    else 
                        IncreaseSpeed(false);
                }
            }
        }
        else
        {
            // Picks the lane sound from the obstacle name; any other name plays nothing.
            if (TriggeredObstacleName == "SpeedUp")
            {
                if (!isSpeedUpSoundStart && !SoundManager.Instance.IsSoundFxOff())
                    PlaySpeedLaneSound();
            }
            else if (TriggeredObstacleName == "SlowDown")
            {
                if (!isSlowDownSoundStart && !SoundManager.Instance.IsSoundFxOff())
                    PlaySpeedLaneSound();
            }
            
            // Keeps the nitro effect visible in a speed lane except while respawning.
            NitroGO.SetActive(!IsRespawn);
        }
    }
    
    internal IEnumerator Shield()
    {
        // While the shield is active, its button is disabled so the routine cannot overlap itself.
        // It then turns the shield and button back on and off after the wait.
        if (PowerUpControls.Instance.CanUseShield())
        {
            ShieldGO.SetActive(true);
            IsShieldProtection = true;
            PowerUpControls.Instance.ShieldButton.isEnabled = false;
            yield return new WaitForSeconds(rotateSpeed);
            ShieldGO.SetActive(false);
            IsShieldProtection = false;
            PowerUpControls.Instance.ShieldButton.isEnabled = true;
        }
        else
        {
            // When the shield cannot be used, the game is paused for the items screen instead.
            GameManager.Instance.PauseForItems();
        }
    }

    internal IEnumerator Respawn()
    {
        // Does nothing unless ReduceLife has already set the respawn flag, so this must be started
        // after the crash has been recorded.
        if (!IsRespawn)
            yield break;
        
        NitroGO.SetActive(false);
        IsSpeedLaneSpeed = false;
        
        yield return new WaitForSeconds(.5f);
        
        AccidentAnim.Play("animRespawn");
        
        // Puts the car at the road centre, level with the camera, and resets its yaw and the
        // child's scale.
        T.position = new Vector3(0, 0, CameraMovement.Instance.CamT.position.z);
        T.eulerAngles = Vector3.zero;
        GetComponentInChildren<RespawnController>().T.localScale = Vector3.one;
        
        // Slides forward 0.2 units per step until it is CarInterval ahead of the camera; an
        // interval of 6 takes 30 steps, each lasting at least one frame.
        while (T.position.z < CameraMovement.Instance.CamT.position.z + CameraMovement.Instance.CarInterval)
        {
            T.position += new Vector3(0, 0, 0.2f);
            yield return new WaitForSeconds(0.005f);
        }
        
        // Clearing both flags here re-enables forward motion, speed changes and steering.
        IsRespawn = false;
        IsAccidentDone = false;

        if (!SoundManager.Instance.IsSoundFxOff())
        {
            audio.clip = audioClips[0];
            audio.loop = true;
            audio.pitch = 1.2f;
            audio.Play();
        }
    }

    private IEnumerator IncreaseNitroSound()
    {
        // Only coroutines started by name are stopped here. This is why SetSpeed uses the string
        // form of StartCoroutine for the sound routines.
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("DecreaseMotorSound");
        StopCoroutine("PlaySpeedLaneSound");
        
        // Sets its flag before the checks below, so an early exit still leaves it set.
        isNitroSoundIncreaseStart = true;
        
        if (IsRespawn)
            yield break;
        
        if (IsAccidentDone)
            yield break;
        
        if (isNitroSoundIncreased)
            yield break;

        isSpeedUpSoundStart = false;
        isSlowDownSoundStart = false;
        isMotorSoundDecreaseStart = false;
        isMotorSoundIncreaseStart = false;

        // Switches to the looping nitro clip at index 1.
        audio.clip = AudioClips[1];
        audio.loop = true;
        audio.volume = 1;
        audio.pitch = 1.2f;
        audio.Play();
    }

    internal IEnumerator IncreaseMotorSound()
    {
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("DecreaseMotorSound");
        StopCoroutine("PlaySpeedLaneSound");
        
        isMotorSoundIncreaseStart = true;
        
        if (IsRespawn)
            yield break;
        
        if (IsAccidentDone)
            yield break;

        isNitroSoundIncreaseStart = false;
        isMotorSoundDecreaseStart = false;
        isSpeedUpSoundStart = false;
        isSlowDownSoundStart = false;

        // Switches to the looping base motor clip at index 0.
        audio.clip = AudioClips[0];
        audio.loop = true;
        audio.volume = 1;
        audio.pitch = 1.2f;
        audio.Play();
    }

    private IEnumerator DecreaseMotorSound()
    {
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("PlaySpeedLaneSound");
        
        isMotorSoundDecreaseStart = true;
        
        if (IsRespawn)
            yield break;
        
        if (isAccidentDone)
            yield break;
        
        isNitroSoundIncreaseStart = false;
        isMotorSoundIncreaseStart = false;
        isSpeedUpSoundStart = false;
        isSlowDownSoundStart = false;

        // Reads the playback sample position before the clip swap and writes it back after, so the
        // slow-down clip starts from the same point and the change is not heard as a restart.
        int prevAudioTimeSample = audio.timeSamples;
        audio.volume = 1;
        audio.pitch = 1.2f;
        audio.clip = AudioClips[4];
        audio.timeSamples = prevAudioTimeSample;
        audio.loop = false;
        
        audio.Play();

        // Waits for the one-shot clip to finish and then returns to the looping motor clip. If
        // another sound routine stops this one first, that return never happens.
        while (audio.isPlaying)
            yield return null;
            
        audio.clip = AudioClips[0];
        audio.loop = true;
        audio.Play();
    }

    /// <summary>
    /// Called directly rather than as a coroutine; it keeps the current clip and only changes its
    /// pitch and volume.
    /// </summary>
    private void PlaySpeedLaneSound()
    {
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("DecreaseMotorSound");
        
        if (IsRespawn)
            return;
        
        if (IsAccidentDone)
            return;

        isNitroSoundIncreaseStart = false;
        isNitroSoundIncreased = false;
        isMotorSoundIncreaseStart = false;
        isMotorSoundDecreaseStart = false;

        audio.loop = true;
        audio.volume = 1;
        
        switch (TriggeredObstacleName)
        {
            case "SpeedUp":
                isSlowDownSoundStart = false;
                isSpeedUpSoundStart = true;
                // A higher pitch for speed-up lanes and a lower one for slow-down lanes; the flags
                // keep SetSpeed from calling this again each frame.
                audio.pitch = 1.8f;
                break;
            case "SlowDown":
                isSpeedUpSoundStart = false;
                isSlowDownSoundStart = true;
                audio.pitch = 0.8f;
                break;
            default:
                break;
        }
    }

    internal void PlayTrafficAccidentSound()
    {
        if (SoundManager.Instance.IsSoundFxOff())
            return;

        // Stops every motor routine first so none of them can swap the crash clip out while it
        // plays.
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("DecreaseMotorSound");
        StopCoroutine("PlaySpeedLaneSound");
        // Plays the traffic crash clip at index 2 once, without looping.
        audio.loop = false;
        audio.pitch = 1.1f;
        audio.volume = 1;
        audio.clip = AudioClips[2];     
        audio.Play();
    }
    
    internal void PlayRoadblockAccidentSound()
    {
        if (SoundManager.Instance.IsSoundFxOff())
            return;
        
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("DecreaseMotorSound");
        StopCoroutine("PlaySpeedLaneSound");
        audio.loop = false;
        audio.pitch = 1.1f;
        audio.volume = 1;
        // Plays the roadblock crash clip at index 3 once, without looping.
        audio.clip = AudioClips[3];     
        audio.Play();
    }
    
    /// <summary>
    /// Stops the engine sound routines without touching the clip that is currently playing.
    /// </summary>
    internal void StopAllMotorSounds()
    {
        StopCoroutine("IncreaseNitroSound");
        StopCoroutine("IncreaseMotorSound");
        StopCoroutine("DecreaseMotorSound");
        StopCoroutine("PlaySpeedLaneSound");      
    }

    private float TargetPosition()
    {
        // Returns the x of the lane to the right of the hit lane, or the lane to its left when the
        // hit lane is the last one.
        if (HittedObstacleLaneNumber < currentRoadProperties.lanesXPosition.Length - 1)
            return currentRoadProperties.lanesXPosition[HittedObstacleLaneNumber + 1];
        
        return currentRoadProperties.lanesXPosition[HittedObstacleLaneNumber - 1];
    }

    internal void IncreaseBaseSpeed()
    {
        // Raises the base speed only while minimumSpeed is below 30, so repeated pickups stop
        // scaling after that point.
        if (PlayerVehicleProperties.minimumSpeed < minimumSpeedThreshold)
        {
            StartCoroutine(InGameUIManager.Instance.SetSpeedUpLabelActivation());
            StartCoroutine(InGameUIManager.Instance.ActivateSpeedLabelTween());

            // Scales minimumSpeed by (threshold+increase)/threshold before the threshold is
            // raised. For example, 20 with threshold 100 and increase 10 becomes 20*110/100 = 22.
            // The order matters, because raising the threshold first would give a different ratio.
            PlayerVehicleProperties.minimumSpeed = PlayerVehicleProperties.minimumSpeed *
             (InGameUIManager.Instance.MinimumSpeedLabelThreshold + InGameUIManager.Instance.BaseSpeedIncreaseValue)
                 / InGameUIManager.Instance.MinimumSpeedLabelThreshold;
         
            InGameUIManager.Instance.MinimumSpeedLabelThreshold += InGameUIManager.Instance.BaseSpeedIncreaseValue;
            
            // Scales maximumSpeed the same way with its own threshold, and then raises that
            // threshold.
            PlayerVehicleProperties.maximumSpeed = PlayerVehicleProperties.maximumSpeed *
             (InGameUIManager.Instance.BaseSpeedIncreaseValue + InGameUIManager.Instance.MaximumSpeedLabelThreshold) 
                 / InGameUIManager.Instance.MaximumSpeedLabelThreshold;
         
            InGameUIManager.Instance.MaximumSpeedLabelThreshold += InGameUIManager.Instance.BaseSpeedIncreaseValue;
            // Traffic gets faster together with the player so the gap between them stays similar.
            TrafficGenerator.Instance.SpeedDecreaseInterval += new Vector2(1, 1);
            TrafficGenerator.Instance.TrafficMinimumSpeed += 3f;
        }
    }

    private void IncreaseSpeed(bool isNitro)
    {
        if (IsSpeedLane)
            return;
        
        if (isNitro)
        {
            // The camera interval grows on every nitro call, including frames where the step below
            // is skipped.
            CameraMovement.Instance.IncreaseCarInterval();
            
            if (Time.time <= passedTime + speedIncreaseDelay)
                return;
        }
        else
        {
            // Non-nitro steps come at most once per 0.01 s, regardless of the vehicle's
            // acceleration.
            if (Time.time <= passedTime + 0.01)
                return;
        }

        CurrentSpeed++;
        passedTime = Time.time;
        
        // Reaching minimumSpeed is what first enables nitro.
        if (CurrentSpeed >= PlayerVehicleProperties.minimumSpeed)
            CanUseNitro = true;
    }

    internal void IncreaseSpecialPowerSpeed(float speedIncreaseTime)
    {
        // The caller chooses the interval; SetSpeed passes 0.1 s. These versions skip the
        // speed-lane check and the nitro unlock.
        if (Time.time <= passedTime + speedIncreaseTime)
            return;

        CurrentSpeed++;
        passedTime = Time.time;
    }

    private void DecreaseSpeed()
    {
        // Steps down one unit per speedDecreaseDelay seconds, which is derived from deceleration
        // the same way the increase delay is derived from acceleration.
        if (Time.time <= passedTime + speedDecreaseDelay)
            return;

        CurrentSpeed--;
        passedTime = Time.time;
    }

    internal void DecreaseSpecialPowerSpeed(float speedDecreaseTime)
    {
        if (Time.time <= passedTime + speedDecreaseTime)
            return;

        CurrentSpeed--;
        passedTime = Time.time;
    }

    private void OnTriggerEnter(Collider col)
    {
        switch (col.tag)
        {
            case "SpeedUp":
                // Disables the pickup's collider so a single pickup raises the base speed only
                // once.
                col.enabled = false;
                IncreaseBaseSpeed();
                break;
            case "Road":
                // Tracks the road under the car and sets the tunnel flag when the road's name
                // contains "Tunnel".
                currentRoadProperties = col.GetComponent<RoadProperties>();
                if (col.name.Contains("Tunnel"))
                    IsInTunnel = true;
                break;
            case "Roadblock":
                // Marks the accident before ReduceLife, so the Warning case below stops showing
                // warnings.
                IsAccidentDone = true;
                ReduceLife(col.tag);
                
                if (!SoundManager.Instance.IsSoundFxOff())
                    PlayRoadblockAccidentSound();
                
                InGameUIManager.Instance.RoadWarnings.SetActive(false);
                break;
            case "Warning":
                // The warning is shown only when no accident is in progress.
                InGameUIManager.Instance.RoadWarnings.SetActive(!IsAccidentDone);
                break;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        // Leaving a tunnel respawns traffic, turns on mist, clears coins and allows a new theme
        // obstacle.
        if (col.name.Contains("Tunnel"))
        {
            IsInTunnel = false;
            
            TrafficGenerator.Instance.GenerateVehicle(TrafficGenerator.Instance.GenerateCount);
            MistControls.Instance.ActivateMist();
            ObstacleGenerator.Instance.IsThemeObstacleCreated = false;
            CoinsGenerator.Instance.DestroyCoins();

            // Places an obstacle on the newest road only for even theme numbers, after the game
            // has started, and when obstacles are allowed.
            if (RoadGenerator.Instance.ThemeNumber % 2 == 0 && GameManager.Instance.IsGameStart &&
                ObstacleGenerator.Instance.CanObstacleCreate)
            {
                ObstacleGenerator.Instance.CreateObstacle(RoadGenerator.Instance
                                .generatedRoads[RoadGenerator.Instance.generatedRoads.Count - 1]);
            }
        }
        
        if (col.tag == "Warning")
            InGameUIManager.Instance.RoadWarnings.SetActive(false);
    }

    internal void ReduceLife(string colTag = null)
    {
        // Does nothing once lives reach zero, so lifeCount never goes negative here.
        if (PlayerVehicleProperties.lifeCount <= 0)
            return;
        
        NitroGO.SetActive(false);
        CanUseNitro = false;
        // Passing isAll turns off both big spark emitters and starts stopping the spark sound.
        SetSparksActivation(false, false, true);
        
        // Any tag other than Roadblock or Obstacle, including null, gets a traffic crash
        // animation.
        if (colTag == "Roadblock")
            accidentAnim.Play(RoadAccidentAnimation());
        else if (colTag == "Obstacle")
            accidentAnim.Play(ObstacleAccidentAnimation());
        else 
            accidentAnim.Play(TrafficAccidentAnimation());
        
        PlayerVehicleProperties.lifeCount--;
        InGameUIManager.Instance.LifeCountLabel.text = "x " + PlayerVehicleProperties.lifeCount;
        InGameUIManager.Instance.RoadWarnings.SetActive(false);
        // Freezes forward motion and lets the Respawn coroutine run.
        isRespawn = true;
    }
    
    private string TrafficAccidentAnimation()
    {
        // Side hits take priority: a vehicle more than 1 unit to the right or left gives a side
        // animation. Otherwise the animation depends on speed relative to maximumSpeed.
        if (TriggeredVehiclePos.x > T.position.x)
        {
            if (AccidentDirection(TriggeredVehiclePos.x) == AccidentDirections.Right)
                return "animRightHit";
        }
        
        if (TriggeredVehiclePos.x < T.position.x)
        {
            if (AccidentDirection(TriggeredVehiclePos.x) == AccidentDirections.Left)
                return "animLeftHit";
        }
        
        // With maximumSpeed 40, a speed of 40 or more gives the fast crash, 25 gives
        // BarrierCrash2, 15 gives BarrierCrash1, and exactly 20 falls through to GeneralCrash1. A
        // long vehicle overrides the last three.
        if (CurrentSpeed >= PlayerVehicleProperties.maximumSpeed)
            return "animFastCrash";
        
        if (TrafficVehicleProperties.isLongVehicle)
            return "animGeneralCrash2";
        
        if (CurrentSpeed > PlayerVehicleProperties.maximumSpeed / 2f)
            return "animBarrierCrash2";
        
        if (CurrentSpeed < PlayerVehicleProperties.maximumSpeed / 2f)
            return "animBarrierCrash1";
            
        return "animGeneralCrash1";
    }

    private string RoadAccidentAnimation()
    {
        // Chooses the animation by which side of the road centre, x = 0, the car is on.
        return T.position.x < 0 ? "animRoadCrashLeft" : "animRoadCrashRight";
    }

    private string ObstacleAccidentAnimation()
    {
        return "animBarrierCrash3";
    }

    internal AccidentDirections AccidentDirection(float trafficXPos)
    {
        // Only an x gap of more than 1 unit counts as a side hit; anything closer is head-on
        // (None).
        if (trafficXPos - T.position.x > 1)
            return AccidentDirections.Right;
        
        if (T.position.x - trafficXPos > 1)
            return AccidentDirections.Left;
        
        return AccidentDirections.None;
    }

    internal void SetSparksActivation(bool isActive = false, bool isDirectionLeft = false, bool isAll = false)
    {
        // Turning sparks on ducks the engine to half volume and restarts the spark sound. Turning
        // them off waits in StopSparkSound before restoring the volume.
        if (!SoundManager.Instance.IsSoundFxOff())
        {
            if (isActive)
            {
                audio.volume = 0.5f;
                soundPassedTime = Time.time;
                SparkAudio.Play();
            }
            else
            {
                StartCoroutine(StopSparkSound());
            }
        }

        // Sets one side's big emitter by direction; when isAll is set, both emitters are then set
        // below.
        if (isDirectionLeft)
            LeftSparkParticleBig.enableEmission = isActive;
        else
            RightSparkParticleBig.enableEmission = isActive;
        
        if (!isAll)
            return;

        LeftSparkParticleBig.enableEmission = isActive;
        RightSparkParticleBig.enableEmission = isActive;
    }

    private IEnumerator StopSparkSound()
    {
        // Waits until 0.5 s after the most recent spark start, so a short contact still plays the
        // spark sound for at least that long.
        while (Time.time < soundPassedTime + soundDelaySec)
            yield return null;
            
        audio.volume = 1;
        SparkAudio.Stop();
    }

    internal enum AccidentDirections { Left, Right, None }
}
