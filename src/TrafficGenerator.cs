/*
 * Spawns traffic vehicles ahead of the player on the newest road segment, singly or in small
 * batches. GenerateVehicle(int) sets the batch size from the road theme and obstacle state. For
 * each car it picks a prefab and lets RandomPosition(int, int) choose lane and distance, using the
 * batch's first car as the reference, then hands the car to SetProperties. SetProperties stores
 * the lane, tracks the car in generatedVehicles, sets its top speed and rerolls the spawn delay,
 * then lets the game difficulty shorten spawn intervals and raise the batch size. Batch state
 * lives in fields shared across these calls, so they must run in that order.
 */
using UnityEngine;
using System.Collections.Generic;

internal sealed class TrafficGenerator : MonoBehaviour
{
    /// <summary>
    /// Upper end of the forward offset past the first car's Z for a second car placed in another
    /// lane.
    /// </summary>
    private const float currentSpawnPositionDistance = 30f;
    /// <summary>
    /// Seconds taken off both ends of the spawn interval per difficulty step.
    /// </summary>
    private const float spawnRateModifier = 0.2f;
    private const int maxVehicleCount = 3;

    private static TrafficGenerator instance;
    private Vector2 currentSpawnRateInterval;
    private int difficulty;
    private int laneNumber;
    private int currentDifficulty;
    /// <summary>
    /// Lane, Z and transform of the batch's first car are recorded in RandomPosition case 0 and
    /// used to place the second and third cars relative to it.
    /// </summary>
    private int firstSelectedLaneNumber;
    private float firstSelectedZPosition;
    private Transform firstSelectedVehicle;
    private VehicleProperties previousVehicleProperties;
    private TrafficControls currentTrafficControls;
    private float lastSpawnTime;
    private float currentSpawnRate;
    /// <summary>
    /// Set by the second car: true when it shares the first car's lane, which decides where a third
    /// car goes.
    /// </summary>
    private bool isSameLane;
    private GameObject selectedVehicle;

    [SerializeField]
    private float distanceToPlayer;

    [SerializeField]
    private Vector2 spawnRate;

    [SerializeField]
    private float trafficMinimumSpeed;

    [SerializeField]
    private GameObject[] vehiclesPrefabs;

    internal List<GameObject> generatedVehicles = new List<GameObject>();
    private int generationCountPercent = 50;
    /// <summary>
    /// Range subtracted from the player's minimumSpeed to get a lone traffic car's top speed; see
    /// SetSpeed.
    /// </summary>
    private Vector2 speedDecreaseInterval = new Vector2(4, 8);
    /// <summary>
    /// Raised by SetDifficulty on each difficulty change.
    /// </summary>
    private int generateCount = 2;

    /// <summary>
    /// Same lazy lookup as the UI singleton; a component created here has no prefabs or spawn rates
    /// assigned.
    /// </summary>
    internal static TrafficGenerator Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = FindObjectOfType(typeof(TrafficGenerator)) as TrafficGenerator;

            if (instance != null)
                return instance;

            GameObject container = new GameObject("TrafficGenerator");
            instance = container.AddComponent<TrafficGenerator>();
            return instance;
        }
    }

    internal float DistanceToPlayer
    {
        get
        {
            return distanceToPlayer;
        }
        set
        {
            distanceToPlayer = value;
        }
    }

    internal Vector2 SpawnRate
    {
        get
        {
            return spawnRate;
        }
        set
        {
            spawnRate = value;
        }
    }

    internal float TrafficMinimumSpeed
    {
        get
        {
            return trafficMinimumSpeed;
        }
        set
        {
            trafficMinimumSpeed = value;
        }
    }

    internal GameObject[] VehiclesPrefabs
    {
        get
        {
            return vehiclesPrefabs;
        }
        set
        {
            vehiclesPrefabs = value;
        }
    }

    /// <summary>
    /// Cleared after each batch; nothing in this class sets it back to true.
    /// </summary>
    internal bool IsReadyToNextVehicle { get; set; }

    internal Vector2 SpeedDecreaseInterval
    {
        get
        {
            return speedDecreaseInterval;
        }
        set
        {
            speedDecreaseInterval = value;
        }
    }

    internal int GenerateCount
    {
        get
        {
            return generateCount;
        }
        set
        {
            generateCount = value;
        }
    }

    /// <summary>
    /// True while the second or third car of a batch is set up, so SetSpeed takes their speed from
    /// the first car instead of the player.
    /// </summary>
    internal bool IsTwoCarGenerated { get; set; }

    private void Start()
    {
        this.Initialize();
    }

    /// <summary>
    /// Copies the inspector SpawnRate and rolls the first delay between its two ends, e.g.
    /// SpawnRate (2, 4) gives anything from 2 to 4 seconds.
    /// </summary>
    private void Initialize()
    {
        this.currentSpawnRateInterval = this.SpawnRate;
        this.currentSpawnRate = UnityEngine.Random.Range(this.SpawnRate.x, this.SpawnRate.y);
    }

    internal void GenerateVehicle()
    {
        // The prefab must be stored before RandomPosition() runs, since that reads its Y position.
        // This path picks no lane and reuses whatever laneNumber the last placement left, starting
        // at 0.
        this.selectedVehicle = this.GetRandomVehicle();
        var currentVehicle = Instantiate(this.selectedVehicle, this.RandomPosition(), Quaternion.identity) as GameObject;
        this.SetProperties(currentVehicle);
        this.lastSpawnTime = Time.time;
    }

    internal void GenerateVehicle(int generationCount)
    {
        // Skips the batch while two or more generated vehicles are tracked, or while the player is
        // in a tunnel.
        if (this.generatedVehicles.Count > 1)
            return;

        if (PlayerControls.Instance.IsInTunnel)
            return;

        this.IsTwoCarGenerated = false;

        // Themes below 3 and any active obstacle force single cars.
        if (RoadGenerator.Instance.ThemeNumber < 3)
            generationCount = 1;

        if (RoadGenerator.Instance.ThemeNumber < 2 && generationCount > 2)
            generationCount = 2;

        if (ObstacleGenerator.Instance.IsObstacleCreate)
            generationCount = 1;

        // Integer Random.Range excludes its upper bound and returns the lower one when both are
        // equal: generationCount 1 or 2 gives one car, 3 gives one or two, 4 gives up to three.
        int count = UnityEngine.Random.Range(1, generationCount);

        for (int i = 0; i < count; i++)
        {
            var vehiclePrefab = this.GetRandomVehicle();

            var currentVehicle = Instantiate(vehiclePrefab) as GameObject;

            // RandomPosition writes lane-change flags on currentTrafficControls, so it must point
            // at this car before the position is chosen.
            this.currentTrafficControls = currentVehicle.GetComponent<TrafficControls>();
            currentVehicle.transform.position = this.RandomPosition(i, count);
            if (i == 0 && count > 0)
            {
                this.previousVehicleProperties = currentVehicle.GetComponent<VehicleProperties>();
                this.firstSelectedVehicle = currentVehicle.transform;
            }
            // Set after RandomPosition, which clears it for the third car, so both later cars are
            // flagged before SetProperties runs.
            if (i >= 1)
                this.IsTwoCarGenerated = true;

            this.SetProperties(currentVehicle, count, i);
        }

        this.lastSpawnTime = Time.time;
        this.IsReadyToNextVehicle = false;
    }

    private bool IsSpawnTime()
    {
        // Strictly later than the delay: with lastSpawnTime 10 and currentSpawnRate 2.5 this
        // becomes true after 12.5 seconds.
        return Time.time > this.lastSpawnTime + this.currentSpawnRate;
    }

    private Vector3 RandomPosition()
    {
        // Uses the most recently generated road, DistanceToPlayer ahead of the player, in the lane
        // already held in laneNumber.
        var currentRoad = RoadGenerator.Instance.generatedRoads[RoadGenerator.Instance.generatedRoads.Count - 1];
        RoadProperties roadProp = currentRoad.GetComponent<RoadProperties>();

        float spawnZPosition = (PlayerControls.Instance.T.position.z + DistanceToPlayer);

        return new Vector3(roadProp.lanesXPosition[laneNumber], selectedVehicle.transform.position.y, spawnZPosition);
    }

    private Vector3 RandomPosition(int vehicleNum, int generationCount)
    {
        var currentRoad = RoadGenerator.Instance.generatedRoads[RoadGenerator.Instance.generatedRoads.Count - 1];
        RoadProperties roadProp = currentRoad.GetComponent<RoadProperties>();
        float spawnZPosition = 0;
        switch (vehicleNum)
        {
            case 0:
                // First car: any lane, uniformly, at DistanceToPlayer ahead; a lone car may change
                // lanes.
                this.laneNumber = UnityEngine.Random.Range(0, roadProp.lanesXPosition.Length);
                this.firstSelectedLaneNumber = laneNumber;
                spawnZPosition = (PlayerControls.Instance.T.position.z + DistanceToPlayer);
                this.firstSelectedZPosition = spawnZPosition;
                if (generationCount == 1)
                    currentTrafficControls.CanChangeLane = true;
                break;
            case 1:
                // Half the time the second car takes the first car's lane and Z while the first
                // car is pushed 15 to 29 units further ahead, so the second ends up behind it.
                int generationPercent = UnityEngine.Random.Range(0, 100);
                if (generationPercent < 50)
                {
                    this.laneNumber = this.firstSelectedLaneNumber;
                    this.firstSelectedVehicle.position += new Vector3(0, 0, UnityEngine.Random.Range(15, 30));
                    spawnZPosition = this.firstSelectedZPosition;
                    this.isSameLane = true;
                    if (generationCount == 2)
                        currentTrafficControls.CanChangeLane = true;
                }
                else
                {
                    // laneNumber still equals the first car's lane here, so this rerolls at least
                    // once and only ends if the road has two or more lanes.
                    while (this.laneNumber == this.firstSelectedLaneNumber)
                    {
                        this.laneNumber = UnityEngine.Random.Range(0, roadProp.lanesXPosition.Length);
                    }
                    spawnZPosition = UnityEngine.Random.Range(this.firstSelectedZPosition + 15, this.firstSelectedZPosition + TrafficGenerator.currentSpawnPositionDistance);
                    this.isSameLane = false;

                    // Two or more lanes away from the first car, this car may change lanes freely.
                    // In an adjacent lane it is steered one lane further away, unless it is at
                    // lane 0 or lane 2. Example: first car in lane 0 and this one in lane 1 gives
                    // target lane 2, while first in 1 and this in 0 or 2 gives no target and no
                    // lane change.
                    if (Mathf.Abs(laneNumber - this.firstSelectedLaneNumber) > 1)
                    {
                        currentTrafficControls.CanChangeLane = true;
                    }
                    else
                    {
                        if (this.firstSelectedLaneNumber > laneNumber)
                        {
                            if (laneNumber != 0)
                            {
                                currentTrafficControls.TargetLaneNumber = laneNumber - 1;
                                currentTrafficControls.IsSetTargetLane = true;
                                currentTrafficControls.CanChangeLane = true;
                            }
                        }
                        else
                        {
                            if (laneNumber != 2)
                            {
                                currentTrafficControls.TargetLaneNumber = laneNumber + 1;
                                currentTrafficControls.IsSetTargetLane = true;
                                currentTrafficControls.CanChangeLane = true;
                            }
                        }
                    }
                }
                break;
            case 2:
                // Cleared here, but GenerateVehicle(int) sets it again right after this call
                // returns.
                this.IsTwoCarGenerated = false;
                // The third car takes the arrangement the second did not use. If the second shared
                // the first car's lane, the third goes to another lane within 15 units past the
                // spawn distance. Otherwise the first car is pushed 15 to 29 units ahead and the
                // third takes its lane behind it.
                if (this.isSameLane)
                {
                    while (this.laneNumber == this.firstSelectedLaneNumber)
                    {
                        this.laneNumber = UnityEngine.Random.Range(0, roadProp.lanesXPosition.Length);
                    }
                    spawnZPosition = UnityEngine.Random.Range(
                        PlayerControls.Instance.T.position.z + DistanceToPlayer,
                        PlayerControls.Instance.T.position.z + DistanceToPlayer + 15);
                }
                else
                {
                    this.laneNumber = this.firstSelectedLaneNumber;
                    this.firstSelectedVehicle.position += new Vector3(0, 0, UnityEngine.Random.Range(15, 30));
                    spawnZPosition = PlayerControls.Instance.T.position.z + DistanceToPlayer;
                }
                break;
        }

        // Height is fixed at 0.01 here, unlike the prefab height used by the single-car overload.
        return new Vector3(roadProp.lanesXPosition[laneNumber], 0.01f, spawnZPosition);
    }

    private void SetProperties(GameObject vehicle, int generateCount = 1, int currentCarNum = 0)
    {
        var trafficControls = vehicle.GetComponent<TrafficControls>();

        // With exactly two cars, the second may change lanes when it shares the first car's lane.
        if (generateCount == 2)
        {
            if (currentCarNum == 1)
            {
                if (this.isSameLane)
                {
                    trafficControls.CanChangeLane = true;
                }
            }
        }

        // Takes the lane left by the last RandomPosition call, so placement must run first.
        trafficControls.LaneNumber = this.laneNumber;

        this.generatedVehicles.Add(vehicle);

        // Rerolled for every car, so in a batch only the last roll counts; it uses SpawnRate
        // before SetDifficulty below may lower it.
        this.currentSpawnRate = UnityEngine.Random.Range(this.SpawnRate.x, this.SpawnRate.y);

        this.SetSpeed(vehicle);

        this.SetSpawnRateDifficulty();

        this.SetDifficulty();
    }

    internal void SetTrafficSoundVolumeTo(float volume)
    {
        // Does nothing while sound effects are off; otherwise every tracked vehicle needs an
        // AudioSource.
        if (SoundManager.Instance.IsSoundFxOff())
            return;

        foreach (var trafficVehicle in this.generatedVehicles)
        {
            trafficVehicle.audio.volume = volume;
        }
    }

    private GameObject GetRandomVehicle()
    {
        // Uniform index over the prefabs; the array needs at least one entry, because
        // Random.Range(0, 0) returns 0.
        var randomVehicle = UnityEngine.Random.Range(0, this.vehiclesPrefabs.Length);

        return this.vehiclesPrefabs[randomVehicle];
    }

    internal void SetSpeed(GameObject vehicle)
    {
        var trafficVehicle = vehicle.GetComponent<VehicleProperties>();
        var playerVehicle = PlayerControls.Instance.GetComponent<VehicleProperties>();

        // Second and third cars get the first car's topSpeed minus 2, 3 or 4.
        if (this.IsTwoCarGenerated)
        {
            trafficVehicle.topSpeed = this.previousVehicleProperties.topSpeed - UnityEngine.Random.Range(2, 5);
        }
        else
        {
            // The float roll is truncated to int: minimumSpeed 50 and a roll of 5.7 give 45, and
            // if trafficMinimumSpeed is 47 the car gets 47 instead.
            int speed = playerVehicle.minimumSpeed - (int)UnityEngine.Random.Range(this.SpeedDecreaseInterval.x, this.SpeedDecreaseInterval.y);
            if (speed >= this.trafficMinimumSpeed)
            {
                trafficVehicle.topSpeed = speed;
            }
            else
            {
                trafficVehicle.topSpeed = (int)this.trafficMinimumSpeed;
            }
        }
    }

    private void SetSpawnRateDifficulty()
    {
        // Stops updating once the lower end has reached 0 or below.
        if (this.currentSpawnRateInterval.x <= 0)
            return;

        // Both ends are lowered by 0.2 per difficulty level from the current SpawnRate, e.g.
        // SpawnRate (3, 5) at difficulty 4 gives (2.2, 4.2).
        this.currentSpawnRateInterval = new Vector2(this.SpawnRate.x - (GameManager.Instance.Difficulty * TrafficGenerator.spawnRateModifier),
        this.SpawnRate.y - (GameManager.Instance.Difficulty * TrafficGenerator.spawnRateModifier));
    }

    private void SetDifficulty()
    {
        // Runs once per observed change, not once per level, so a jump from 1 to 3 counts as one
        // step. Each step lowers both ends of SpawnRate by 0.2 while the lower end is above 0.2,
        // so (0.5, 1.5) becomes (0.3, 1.3), then about (0.1, 1.1), and stays there.
        if (this.currentDifficulty != GameManager.Instance.Difficulty)
        {
            this.generationCountPercent += 2;
            this.currentDifficulty = GameManager.Instance.Difficulty;
            if (this.SpawnRate.x > TrafficGenerator.spawnRateModifier)
                this.SpawnRate -= new Vector2(TrafficGenerator.spawnRateModifier, TrafficGenerator.spawnRateModifier);
            // Caps the count at maxVehicleCount.
            if (this.generateCount < maxVehicleCount)
                this.generateCount++;
        }
    }

    private Transform Parent()
    {
        // Returns the active scene object named "Traffic", creating an empty one when
        // GameObject.Find finds none.
        GameObject newGameObject = GameObject.Find("Traffic");
        if (newGameObject != null)
        {
            return newGameObject.transform;
        }
        else
        {
            newGameObject = new GameObject("Traffic");
            return newGameObject.transform;
        }
    }
}
