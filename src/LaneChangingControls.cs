/*
 * Reacts to trigger contacts for a vehicle whose logic lives on a separate parent transform. Start
 * looks up TrafficControls and VehicleProperties on ParentT, and OnTriggerEnter then uses them to
 * start a lane change when an obstacle or a vehicle ahead is hit, and for some obstacle types also
 * switches the parent's action state.
 */
using UnityEngine;

internal sealed class LaneChangingControls : MonoBehaviour 
{
    private bool isHitObstacle;
    private bool isHitTraffic;
    private TrafficControls trafficControls;
    private VehicleProperties vehicleProperties;
    private int hittedObjectLaneNumber;
    private bool isDecreaseSpeed;
    
    [SerializeField]
    private Transform parentT;
    
    [SerializeField]
    private VisibilityControls visibilityControls;
    
    internal Transform T
    {
        get
        {
            return transform;
        }
    }
    
    internal Transform ParentT 
	{
        get 
        { 
            return parentT;
        }
        
        set 
        { 
            parentT = value;
        }
    }
    
    internal VisibilityControls VisibilityControls 
	{
        get 
        { 
            return visibilityControls;
        }
        
        set 
        { 
            visibilityControls = value;
        }
    }

    private void Start()
    {
        Initialize();
    }
    
    private void Initialize()
    {
        // ParentT must be assigned before Start runs, since both lookups go through it and
        // OnTriggerEnter uses their results.
        trafficControls = ParentT.GetComponent<TrafficControls>();
        vehicleProperties = ParentT.GetComponent<VehicleProperties>();
    }

    private void OnTriggerEnter(Collider col)
    {
        switch (col.tag)
        {
            case "Obstacle":
                ObstacleProperties obstacleProperties = col.GetComponent<ObstacleProperties>();
                SetTriggerOptions(obstacleProperties);
                // Every obstacle sets IsBeginLaneChanging, even one whose type SetTriggerOptions
                // does not handle.
                trafficControls.IsBeginLaneChanging = true;
                break;

            case "Traffic":
                // Only traffic with a greater z than ParentT counts as ahead. Its top speed minus
                // a random integer from 1 to 4 (Random.Range excludes 5) becomes this vehicle's
                // top speed, so a car ahead at 20 gives 16 to 19.
                if (col.transform.position.z > ParentT.position.z)
                {
                    vehicleProperties.topSpeed = col.GetComponent<VehicleProperties>().topSpeed - Random.Range(1, 5);
                    trafficControls.IsBeginLaneChanging = true;
                }
                break;
        }
    }

    private void SetTriggerOptions(ObstacleProperties obstacleProperties)
    {
        switch (obstacleProperties.obstacleType)
        {
            case ObstacleProperties.ObstacleTypes.Roadblock:
            case ObstacleProperties.ObstacleTypes.LaneNarrowing:
                trafficControls.IsSetTargetLanePos   = false;
                hittedObjectLaneNumber               = obstacleProperties.laneNumber;

                if (hittedObjectLaneNumber == trafficControls.LaneNumber)
                {
                    trafficControls.CurrentActionState = TrafficControls.ActionStates.LaneChanging;
                }

                break;
        }
    }
}
