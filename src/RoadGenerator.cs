/*
 * Lays road segments end to end along +Z ahead of the camera. When the camera passes the far end
 * of the oldest segment, that segment is removed and one new one is added. Each prefab in
 * roadPrefabsArray is used creationCount times. A tunnel comes next, the theme number rises, and
 * the following prefab takes over, wrapping back to the first after the last. A removed segment of
 * the current prefab goes to garbageRoadsList and is moved forward instead of creating a new copy.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

internal sealed class RoadGenerator : MonoBehaviour
{
	private static RoadGenerator instance;

	[SerializeField]
	internal GameObject[] roadPrefabsArray;
	[SerializeField]
	internal GameObject tunnelPrefab;
	
	internal List<GameObject> generatedRoads = new List<GameObject>();
	public List<GameObject> garbageRoadsList = new List<GameObject>();

	private int themeNumber = 1;
	
	private int totalGeneratedRoadCount;
	private bool isCurrentPrefabDone;
	private int currentPrefabGeneratedCount;
	private float initialRoadZPos;
	private RoadProperties initialGeneratedRoadProperties;
	private RoadProperties lastGeneratedRoadProperties;
	private int currentRoadArrayNum;
	[SerializeField]
	private Vector3 lanePositions;
	[SerializeField]
	private BoxCollider tunnelSpeedUpCollider;
	
	private bool isThemeDone;
	private bool isCreatedAllRoads;

	internal static RoadGenerator Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(RoadGenerator)) as RoadGenerator;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("RoadGenerator");
			instance = singletonObject.AddComponent<RoadGenerator>();
			
			return instance;
		}
	}

	internal Vector3 LanePositions
	{
		get { return lanePositions; }
		set { lanePositions = value; }
	}
	
	internal BoxCollider TunnelSpeedUpCollider
	{
		get { return tunnelSpeedUpCollider; }
		set { tunnelSpeedUpCollider = value; }
	}
	
	internal bool IsThemeDone
	{
		get { return isThemeDone; }
		set { isThemeDone = value; }
	}
	
	internal bool IsCreatedAllRoads
	{
		get { return isCreatedAllRoads; }
		set { isCreatedAllRoads = value; }
	}
	
	internal int ThemeNumber
	{
		get { return themeNumber; }
		set { themeNumber = value; }
	}
	
	/// <summary>
	/// The first road sits at Z 0 and the second at Z equal to the first's length.
	/// </summary>
	private void Awake()
	{
		CreateRoad(2);
	}

	private void Update()
	{
		UpdateRoads();
	}
	
	internal void CreateRoad(int roadCount = 1)
	{
		// Reuses the single tunnel object and adds only one piece whatever roadCount is. It skips
		// SetProperties, so it does not count toward the next prefab's creationCount. The pool is
		// cleared because its road belongs to the finished prefab.
		if (IsThemeDone)
		{
			tunnelPrefab.transform.position = Position();
			tunnelPrefab.SetActive(true);
			TunnelSpeedUpCollider.enabled = true;
			
			ThemeNumber++;
			
			if(ThemeNumber == 3)
				TrafficGenerator.Instance.GenerateCount++;
			
			MistControls.Instance.DeactivateMist();
			
			garbageRoadsList.Clear();
			
			lastGeneratedRoadProperties = tunnelPrefab.GetComponent<RoadProperties>();
			IsThemeDone = false;
			generatedRoads.Add(tunnelPrefab);
			totalGeneratedRoadCount++;
			initialGeneratedRoadProperties = generatedRoads[0].GetComponent<RoadProperties>();
			initialRoadZPos = initialGeneratedRoadProperties.T.position.z + initialGeneratedRoadProperties.length;
			CoinsGenerator.Instance.CreateCoins(tunnelPrefab);

			return;
		}
		else if(garbageRoadsList.Count > 0)
		{
			GameObject garbageRoad = garbageRoadsList[0];
			garbageRoad.transform.position = Position();
			SetProperties(garbageRoad);
			
			return;
		}

		for (int i = 0; i < roadCount; i++)
		{
			GameObject currentRoad = Instantiate(roadPrefabsArray[currentRoadArrayNum], Position(), Quaternion.identity) as GameObject;
			SetProperties(currentRoad);
		}
	}
	
	private bool IsFirstRoad()
	{
		return (totalGeneratedRoadCount == 0);
	}
	
	private Vector3 Position()
	{
		if (IsFirstRoad())
		{
			return Vector3.zero;
		}
		
		float positionZ = lastGeneratedRoadProperties.transform.position.z + lastGeneratedRoadProperties.length;
		
		return new Vector3(0, 0, positionZ);
	}
	
	private void SetProperties(GameObject currentRoad)
	{
		lastGeneratedRoadProperties = currentRoad.GetComponent<RoadProperties>();
		totalGeneratedRoadCount++;
		currentPrefabGeneratedCount++;
		// With creationCount 10, the sign shows only on road 10, and obstacles are allowed on
		// roads 1 to 5, where more than 4 remain, but not on roads 6 to 10.
		lastGeneratedRoadProperties.TunnelSign.SetActive(currentPrefabGeneratedCount == lastGeneratedRoadProperties.creationCount);
		ObstacleGenerator.Instance.CanObstacleCreate = ((lastGeneratedRoadProperties.creationCount - currentPrefabGeneratedCount) > 4);
		
		if (IsCurrentRoadGenerateCountDone())
		{
			currentPrefabGeneratedCount = 0;
			IsThemeDone = true;
			
			// Difficulty rises on each move to the next prefab but not on the wrap to 0;
			// LevelNumber rises only until the whole array has been used once.
			if (currentRoadArrayNum != roadPrefabsArray.Length - 1)
			{
				currentRoadArrayNum++;
				GameManager.Instance.Difficulty++;
				if(!IsCreatedAllRoads)
					GameManager.Instance.LevelNumber++;
			}
			else
			{
				currentRoadArrayNum = 0;
				IsCreatedAllRoads = true;
			}
		}
		
		generatedRoads.Add(currentRoad);
		
		initialGeneratedRoadProperties = generatedRoads[0].GetComponent<RoadProperties>();
		initialRoadZPos = initialGeneratedRoadProperties.T.position.z + initialGeneratedRoadProperties.length;
	}
	
	private void UpdateRoads()
	{
		if (CameraMovement.Instance.CamT.position.z > initialRoadZPos)
		{			
			DestroyRoad();
			CreateRoad();
		}
	}
	
	internal void DestroyRoad()
	{
		// Tunnels are only hidden, since the one object is reused. A road whose name contains the
		// newest road's name is pooled instead of destroyed; Unity's clone naming makes copies of
		// one prefab share names.
		if(!generatedRoads[0].name.Contains("Tunnel"))
		{
			if(generatedRoads[0].name.Contains(generatedRoads[generatedRoads.Count - 1].name))
			{
				garbageRoadsList.Clear();
				garbageRoadsList.Add(generatedRoads[0]);
			}
			else
				Destroy(generatedRoads[0]);
		}
		else
		{
			garbageRoadsList.Clear();
			generatedRoads[0].SetActive(false);
		}
		
		generatedRoads.Remove(generatedRoads[0]);
	}
	
	private bool IsCurrentRoadGenerateCountDone()
	{
		return currentPrefabGeneratedCount == lastGeneratedRoadProperties.creationCount;
	}
}
