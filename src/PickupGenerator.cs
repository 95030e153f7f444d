/*
 * Places the single magnet pickup object. GenerateMagnet rolls against GenerationRate and, on
 * success, moves MagnetGO into a random lane a short way before the given z and activates it. The
 * same object is reused on each success.
 */
using System;
using UnityEngine;

internal sealed class PickupGenerator : MonoBehaviour
{
    private static PickupGenerator instance;
    private float currentPositionInterval;
    [SerializeField]
    private int generationRate;
    [SerializeField]
    private GameObject magnetGO;

    internal static PickupGenerator Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(PickupGenerator)) as PickupGenerator);
            if (instance != null)
                return instance;
            instance = new GameObject("PickupGenerator").AddComponent<PickupGenerator>();
            return instance;
        }
    }

    internal int GenerationRate
    {
        get
        {
            return this.generationRate;
        }
        set
        {
            this.generationRate = value;
        }
    }

    internal GameObject MagnetGO
    {
        get
        {
            return this.magnetGO;
        }
        set
        {
            this.magnetGO = value;
        }
    }

    internal void GenerateMagnet(float magnetZPos)
    {
        if (!this.IsGenerationTime())
            return;
        this.MagnetGO.transform.position = this.Position(true, magnetZPos);
        this.MagnetGO.SetActive(true);
    }

    private bool IsGenerationTime()
    {
        // Random.Range(0, 100) yields 0 to 99, so the chance is (GenerationRate + 1) in 100. A
        // rate of 20 gives 21 in 100, 99 or more always passes, and a negative rate never does.
        return UnityEngine.Random.Range(0, 100) <= this.GenerationRate;
    }

    private Vector3 Position(bool isMagnet, float magnetZPos = 0.0f)
    {
        // Lane index 0 to 2, so RoadGenerator.LanePositions needs at least three entries.
        int index = UnityEngine.Random.Range(0, 3);
        float xPosition = RoadGenerator.Instance.LanePositions[index];
        float zPosition;
        if (isMagnet)
        {
            // Integer range 10 to 34, so the magnet sits 10 to 34 units before magnetZPos.
            zPosition = magnetZPos - UnityEngine.Random.Range(10, 35);
        }
        else
        {
            // Non-magnet path: placed TrafficGenerator.DistanceToPlayer ahead of the player's z.
            zPosition = PlayerControls.Instance.T.position.z + TrafficGenerator.Instance.DistanceToPlayer;
        }
        return new Vector3(xPosition, 0.05f, zPosition);
    }
}
