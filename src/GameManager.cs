/*
 * Runs game flow and menu panels for the scene: it holds UI objects assigned in the inspector,
 * tracks the start, pause and game-over flags, and switches panels on and off when other managers
 * call it. Start runs Initialize, which counts app launches in PlayerPrefs and, once per process,
 * schedules the rate-game prompt. Pause, PauseForItems, Resume and ResumeForItems toggle the
 * overlay, the HUD animation, the car audio and the traffic audio together. GameOver saves the
 * score and coins, fills the result labels and posts the score. Each request or open method hides
 * one panel and shows another, and the matching Cancel or Close method restores the panel it hid.
 */
using UnityEngine;
using System.Collections;

internal sealed class GameManager : MonoBehaviour
{
    /// <summary>
    /// Filled by Instance on first access and returned on every later access.
    /// </summary>
    private static GameManager instance;
	
	[SerializeField]
	private GameObject countDown;
	
	[SerializeField]
	private GameObject gameOverMenu;
	
	[SerializeField]
	private GameObject pauseMenu;
	
	[SerializeField]
	private GameObject itemsMenu;
	
	[SerializeField]
	private GameObject pauseButton;
	
	[SerializeField]
	private UILabel currentScoreLabel;
	
	[SerializeField]
	private UILabel bestScoreLabel;
	
	[SerializeField]
	private UILabel coinsLabel;
	
	[SerializeField]
	private GameObject blackMenuOverlay;
	
	[SerializeField]
	private Animation uIAnimation;
	
	[SerializeField]
	private UICamera uiCamera;
	
	[SerializeField]
	private GameObject moreCoinsMenu;
	
	[SerializeField]
	private GameObject restartConfirmMenu;
	
	[SerializeField]
	private GameObject mainMenuConfirmMenu;
	
	[SerializeField]
	private GameObject repairCarConfirmMenu;
	
	[SerializeField]
	private GameObject moreCoinsConfirmMenu;
	
	[SerializeField]
	private GameObject moreCoinsConfirmMenuItems;
	
	[SerializeField]
	private GameObject moreCoinsMenuItems;
	
	[SerializeField]
	private GameObject loadingPanel;

	/// <summary>
	/// Static, so it keeps its value when Restart, MainMenu or Play load a scene; the launch count
	/// and rate prompt therefore run once per application process, not once per scene load.
	/// </summary>
	internal static bool isFirstRun = true;

	/// <summary>
	/// Recorded through SetInputControls(bool, OpenedMenu) as the menu currently in front.
	/// </summary>
	internal enum OpenedMenu
	{
		Play, Shop, Items, Options, MenuMoreCoinsCars, MenuMoreCoinsItems, Highscores,
		Pause, PauseMoreCoins, PowerupMoreCoins
	}
	
	/// <summary>
	/// Resolves lazily: it returns the cached object if there is one, otherwise searches the loaded
	/// scene, otherwise creates a new GameObject with a fresh component whose serialized panel
	/// fields are unassigned.
	/// </summary>
	internal static GameManager Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}

			instance = FindObjectOfType(typeof(GameManager)) as GameManager;

			if (instance != null)
			{
				return instance;
			}

			GameObject container = new GameObject("GameManager");
			instance = container.AddComponent<GameManager>(); 
			return instance;
		}
	}
	
	internal GameObject CountDown
	{
		get
		{
			return countDown;
		}
		set
		{
			countDown = value;
		}
	}
	
	internal GameObject GameOverMenu
	{
		get
		{
			return gameOverMenu;
		}
		set
		{
			gameOverMenu = value;
		}
	}
	
	internal GameObject PauseMenu
	{
		get
		{
			return pauseMenu;
		}
		set
		{
			pauseMenu = value;
		}
	}
	
	internal GameObject ItemsMenu
	{
		get
		{
			return itemsMenu;
		}
		set
		{
			itemsMenu = value;
		}
    }
	
	internal GameObject PauseButton
	{
		get
		{
			return pauseButton;
		}
		set
		{
			pauseButton = value;
		}
	}

	internal UILabel CurrentScoreLabel
	{
		get
		{
			return currentScoreLabel;
		}
		set
		{
			currentScoreLabel = value;
		}
	}
	
	internal UILabel BestScoreLabel
	{
		get
		{
			return bestScoreLabel;
		}
		set
		{
			bestScoreLabel = value;
		}
	}
	
	internal UILabel CoinsLabel
	{
		get
		{
			return coinsLabel;
		}
		set
		{
			coinsLabel = value;
		}
	}
	
	internal GameObject BlackMenuOverlay
	{
		get
		{
			return blackMenuOverlay;
		}
		set
		{
			blackMenuOverlay = value;
		}
	}	
	
	internal Animation UiAnimation
	{
		get
		{
			return uIAnimation;
		}
		set
		{
			uIAnimation = value;
		}
	}
	
	internal UICamera UiCamera
	{
		get
		{
			return uiCamera;
		}
		set
		{
			uiCamera = value;
		}
	}
	
	/// <summary>
	/// True while the "FirstPlay" key is absent or 0, because GetInt returns 0 by default. The
	/// setter writes 1 only when given false; assigning true does nothing, so this property can
	/// never set the flag back.
	/// </summary>
	internal bool IsFirstPlay
	{
		get
		{
			return (PlayerPrefs.GetInt("FirstPlay") == 0);
		}
		set
		{
			if(!value){
				PlayerPrefs.SetInt("FirstPlay", 1);
			}
		}
	}
	
	internal GameObject MoreCoinsMenu
	{
		get
		{
			return moreCoinsMenu;
		}
		set
		{
			moreCoinsMenu = value;
		}
	}
	
	internal GameObject RestartConfirmMenu
	{
		get
		{
			return restartConfirmMenu;
		}
		set
		{
			restartConfirmMenu = value;
		}
	}
	
	internal GameObject MainMenuConfirmMenu
	{
		get
		{
			return mainMenuConfirmMenu;
		}
		set
		{
			mainMenuConfirmMenu = value;
		}
	}
	
	internal GameObject RepairCarConfirmMenu
	{
		get
		{
			return repairCarConfirmMenu;
		}
		set
		{
			repairCarConfirmMenu = value;
		}
	}
	
	internal GameObject MoreCoinsConfirmMenu
	{
		get
		{
			return moreCoinsConfirmMenu;
		}
		set
		{
			moreCoinsConfirmMenu = value;
		}
	}
	
	internal GameObject MoreCoinsConfirmMenuItems
	{
		get
		{
			return moreCoinsConfirmMenuItems;
		}
		set
		{
			moreCoinsConfirmMenuItems = value;
		}
	}
	
	internal GameObject MoreCoinsMenuItems
	{
		get
		{
			return moreCoinsMenuItems;
		}
		set
		{
			moreCoinsMenuItems = value;
		}
	}
	
	internal GameObject LoadingPanel
	{
		get
		{
			return loadingPanel;
		}
		set
		{
			loadingPanel = value;
		}
	}
	
	internal OpenedMenu CurrentMenu
	{
		get
		{
			return currentMenu;
		}
		set
		{
			currentMenu = value;
		}
	}
	
	internal bool IsGameStart
	{
		get
		{
			return isGameStart;
		}
		set
		{
			isGameStart = value;
		}
	}
	
	internal bool IsGameOver
	{
		get
		{
			return isGameOver;
		}
		set
		{
			isGameOver = value;
		}
	}
	
	internal bool IsGamePaused
	{
		get
		{
			return isGamePaused;
		}
		set
		{
			isGamePaused = value;
		}
	}
	
	internal int Difficulty
	{
		get
		{
			return difficulty;
		}
		set
		{
			difficulty = value;     
		}
	}
	
	internal int LevelNumber
	{
		get
		{
			return levelNumber;
		}
		set
		{
			levelNumber = value;            
		}
	}
	
	internal bool CanEscapeInput
	{
		get
		{
			return canEscapeInput;
		}
		set
		{
			canEscapeInput = value;
		}
	}
	
	/// <summary>
	/// Backing fields for the properties above; each new component starts with the menu at Play,
	/// the flags false and the numbers 0.
	/// </summary>
	private OpenedMenu currentMenu;
	private bool isGameStart;
	private bool isGameOver;
	private bool isGamePaused;
	private int difficulty;
	private int levelNumber;
	private bool canEscapeInput;

	private void Start()
	{
		// Initialize runs before the ad request. The request is made only when no interstitial is
		// loaded, so GameOver can display one later if loading succeeded.
		Initialize();
		// request Ad, if not already available
		if (!AdMob.isInterstitalReady()) {
			AdMob.requestInterstital ("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
		}
	}

	private void Update()
	{	
		// Polled every frame, so an escape press is passed on to MainMenuButtonManager whichever
		// panel is open.
		UpdateEscapeButtonInput();
	}

	/// <summary>
	/// Handles Android escape button presses
	/// </summary>
	private void UpdateEscapeButtonInput()
	{
		if(InputControls.Instance.ButtonEscape())
			MainMenuButtonManager.Instance.ButtonEscape();		
	}

	private void Initialize()
	{	
		if(IsFirstPlay){
			IsFirstPlay = false;
		}
		
		// Example: on the first scene load after launch, isFirstRun is true, RunCount goes from 0
		// to 1 and the rate coroutine starts; a Restart in the same process finds isFirstRun false
		// and skips both.
		if(isFirstRun)
		{
			isFirstRun = false;
			IncreaseRunCount();
			StartCoroutine(ShowRatePanel());
		}
		
		// Resets the time scale so a scene entered after it was changed does not start frozen or
		// slowed; ShowRatePanel's scaled waits depend on this.
		Time.timeScale = 1;
	}
    
	/// <summary>
	/// Sets UI camera touch input and the escape flag together, then logs the resulting touch
	/// setting.
	/// </summary>
	internal void SetInputControls(bool isControl)
	{
		uiCamera.useTouch = isControl;
		canEscapeInput = isControl;
		Debug.Log(uiCamera.useTouch);
	}
	
	/// <summary>
	/// Same as the overload above, and also records which menu is now in front.
	/// </summary>
	internal void SetInputControls(bool isControl, OpenedMenu menu)
	{
		uiCamera.useTouch = isControl;              
		canEscapeInput = isControl;
		CurrentMenu = menu;
	}
	
	internal void RestartRequest()
	{
		PauseMenu.SetActive(false);
		RestartConfirmMenu.SetActive(true);
	}
	
	internal void MainMenuRequest()
	{
		PauseMenu.SetActive(false);
		MainMenuConfirmMenu.SetActive(true);
	}
	
	internal void RepairCarRequest()
	{
		GameOverMenu.SetActive(false);
		RepairCarConfirmMenu.SetActive(true);
	}
	
	/// <summary>
	/// Hides both the repair prompt and the game-over panel so only the coin confirm panel shows;
	/// CancelMoreCoinsRequestForRepairCar brings back the game-over panel.
	/// </summary>
	internal void MoreCoinsRequestForRepairCar()
	{
		RepairCarConfirmMenu.SetActive(false);
		GameOverMenu.SetActive(false);
		MoreCoinsConfirmMenu.SetActive(true);
	}
	
	internal void MoreCoinsRequestForItems()
	{
		ItemsMenu.SetActive(false);
		MoreCoinsConfirmMenuItems.SetActive(true);
	}
	
	internal void CancelRestartRequest()
	{
		RestartConfirmMenu.SetActive(false);
		PauseMenu.SetActive(true);
    }
	
	internal void CancelMainMenuRequest()
	{
		MainMenuConfirmMenu.SetActive(false);
		PauseMenu.SetActive(true);
	}
	
	internal void CancelRepairCarRequest()
	{
		RepairCarConfirmMenu.SetActive(false);
		GameOverMenu.SetActive(true);
	}
	
	internal void CancelMoreCoinsRequestForRepairCar()
	{
		MoreCoinsConfirmMenu.SetActive(false);
		GameOverMenu.SetActive(true);
	}
	
	/// <summary>
	/// Unlike the other cancel methods, this one also re-enables input and marks Items as the
	/// current menu.
	/// </summary>
	internal void CancelMoreCoinsRequestForItems()
	{
		MoreCoinsConfirmMenuItems.SetActive(false);
		ItemsMenu.SetActive(true);
		SetInputControls(true, OpenedMenu.Items);
	}
	
	/// <summary>
	/// Shows the loading panel, then reloads the active scene. Because isFirstRun stays false, the
	/// run count does not increase again.
	/// </summary>
	internal void Restart()
	{     
		loadingPanel.SetActive(true);
		Application.LoadLevel(Application.loadedLevel);
	}

	internal void GameOver()
	{         
		// Resume runs first because it hides the overlay, unmutes audio and brings the HUD back.
		// The steps below then show the overlay and mute audio again, so the game-over state is
		// what remains.
		if(IsGamePaused == true)
			Resume();
        // show additional Add, if available
		if (AdMob.isInterstitalReady()) {
			AdMob.displayInterstital();
		}
		PurchaseControls.Instance.RefreshTotalCoinsLabel();
		PurchaseControls.Instance.RefreshRepairCarLabel();
		BlackMenuOverlay.SetActive(true);
		IsGameOver = true; 
		// SetGameOverMenuLabels saves the best score before reading it, so a new record appears in
		// both score labels.
		SetGameOverMenuLabels();
		GameOverMenu.SetActive(true);
		PlayHudAnimation("animHudDismiss");
		PlayerControls.Instance.audio.mute = true;
		InGameUIManager.Instance.RoadWarnings.SetActive(false);

		//post new score to high score list
		TopListScript.instance.SendScore(ScoreManager.Instance.Score, PlayerPrefs.GetString("PlayerName","Player" + FacebookSceneClient.Instance.PlayerNameID));
	}

	internal void Pause()
	{
		//wenn das Spiel schon vorbei ist, pausiere es nicht
		if(PlayerControls.Instance.IsAccidentDone)
			return;
			
		// Input is switched off while the panels change and switched back on at the end, with
		// Pause recorded as the current menu.
		SetInputControls(false, OpenedMenu.Pause);
		BlackMenuOverlay.SetActive(true);
		IsGamePaused = true;
		PlayHudAnimation("animHudDismiss");
		PauseMenu.SetActive(true);
		PlayerControls.Instance.audio.mute = true;
		PlayerControls.Instance.StopAllMotorSounds();
		// Traffic stays silent until Resume sets it back to 1, which happens only when sound
		// effects are on.
		TrafficGenerator.Instance.SetTrafficSoundVolumeTo(0);
		SetInputControls(true, OpenedMenu.Pause);
	}
	
	/// <summary>
	/// Follows the same sequence as Pause, but refreshes the coin label first, opens the items
	/// panel and records PowerupMoreCoins as the current menu.
	/// </summary>
	internal void PauseForItems()
	{
		if(PlayerControls.Instance.IsAccidentDone)
			return;
		PurchaseControls.Instance.RefreshTotalCoinsLabel();
		SetInputControls(false, OpenedMenu.PowerupMoreCoins);
        BlackMenuOverlay.SetActive(true);
		IsGamePaused = true;
		PlayHudAnimation("animHudDismiss");
		ItemsMenu.SetActive(true);
		PlayerControls.Instance.audio.mute = true;
		PlayerControls.Instance.StopAllMotorSounds();
		TrafficGenerator.Instance.SetTrafficSoundVolumeTo(0);
		SetInputControls(true, OpenedMenu.PowerupMoreCoins);
	}
	
	internal void ResumeForItems()
	{
		BlackMenuOverlay.SetActive(false);
		Time.timeScale = 1;
		PlayHudAnimation("animHudBringIn");
		ItemsMenu.gameObject.SetActive(false);
		IsGamePaused = false;
		PlayerControls.Instance.audio.mute = false;
        // With sound effects off the method ends here: the car audio is unmuted, but the motor
        // sound is not ramped up and traffic volume stays 0.
        if (SoundManager.Instance.IsSoundFxOff()) return;
		StartCoroutine(PlayerControls.Instance.IncreaseMotorSound());
		TrafficGenerator.Instance.SetTrafficSoundVolumeTo(1);
	}

	internal void Resume()
	{        
		BlackMenuOverlay.SetActive(false);
		Time.timeScale = 1;
		PlayHudAnimation("animHudBringIn");
		PauseMenu.gameObject.SetActive(false);
		IsGamePaused = false;
		PlayerControls.Instance.audio.mute = false;
		if (SoundManager.Instance.IsSoundFxOff()) return;
		StartCoroutine(PlayerControls.Instance.IncreaseMotorSound());
		TrafficGenerator.Instance.SetTrafficSoundVolumeTo(1);
	}

	/// <summary>
	/// Both MainMenu and Play load scenes by name, so those scenes must be in the build's scene
	/// list.
	/// </summary>
	internal void MainMenu()
	{
		LoadingPanel.SetActive(true);
		Application.LoadLevel("MainMenu");
	}
	
	internal void Play()
	{
		LoadingPanel.SetActive(true);
		Application.LoadLevel("Endless");
	}
	
	/// <summary>
	/// Best score and total coins are saved before the labels are filled; the coins label shows
	/// CollectedCoins, not the saved total.
	/// </summary>
	private void SetGameOverMenuLabels()
	{
		ScoreManager.Instance.SaveBestScore();      
		PurchaseControls.Instance.SaveTotalCoins();
		PurchaseControls.Instance.RefreshRepairCarLabel();
		CurrentScoreLabel.text = ScoreManager.Instance.Score.ToString();
		BestScoreLabel.text = ScoreManager.Instance.BestScore.ToString();
		CoinsLabel.text = PurchaseControls.Instance.CollectedCoins.ToString();
	}
	
	/// <summary>
	/// Plays a clip by name on the assigned Animation; callers use "animHudDismiss" to hide the HUD
	/// and "animHudBringIn" to show it.
	/// </summary>
	internal void PlayHudAnimation(string animName)
	{
		UiAnimation.Play(animName);
	}
	
	#region More Coins
	/// <summary>
	/// Hides the game-over panel and both confirm panels so the coin shop is the only one shown;
	/// CloseMoreCoinsMenu returns to the game-over panel.
	/// </summary>
	internal void OpenMoreCoinsMenu()
	{
		PurchaseControls.Instance.RefreshTotalCoinsLabel();
		GameOverMenu.SetActive(false);
		RepairCarConfirmMenu.SetActive(false);
		MoreCoinsConfirmMenu.SetActive(false);
		MoreCoinsMenu.SetActive(true);
	}
	
	/// <summary>
	/// Items counterpart of OpenMoreCoinsMenu; CloseMoreCoinsMenuItems returns to the items panel.
	/// </summary>
	internal void OpenMoreCoinsMenuItems()
	{
        ItemsMenu.SetActive(false);
		MoreCoinsConfirmMenuItems.SetActive(false);
		MoreCoinsMenuItems.SetActive(true);
		PurchaseControls.Instance.RefreshTotalCoinsLabel();
	}
	
	internal void CloseMoreCoinsMenu()
	{
		MoreCoinsMenu.SetActive(false);
		RepairCarConfirmMenu.SetActive(false);
		MoreCoinsConfirmMenu.SetActive(false);
		GameOverMenu.SetActive(true);
	}
	
	internal void CloseMoreCoinsMenuItems()
	{
		MoreCoinsMenuItems.SetActive(false);
		MoreCoinsConfirmMenuItems.SetActive(false);
		ItemsMenu.SetActive(true);
	}
	#endregion
	
	#region RunCount
	/******************* Running Count operations  *********************/
    
	private void IncreaseRunCount()
	{ 
		// A missing key reads as 0, so the first launch stores 1.
		int count = PlayerPrefs.GetInt("RunCount",0);
		count++;
		PlayerPrefs.SetInt("RunCount",count);
	}
    
	private int GetRunCount()
	{
		return PlayerPrefs.GetInt("RunCount",0);
	}

	/// <summary>
	/// Waits the length of the camera start clip, then the length of the play-menu bring-in clip,
	/// so the prompt appears after the main menu intro; it needs a MainMenuButtonManager with those
	/// clips.
	/// </summary>
	private IEnumerator ShowRatePanel()
	{
		yield return new WaitForSeconds(MainMenuButtonManager.Instance.CamAnim["animCameraStart"].length);
		Debug.Log("camera anim is done");
		yield return new WaitForSeconds(MainMenuButtonManager.Instance.PlayMenuAnim["animPlayBringIn"].length);
		Debug.Log("play menu anim is done");
		Debug.Log(GetRunCount());
		// Shows the rate prompt only when the stored count is exactly 2, 10 or 40; for example,
		// the third launch stores 3 and shows nothing, and the tenth shows it again.
		if(GetRunCount() == 2 || GetRunCount() == 10 || GetRunCount() == 40)
		{
			MainMenuButtonManager.Instance.RateGameMenu.SetActive(true);
		}
	}
    /******************* Running Count operations  *********************/
    
	#endregion
}
