/*
 * Routes UI input to game systems by the name of the GameObject this component sits on: clicks,
 * toggle changes and text submissions each go through a switch on that name. Every button can
 * share this one script, and the matched case calls into MainMenuButtonManager, GameManager,
 * ShopManager, PurchaseControls, SoundManager, TopListScript, the Facebook client or Google in-app
 * billing. Renaming a button in the scene disconnects it, because a name with no case falls
 * through and nothing happens. The handlers are private and reached by name through Unity's
 * message calls.
 */
using UnityEngine;

internal sealed class ButtonEvents : MonoBehaviour
{
    private static ButtonEvents instance;

    /// <summary>
    /// Lazy lookup: returns the cached instance, else the first ButtonEvents found in the scene,
    /// else creates a new GameObject carrying one. Since buttons carry this component, the found
    /// instance is whichever one FindObjectOfType returns, not a particular button.
    /// </summary>
    internal static ButtonEvents Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
           
            instance = FindObjectOfType(typeof(ButtonEvents)) as ButtonEvents;

            if (instance != null)
            {
                return instance;
            }
			
            GameObject myGameObject = new GameObject("ButtonEvents");
            instance = myGameObject.AddComponent<ButtonEvents>();

            return instance;
			
        }
    }

    /// <summary>
    /// Shortcut to this component's Transform; its name is the same GameObject name that OnClick
    /// switches on.
    /// </summary>
    internal Transform T
    {
        get
        {
            return this.transform;
        }
    }

    private void OnClick()
    {
        // Matching is exact and case-sensitive on the GameObject name; for example a button named
        // ButtonNext calls ShopManager.OpenNextCar, while one named ButtonNext2 does nothing.
        switch (name)
        {
            case "ButtonPlay":
                MainMenuButtonManager.Instance.ButtonPlay();
                break;
            case "ButtonShop":
                MainMenuButtonManager.Instance.ButtonShop();
                break;
            case "ButtonOptions":
                MainMenuButtonManager.Instance.ButtonOptions();
                break;
            case "ButtonHighscore":
                MainMenuButtonManager.Instance.ButtonHighscore();
                break;

            case "ButtonShopPlay":
                GameManager.Instance.Play();
                break;
            case "ButtonShopBack":
                MainMenuButtonManager.Instance.ButtonShopBack();
                break;
            case "ButtonNext":
                ShopManager.Instance.OpenNextCar();
                break;
            case "ButtonPrev":
                ShopManager.Instance.OpenPrevCar();
                break;
            case "ButtonBuyCar":
                ShopManager.Instance.BuyCar();
                break;
            case "ButtonSelect":
                ShopManager.Instance.SelectCar();
                break;
            case "ButtonMoreCoins":
                MainMenuButtonManager.Instance.ButtonMoreCoins();
                break;
            case "ButtonMoreCoinsBack":
                // One back button serves two more-coins screens, so GameManager.CurrentMenu picks
                // which one to leave; in any other menu state the click does nothing.
                switch (GameManager.Instance.CurrentMenu)
                {
                    case GameManager.OpenedMenu.MenuMoreCoinsCars:
                        MainMenuButtonManager.Instance.ButtonMoreCoinsBackCars();
                        break;
                    case GameManager.OpenedMenu.MenuMoreCoinsItems:
                        MainMenuButtonManager.Instance.ButtonMoreCoinsBackItems();
                        break;
                }
                break;

            case "ButtonOptionsBack":
                MainMenuButtonManager.Instance.ButtonOptionsBack();
                break;

            case "ButtonItemsBack":
                MainMenuButtonManager.Instance.ButtonItemsBack();
                break;

            case "ButtonHighScoreBack":
                MainMenuButtonManager.Instance.ButtonHighscoreBack();
                break;

            case "ButtonMenuMoreCoinsMenuApply":
                MainMenuButtonManager.Instance.ButtonMenuMoreCoinsMenuApply();
                break;
            case "ButtonMenuMoreCoinsMenuCancel":
                MainMenuButtonManager.Instance.ButtonMenuMoreCoinsMenuCancel();
                break;
            case "ButtonItemsMoreCoinsMenuApply":
                GameManager.Instance.OpenMoreCoinsMenuItems();
                break;
            case "ButtonItemsMoreCoinsMenuCancel":
                GameManager.Instance.CloseMoreCoinsMenuItems();
                break;
            case "ButtonPause":
                GameManager.Instance.Pause();
                break;
            case "ButtonResume":
                GameManager.Instance.Resume();
                break;
            // ButtonReplay and ButtonRestartApply both call Restart, as ButtonMainMenu and
            // ButtonMainMenuApply both call MainMenu; ButtonRestart and ButtonPauseMainMenu go
            // through the Request methods instead.
            case "ButtonRestart":
                GameManager.Instance.RestartRequest();
                break;
            case "ButtonReplay":
                GameManager.Instance.Restart();
                break;
            case "ButtonMainMenu":
                GameManager.Instance.MainMenu();
                break;
            case "ButtonPauseMainMenu":
                GameManager.Instance.MainMenuRequest();
                break;
            case "ButtonRestartApply":
                GameManager.Instance.Restart();
                break;
            case "ButtonRestartCancel":
                GameManager.Instance.CancelRestartRequest();
                break;
            case "ButtonMainMenuApply":
                GameManager.Instance.MainMenu();
                break;
            case "ButtonMainMenuCancel":
                GameManager.Instance.CancelMainMenuRequest();
                break;
            case "ButtonRepairCarApply":
                PurchaseControls.Instance.BuyRepair();
                break;
            case "ButtonRepairCarCancel":
                GameManager.Instance.CancelRepairCarRequest();
                break;
            case "ButtonMoreCoinsMenuCancel":
                GameManager.Instance.CancelMoreCoinsRequestForRepairCar();
                break;
            case "ButtonMoreCoinsMenuApply":
                GameManager.Instance.OpenMoreCoinsMenu();
                break;
            case "ButtonBuyFog":
                ShopManager.Instance.BuyItemFogMenu();
                break;
            case "ButtonBuyFogGame":
                ShopManager.Instance.BuyItemFogGame();
                break;
            case "ButtonBuyShield":
                ShopManager.Instance.BuyItemShieldMenu();
                break;
            case "ButtonBuyShieldGame":
                ShopManager.Instance.BuyItemShieldGame();
                break;
            case "ButtonRepair":
                GameManager.Instance.RepairCarRequest();
                break;
            case "ButtonShield":
                // Shield returns an IEnumerator, so it runs as a coroutine owned by this
                // component; deactivating or destroying this button's GameObject stops it early.
                StartCoroutine(PlayerControls.Instance.Shield());
                break;
			case "ButtonFog":
				MistControls.Instance.RemoveFog();
                break;
            case "ButtonGameItemsBack":
                GameManager.Instance.ResumeForItems();
                break;
            case "ButtonMoreCoinsGameBack":
                GameManager.Instance.CloseMoreCoinsMenu();
                break;
            case "ButtonMoreCoinGameItemsBack":
                GameManager.Instance.CloseMoreCoinsMenuItems();
                break;

            case "ButtonFacebookClose":
				GameManager.Instance.GameOverMenu.SetActive(true);
                break;
            case "ButtonFacebookYes":
                // With a valid session the post is sent at once; otherwise isPostAfterLogin is set
                // before login starts, flagging a pending post. The wall prompt is hidden in both
                // branches.
                if (FacebookAndroid.isSessionValid())
                {
                    FacebookSceneClient.Instance.PostOnFacebook();
                }
                else
                {
                    FacebookSceneClient.isPostAfterLogin = true;
                    FacebookAndroid.login();
                }
                FacebookSceneClient.Instance.postWallMenu.SetActive(false);
                break;
            case "ButtonFacebookNo":
                FacebookSceneClient.Instance.postWallMenu.SetActive(false);
                break;
            case "ButtonCoins10K":
                // Each coin button sends a fixed product ID to GoogleIAB.purchaseProduct; this
                // method neither waits for nor handles the purchase result.
                GoogleIAB.purchaseProduct("coin10000");
                break;
            case "ButtonCoins25K":
                GoogleIAB.purchaseProduct("coin25000");
                break;
            case "ButtonCoins50K":
                GoogleIAB.purchaseProduct("coin50000");
                break;
            case "ButtonCoins100K":
                GoogleIAB.purchaseProduct("coin100000");
                break;
            case "ButtonCoins250K":
                GoogleIAB.purchaseProduct("coin250000");
                break;
            case "ButtonFacebookLogin":
                FacebookAndroid.login();
                break;
            case "ButtonFacebookLogout":
                FacebookAndroid.logout();
                // After logout the Facebook client is told to refresh its buttons for the ended
                // session.
                FacebookSceneClient.Instance.SetButtonsActivation();
                break;
			case "ButtonNextPage":
                 TopListScript.instance.ShowNextPage();
                break;
            case "ButtonPrevPage":
                TopListScript.instance.ShowPreviousPage();
                break;
			case "ButtonRateYes":
				MainMenuButtonManager.Instance.ButtonRateYes();
				break;
			case "ButtonRateLater":
				MainMenuButtonManager.Instance.ButtonRateLater();
				break;
		}
	}

    /// <summary>
    /// Toggle handler: for objects named Music or Sound it passes the checked state to the matching
    /// SoundManager setter; other names are ignored.
    /// </summary>
    private void OnActivate(bool isChecked)
    {
        switch (T.name)
        {
            case "Music":
                SoundManager.Instance.SetMusicVolume(isChecked);
                break;
            case "Sound":
                SoundManager.Instance.SetSoundFxVolume(isChecked);
                break;
        }
    }

    private void OnSubmit(string inputString)
    {
        // Only input fields whose name contains PlayerName are handled. The Turkish letters ç, ğ,
        // ı, ö, ş, ü and their capitals are replaced by plain Latin letters, then the text is
        // uppercased; for example çöp becomes COP. The result is saved under the PlayerPrefs key
        // PlayerName and copied to FacebookSceneClient.playerName.
        if(T.name.Contains("PlayerName"))
        {
            inputString = inputString.Replace('ç', 'c');
            inputString = inputString.Replace('ğ', 'g');
            inputString = inputString.Replace('ı', 'i');
            inputString = inputString.Replace('ö', 'o');
            inputString = inputString.Replace('ş', 's');
            inputString = inputString.Replace('ü', 'u');
            inputString = inputString.Replace('Ç', 'C');
            inputString = inputString.Replace('Ğ', 'G');
            inputString = inputString.Replace('İ', 'I');
            inputString = inputString.Replace('Ö', 'O');
            inputString = inputString.Replace('Ş', 'S');
            inputString = inputString.Replace('Ü', 'U');
            inputString = inputString.ToUpper();

            PlayerPrefs.SetString("PlayerName", inputString);
            FacebookSceneClient.playerName = inputString;
        }
    }
}
