using UnityEngine;

/// <summary>
/// The game's side of Facebook: the login and logout buttons, the wall post of a new best score,
/// and the player's name and number for the top list.
/// </summary>
internal sealed class FacebookSceneClient : MonoBehaviour
{
	private static FacebookSceneClient instance;

	internal static bool isPostAfterLogin;
	internal static string playerName;

	[SerializeField]
	internal GameObject postWallMenu;
	[SerializeField]
	private GameObject loginButton;
	[SerializeField]
	private GameObject logoutButton;

	internal static FacebookSceneClient Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(FacebookSceneClient)) as FacebookSceneClient;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("FacebookSceneClient");
			instance = singletonObject.AddComponent<FacebookSceneClient>();
			
			return instance;
		}
	}

	/// <summary>
	/// Made once and saved, so the default top-list name "Player" + ID stays the same.
	/// </summary>
	internal int PlayerNameID
	{
		get
		{
			if (PlayerPrefs.GetInt("PlayerNameID", 0) == 0)
				PlayerPrefs.SetInt("PlayerNameID", Random.Range(1000, 10000));
			
			return PlayerPrefs.GetInt("PlayerNameID");
		}
	}

	private void OnEnable()
	{
		FacebookManager.loginSucceededEvent += LoginSucceeded;
	}

	private void OnDisable()
	{
		FacebookManager.loginSucceededEvent -= LoginSucceeded;
	}

	private void Start()
	{
		playerName = PlayerPrefs.GetString("PlayerName", string.Empty);
		SetButtonsActivation();
	}

	private void LoginSucceeded()
	{
		SetButtonsActivation();
		
		// ButtonFacebookYes asked for a post while no session was open.
		if (isPostAfterLogin)
		{
			isPostAfterLogin = false;
			PostOnFacebook();
		}
	}

	internal void PostOnFacebook()
	{
		FacebookAndroid.postMessage(playerName + " set a new best score: " + ScoreManager.Instance.BestScore);
	}

	internal void SetButtonsActivation()
	{
		// The race scene has only the wall-post panel, no login buttons.
		if (loginButton == null || logoutButton == null)
			return;
		
		bool isSessionValid = FacebookAndroid.isSessionValid();
		loginButton.SetActive(!isSessionValid);
		logoutButton.SetActive(isSessionValid);
	}
}
