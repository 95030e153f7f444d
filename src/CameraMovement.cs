/*
 * Keeps the main camera trailing the player along z at a gap that widens while nitro is on and
 * eases back afterward. On Start it plays the opening camera and traffic-lamp animations, and a
 * coroutine waits for the camera clip's length before it brings in the HUD, spawns the first
 * vehicle, starts the game and enables input. LateUpdate does nothing until that coroutine sets
 * isInitialAnimDone. IncreaseCarInterval widens the gap for its callers, and UpdateCarInterval
 * narrows it each frame and sets or clears the player's nitro-done flag on mouse release.
 */
using UnityEngine;

sealed class CameraMovement : MonoBehaviour
{
    private static CameraMovement instance;

    #region Properties

    internal static CameraMovement Instance
    {
        get
        {
            // Found already.
            if (instance != null) {
                return instance;
            }

            // Falls back to a CameraMovement already in the scene, then to a new GameObject that
            // carries one.
            instance = FindObjectOfType(typeof(CameraMovement)) as CameraMovement;
            if (instance != null) {
                return instance;
            }

            // Create new instance if one doesn't already exist.
            var singleton = new GameObject("CameraMovement");
            instance = singleton.AddComponent<CameraMovement>();
            
            return instance;
        }
    }

    internal float CarInterval { get { return carInterval;} set{carInterval = value;} }

    internal float InitialCarInterval { get { return initialCarInterval;} set{initialCarInterval = value;} }

    internal float CarIntervalIncreaseRate { get { return carIntervalIncreaseRate;} set{carIntervalIncreaseRate = value;} }

    internal GameObject TrafficLamp { get { return trafficLamp;} set{trafficLamp = value;} }
    
    internal Transform CamT { get { return Camera.main.transform; } }
    #endregion
    
    #region Variables

    [SerializeField]
    private float carInterval;

    private float initialCarInterval;

    [SerializeField]
    private GameObject trafficLamp;

    internal bool isInitialAnimDone = false;

    private float carIntervalIncreaseRate = 0.8F;

    #endregion
    
    void Start()
    {
        Initialize();
    }
    
    void LateUpdate()
    {
        // Following and gap updates stay off until WaitInitialAnimation sets the flag.
        if(!isInitialAnimDone) return;
        
        UpdatePosition();

        UpdateCarInterval();
    }

    void Initialize()
    {
        if(!isInitialAnimDone) PlayInitialAnimations();

        // The serialized gap becomes the baseline that the gap eases back to after nitro.
        InitialCarInterval = CarInterval;
    }

    void PlayInitialAnimations()
    {
        TrafficLamp.SetActive(true);

        CamT.animation.Play();
        TrafficLamp.animation.Play();

        StartCoroutine(WaitInitialAnimation());
    }

    System.Collections.IEnumerator WaitInitialAnimation()
    {
        if(isInitialAnimDone) yield break;

        // The wait lasts exactly the length of the camera's start clip.
        yield return new WaitForSeconds(CamT.animation["animGameStart"].length);
        isInitialAnimDone = true;

        GameManager.Instance.PlayHudAnimation("animHudBringIn");
        TrafficGenerator.Instance.GenerateVehicle();
        GameManager.Instance.IsGameStart = true;
        GameManager.Instance.SetInputControls(true);
    }

    void UpdatePosition()
    {
        if(PlayerControls.Instance.IsRespawn || GameManager.Instance.IsGameOver) return;

        // Only z changes: player z 50 with gap 4 puts the camera at z 46.
        CamT.position = new Vector3(CamT.position.x, 
                                    CamT.position.y,  
                                    PlayerControls.Instance.T.position.z - CarInterval);
    }

    internal void IncreaseCarInterval()
    {
        // Grows at 1.8 units per second up to baseline plus rate (4 to 4.8 with the default 0.8,
        // about 0.44 s). Once capped or nitro is done, it shrinks at 0.3 per second and marks
        // nitro done.
        if(CarInterval < (InitialCarInterval + CarIntervalIncreaseRate) && !PlayerControls.Instance.IsNitroEffectDone)
        {
            CarInterval += 1.8F * Time.deltaTime;
        }
        else if(CarInterval > InitialCarInterval)
        {
            CarInterval -= .3F * Time.deltaTime;
            PlayerControls.Instance.IsNitroEffectDone = true;
        }
    }

    void UpdateCarInterval()
    {
        if(InputControls.Instance.MouseButtonUp()) PlayerControls.Instance.IsNitroEffectDone = true;
        
        // Above the baseline a mouse release has just marked nitro done. At or below the baseline
        // the same release clears the flag again.
        if(CarInterval > InitialCarInterval)
        {
            CarInterval -= .3F * Time.deltaTime;
        }
        else if((CarInterval - InitialCarInterval) < 0.05F && InputControls.Instance.MouseButtonUp()) 
        {
            PlayerControls.Instance.IsNitroEffectDone = false;
        }
    }
}
