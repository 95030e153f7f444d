/*
 * Places at most one obstacle per theme on a road segment. CreateObstacle picks a random entry
 * from the serialized obstacles, reparents it under an Obstacles object, and puts it in a lane at
 * a random distance ahead of the player, scaled by speed, before activating it. Entries are
 * existing objects that get moved and reactivated rather than instantiated. isThemeObstacleCreated
 * blocks further placement until it is reset through its property. isObstacleCreate tracks whether
 * an obstacle is currently out; DestroyObstacle clears it, and so does the obstacle itself once
 * passed.
 */
using System;
using UnityEngine;

internal sealed class ObstacleGenerator : MonoBehaviour
{
    private static ObstacleGenerator instance;
    [SerializeField]
    private GameObject[] obstacles;
    /// <summary>
    /// Gap in world units ahead of the player at top speed, scaled linearly by current speed over
    /// top speed.
    /// </summary>
    private float minimumPlayerDistance = 50f;
    private RoadProperties roadProperties;
    private ObstacleProperties obstacleProperties;
    private int selectedLaneNumber;
    private bool canObstacleCreate;
    private bool isObstacleCreate;
    private GameObject createdObstacle;
    private bool isThemeObstacleCreated;

    internal static ObstacleGenerator Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(ObstacleGenerator)) as ObstacleGenerator);
            if (instance != null)
                return instance;
            instance = new GameObject("ObstacleGenerator").AddComponent<ObstacleGenerator>();
            return instance;
        }
    }

    internal GameObject[] Obstacles
    {
        get
        {
            return this.obstacles;
        }
        set
        {
            this.obstacles = value;
        }
    }

    internal bool CanObstacleCreate
    {
        get
        {
            return this.canObstacleCreate;
        }
        set
        {
            this.canObstacleCreate = value;
        }
    }

    internal bool IsObstacleCreate
    {
        get
        {
            return this.isObstacleCreate;
        }
        set
        {
            this.isObstacleCreate = value;
        }
    }

    internal GameObject CreatedObstacle
    {
        get
        {
            return this.createdObstacle;
        }
        set
        {
            this.createdObstacle = value;
        }
    }

    internal bool IsThemeObstacleCreated
    {
        get
        {
            return this.isThemeObstacleCreated;
        }
        set
        {
            this.isThemeObstacleCreated = value;
        }
    }

    internal void CreateObstacle(GameObject road)
    {
        if (this.IsThemeObstacleCreated)
            return;
        // The road must carry RoadProperties; its lane x positions are used for placement.
        this.roadProperties = road.GetComponent<RoadProperties>();
        this.CreatedObstacle = this.Obstacle();
        this.SetProperties();
    }

    private GameObject Obstacle()
    {
        // Obstacles must be non-empty, because Random.Range(0, 0) returns 0 and the index would
        // fail. The upper bound is exclusive, so every entry is equally likely.
        return this.Obstacles[UnityEngine.Random.Range(0, this.Obstacles.Length)];
    }

    private Vector3 RandomPosition()
    {
        this.SelectLane();
        // Example: speed 30 with top speed 60 gives 30 * 50 / 60 = 25, so the obstacle lands
        // between 25 and 125 units ahead of the player.
        float safeDistance = PlayerControls.Instance.CurrentSpeed * this.minimumPlayerDistance / PlayerControls.Instance.GetComponent<VehicleProperties>().topSpeed;
        float zPosition = UnityEngine.Random.Range(PlayerControls.Instance.T.position.z + safeDistance, PlayerControls.Instance.T.position.z + safeDistance + 100f);
        return new Vector3(this.roadProperties.lanesXPosition[this.selectedLaneNumber], 0.1f, zPosition);
    }

    private void SetProperties()
    {
        // Properties are read first because SelectLane, reached through RandomPosition, needs
        // obstacleType and the stored laneNumber. The chosen lane is then written back.
        this.obstacleProperties = this.CreatedObstacle.GetComponent<ObstacleProperties>();
        this.CreatedObstacle.transform.parent = this.Parent();
        this.CreatedObstacle.transform.position = this.RandomPosition();
        this.obstacleProperties.laneNumber = this.selectedLaneNumber;
        this.CreatedObstacle.SetActive(true);
        this.IsObstacleCreate = true;
        this.isThemeObstacleCreated = true;
    }

    private void SelectLane()
    {
        // Lane-narrowing obstacles keep the lane already stored on them, so they return to the
        // same lane each time. Other types get a random lane index.
        this.selectedLaneNumber = this.obstacleProperties.obstacleType != ObstacleProperties.ObstacleTypes.LaneNarrowing ? UnityEngine.Random.Range(0, this.roadProperties.lanesXPosition.Length) : this.obstacleProperties.laneNumber;
    }

    private Transform Parent()
    {
        // GameObject.Find returns only active objects, so an inactive Obstacles object leads to a
        // new one being created.
        GameObject gameObject = GameObject.Find("Obstacles");
        if (gameObject != null)
            return gameObject.transform;
        return new GameObject("Obstacles").transform;
    }

    /// <summary>
    /// Only hides the obstacle and clears isObstacleCreate; isThemeObstacleCreated is left set.
    /// </summary>
    internal void DestroyObstacle()
    {
        if (this.CreatedObstacle == null)
            return;
        this.CreatedObstacle.SetActive(false);
        this.IsObstacleCreate = false;
    }
}
