/*
 * Creates or removes an ad banner on start from inspector-set publisher IDs, banner type and
 * position, and can first register test devices. Instance returns the cached component, otherwise
 * one found in the scene, otherwise a fresh one on a new GameObject.
 */
using UnityEngine;

internal sealed class AdMobManager : MonoBehaviour
{
	private static AdMobManager instance;
	
	[SerializeField]
	internal string publisherID;
	[SerializeField]
	internal string iosPublisherID;
	[SerializeField]
	internal AdMobLocation bannerPosition;
	[SerializeField]
	internal AdMobBanner bannerType;
	
	[SerializeField]
	private bool isInit;
	[SerializeField]
	private string[] testDevices;
	[SerializeField]
	private bool isDestroyBanner;

	internal static AdMobManager Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(AdMobManager)) as AdMobManager;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("AdMobManager");
			instance = singletonObject.AddComponent<AdMobManager>();
			
			return instance;
		}
	}

	internal bool IsInit
	{
		get { return isInit; }
	}

	internal string[] TestDevices
	{
		get { return testDevices; }
		set { testDevices = value; }
	}

	internal bool IsDestroyBanner
	{
		get { return isDestroyBanner; }
	}

	/// <summary>
	/// Test devices are registered before the banner call, so that call already sees them;
	/// isDestroyBanner picks destroying or creating, never both.
	/// </summary>
	private void Start()
	{
		if(IsInit)
			Initialize();
		
		if(!IsDestroyBanner)
			AdMob.createBanner (iosPublisherID, publisherID, bannerType, bannerPosition);
		else
			AdMob.destroyBanner();
	}

	private void Initialize()
	{
		AdMob.setTestDevices(TestDevices);
	}
}
