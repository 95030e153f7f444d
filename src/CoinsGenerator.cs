/*
 * Places coins along a tunnel by cloning random position-group prefabs and moving a fixed pool of
 * coin objects onto the clones' child positions. CreateCoins places two groups per call, tracks in
 * lastSetCoinNum where the second group starts in the pool, and records clones in
 * generatedCoinsPrefab so DestroyCoins can remove them and deactivate the pool slots that were
 * used.
 */
using UnityEngine;
using System.Collections.Generic;

internal sealed class CoinsGenerator : MonoBehaviour
{
    /// <summary>
    /// Z offset of the first group past the tunnel's position.
    /// </summary>
    private const int coinsDistance = 25;
    private static CoinsGenerator instance;
	
	private GameObject selectedCoinsPrefab;
	
	[SerializeField] private GameObject[] coinsPrefabs;
	
	private GameObject generatedCoins;
	
	private GameObject selectedPositionGroup;
	
	[SerializeField] private GameObject[] coinsArray;
	[SerializeField] private GameObject[] coinsPositionsArray;
	
	[SerializeField] private ParticleSystem coinsParticle;
	
	private GameObject generatedPositionGroup;
	
	internal List<GameObject> generatedCoinsPrefab = new List<GameObject>();
	
	private int lastSetCoinNum;

    internal static CoinsGenerator Instance
    {
        get
        {
            if(instance != null)
            {
                return instance;
            }
            instance = FindObjectOfType(typeof(CoinsGenerator)) as CoinsGenerator;

            if(instance != null)
            {
                return instance;
            }

            GameObject myGameObject = new GameObject("CoinsGenerator");
            instance = myGameObject.AddComponent<CoinsGenerator>();

            return instance;
        }
    }
	
	internal GameObject[] CoinsPrefabs
	{
		get
		{
			return coinsPrefabs;
		}
		set
		{
			coinsPrefabs = value;
		}
	}
	
	internal GameObject[] CoinsArray
	{
		get
		{
			return coinsArray;
		}
		set
		{
			coinsArray = value;
		}
	}
	
	internal GameObject[] CoinsPositionsArray
	{
		get
		{
			return coinsPositionsArray;
		}
		set
		{
			coinsPositionsArray = value;
		}
	}
	
	internal ParticleSystem CoinsParticle
	{
		get
		{
			return coinsParticle;
		}
		set
		{
			coinsParticle = value;
		}
	}
    
	internal void CreateCoins(GameObject tunnel)
    {
		// The first pass fills pool slots from 0 and asks PickupGenerator for a magnet at its z;
		// the second pass starts after the first group's child count, read before a new group is
		// chosen. For example, a first group with 5 children fills slots 0 to 4 and the second
		// starts at 5.
		lastSetCoinNum = 0;
		for (int i = 0; i < 2; i++)
		{
			if( i == 1 )
			{
				lastSetCoinNum = selectedPositionGroup.transform.childCount;
			}
			selectedPositionGroup = RandomPositionGroup();
			generatedPositionGroup = Instantiate(selectedPositionGroup) as GameObject;
			generatedPositionGroup.transform.position = RandomPosition(tunnel);
	    	SetCoinsPosition();
			if( i == 0 )
			{
				PickupGenerator.Instance.GenerateMagnet(generatedPositionGroup.transform.position.z);
			}
		}
	}
	
	private GameObject RandomPositionGroup()
	{
		int random = UnityEngine.Random.Range(0, CoinsPositionsArray.Length);
		return CoinsPositionsArray[random];
	}
	
	private void SetCoinsPosition()
	{
		for(int i = 0; i < generatedPositionGroup.transform.childCount; i++)
		{
		    CoinsArray[i + lastSetCoinNum].transform.localPosition = generatedPositionGroup.transform.GetChild(i).transform.position;
			CoinsArray[i + lastSetCoinNum].SetActive(true);
		}
	}
	
	private Vector3 RandomPosition(GameObject tunnel)
	{
        float zPos=0f;
		
		// The first group sits coinsDistance past the tunnel; later groups sit 80 past the first
		// recorded group, so a tunnel at z 100 puts groups at 125 and 205. Each group is added to
		// the list here, which DestroyCoins relies on.
		if ( generatedCoinsPrefab.Count == 0 )
		{
			zPos = tunnel.transform.position.z + coinsDistance;
			generatedCoinsPrefab.Add(generatedPositionGroup);
		}
		else
		{
			zPos = 80 + generatedCoinsPrefab[0].transform.position.z;
			generatedCoinsPrefab.Add(generatedPositionGroup);
		}
        Vector3 spawnPosition = new Vector3(generatedPositionGroup.transform.position.x, generatedPositionGroup.transform.position.y, zPos);
        return spawnPosition;
    }

    internal void DestroyCoins()
	{
	    foreach(GameObject i in generatedCoinsPrefab)
		{
			Destroy(i);
		}
		generatedCoinsPrefab.Clear();
		ResetCoinsPosition();
	}
	
	private void ResetCoinsPosition()
	{
		// Covers every slot set by the last CreateCoins, from 0 to the second group's start plus
		// its child count, clearing IsMoveToPlayer before each coin is deactivated.
		int endPos = lastSetCoinNum + generatedPositionGroup.transform.childCount;
		
		for(int i = 0; i < endPos; i++)
		{			
            coinsArray[i].GetComponent<CoinsControls>().IsMoveToPlayer = false;

			coinsArray[i].SetActive(false);
		}
	}
}
