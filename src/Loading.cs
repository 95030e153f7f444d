using UnityEngine;
using System.Collections;

internal sealed class Loading : MonoBehaviour
{
	/// <summary>
	/// Static so the Load coroutine can reach the panel without an instance; the last Awake to run
	/// sets it.
	/// </summary>
	private static GameObject loadingPanel;

	private void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		loadingPanel = GameObject.Find ("LoadingPanel");
		
		// Throws if no object named "LoadingPanel" is active in the scene, since Find skips
		// inactive objects.
		loadingPanel.SetActive(false);
	}
	/// <summary>
	///  Loads a level by name asynchronously and shows the loading panel while it loads
	/// </summary>
	/// <param name="levelName">Level name.</param>
	/// <param name="loadingPanelName">Loading panel name.</param>
    internal static IEnumerator Load(string levelName, string loadingPanelName)
	{
		// The load starts before the panel is shown, so the panel covers the wait rather than
		// delaying the load.
		AsyncOperation async = Application.LoadLevelAsync(levelName);	
		
		loadingPanel.SetActive(true);	
		
		var loadingPanelTransform = loadingPanel.transform;
		
		// Child widgets are turned on too, as they may have been left inactive separately.
		foreach(Transform children in loadingPanelTransform)
			children.gameObject.SetActive(true);

		while (!async.isDone)
			yield return async;	
		
		Debug.Log("Loading complete"); 
	}
}
