/*
 * Drives the main-menu UI. Each handler plays a dismiss or bring-in clip on one menu panel's
 * Animation, then passes the menu it leads to into GameManager.SetInputControls, with false as the
 * first argument every time. ButtonEscape reads GameManager.CurrentMenu and routes to the matching
 * back handler, so the back key follows the same paths as the on-screen buttons. Awake hides the
 * menu panels and seeds the audio checkboxes and arrow buttons, except in the scene named Endless.
 * The two arrow-state methods are internal, so they can also be called with the current car index
 * or highscore page.
 */
using UnityEngine;

internal sealed class MainMenuButtonManager : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance and stays null until the first access.
    /// </summary>
    private static MainMenuButtonManager instance;
    [SerializeField]
    private Animation camAnim;
    [SerializeField]
    private Animation garageDoor;
    [SerializeField]
    private Animation playMenuAnim;
    [SerializeField]
    private Animation optionsMenuAnim;
    [SerializeField]
    private Animation shopMenuAnim;
    [SerializeField]
    private Animation highScoreMenuAnim;
    [SerializeField]
    private Animation itemsMenuAnim;
    [SerializeField]
    private Animation moreCoinsMenuAnim;
    [SerializeField]
    private UICheckbox musicButton;
    [SerializeField]
    private UICheckbox soundFxButton;
    [SerializeField]
    private UIButton buttonShopPrev;
    [SerializeField]
    private UIButton buttonShopNext;
    [SerializeField]
    private UIButton buttonHighscoreNext;
    [SerializeField]
    private UIButton buttonHighscorePrev;
    [SerializeField]
    private GameObject rateGameMenu;

    /// <summary>
    /// Lazy lookup. It returns the cached component if there is one, otherwise the first one found
    /// in the loaded scene. Only when neither exists does it add a new component on a fresh
    /// GameObject named MainMenuAnimationManager. The result is cached, so later calls skip the
    /// scene search.
    /// </summary>
    internal static MainMenuButtonManager Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(MainMenuButtonManager)) as MainMenuButtonManager);
            if (instance != null)
                return instance;
            instance = new GameObject("MainMenuAnimationManager").AddComponent<MainMenuButtonManager>();
            return instance;
        }
    }

    internal Animation CamAnim
    {
        get
        {
            return this.camAnim;
        }
        set
        {
            this.camAnim = value;
        }
    }

    internal Animation GarageDoor
    {
        get
        {
            return this.garageDoor;
        }
        set
        {
            this.garageDoor = value;
        }
    }

    internal Animation PlayMenuAnim
    {
        get
        {
            return this.playMenuAnim;
        }
        set
        {
            this.playMenuAnim = value;
        }
    }

    internal Animation OptionsMenuAnim
    {
        get
        {
            return this.optionsMenuAnim;
        }
        set
        {
            this.optionsMenuAnim = value;
        }
    }

    internal Animation ShopMenuAnim
    {
        get
        {
            return this.shopMenuAnim;
        }
        set
        {
            this.shopMenuAnim = value;
        }
    }

    internal Animation HighScoreMenuAnim
    {
        get
        {
            return this.highScoreMenuAnim;
        }
        set
        {
            this.highScoreMenuAnim = value;
        }
    }

    internal Animation ItemsMenuAnim
    {
        get
        {
            return this.itemsMenuAnim;
        }
        set
        {
            this.itemsMenuAnim = value;
        }
    }

    internal Animation MoreCoinsMenuAnim
    {
        get
        {
            return this.moreCoinsMenuAnim;
        }
        set
        {
            this.moreCoinsMenuAnim = value;
        }
    }

    internal UICheckbox MusicButton
    {
        get
        {
            return this.musicButton;
        }
        set
        {
            this.musicButton = value;
        }
    }

    internal UICheckbox SoundFxButton
    {
        get
        {
            return this.soundFxButton;
        }
        set
        {
            this.soundFxButton = value;
        }
    }

    internal UIButton ButtonShopPrev
    {
        get
        {
            return this.buttonShopPrev;
        }
        set
        {
            this.buttonShopPrev = value;
        }
    }

    internal UIButton ButtonShopNext
    {
        get
        {
            return this.buttonShopNext;
        }
        set
        {
            this.buttonShopNext = value;
        }
    }

    internal UIButton ButtonHighScoreNext
    {
        get
        {
            return this.buttonHighscoreNext;
        }
        set
        {
            this.buttonHighscoreNext = value;
        }
    }

    internal UIButton ButtonHighscorePrev
    {
        get
        {
            return this.buttonHighscorePrev;
        }
        set
        {
            this.buttonHighscorePrev = value;
        }
    }

    internal GameObject RateGameMenu
    {
        get
        {
            return this.rateGameMenu;
        }
        set
        {
            this.rateGameMenu = value;
        }
    }

    /// <summary>
    /// Initialization runs in Awake, so the panels are already hidden when the scene's first frame
    /// renders.
    /// </summary>
    private void Awake()
    {
        this.Initialize();
    }

    private void Initialize()
    {
        // In the Endless scene, the panels are left as they are and neither the checkboxes nor the
        // arrow buttons are set up.
        if (Application.loadedLevelName == "Endless")
            return;
        // All six menu panels start inactive. The only reactivations in this class are in
        // ButtonMenuMoreCoinsMenuApply and ButtonMenuMoreCoinsMenuCancel.
        this.PlayMenuAnim.gameObject.SetActive(false);
        this.OptionsMenuAnim.gameObject.SetActive(false);
        this.ShopMenuAnim.gameObject.SetActive(false);
        this.HighScoreMenuAnim.gameObject.SetActive(false);
        this.MoreCoinsMenuAnim.gameObject.SetActive(false);
        this.ItemsMenuAnim.gameObject.SetActive(false);
        // Each checkbox is seeded from the matching Off query, so a checked box stands for music
        // or effects being off.
        this.MusicButton.startsChecked = SoundManager.Instance.IsMusicOff();
        this.SoundFxButton.startsChecked = SoundManager.Instance.IsSoundFxOff();
        this.SetArrowButtonsStates();
    }

    /// <summary>
    /// Refreshes the coin total before the Shop menu is recorded, so the label is up to date when
    /// the shop appears.
    /// </summary>
    internal void ButtonPlay()
    {
        PurchaseControls.Instance.RefreshTotalCoinsLabel();
        this.PlayMenuAnim.Play("animPlayDismissForShop");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Shop);
    }

    /// <summary>
    /// Dismisses the play panel with the Items clip and records Items as the menu being opened.
    /// </summary>
    internal void ButtonShop()
    {
        this.PlayMenuAnim.Play("animPlayDismissForItems");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Items);
    }

    internal void ButtonOptions()
    {
        this.PlayMenuAnim.Play("animPlayDismissForOptions");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Options);
    }

    /// <summary>
    /// The best-score label is refreshed before the Highscores menu is recorded.
    /// </summary>
    internal void ButtonHighscore()
    {
        ScoreManager.Instance.RefreshBestScoreLabel();
        this.PlayMenuAnim.Play("animPlayDismissForHighscore");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Highscores);
    }

    /// <summary>
    /// Each back handler plays its panel's dismiss clip and records Play, which makes ButtonEscape
    /// quit on the next back press.
    /// </summary>
    internal void ButtonOptionsBack()
    {
        this.OptionsMenuAnim.Play("animOptionsDismiss");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Play);
    }

    internal void ButtonShopBack()
    {
        // Hides the more-coins panel outright, with no clip, before the shop panel is dismissed,
        // so it is not left active on the return to the play menu.
        this.MoreCoinsMenuAnim.gameObject.SetActive(false);
        this.ShopMenuAnim.Play("animShopDismiss");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Play);
    }

    internal void ButtonItemsBack()
    {
        this.ItemsMenuAnim.Play("animItemsDismiss");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Play);
    }

    internal void ButtonHighscoreBack()
    {
        this.HighScoreMenuAnim.Play("animHighScoreDismiss");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Play);
        // Runs after the menu change is recorded, so the next visit to the highscores starts from
        // TopListScript's reset page state.
        TopListScript.instance.ResetPage();
    }

    /// <summary>
    /// Opening more coins from the shop records MenuMoreCoinsCars. ButtonEscape maps that to
    /// ButtonMoreCoinsBackCars, which leads back to Shop.
    /// </summary>
    internal void ButtonMoreCoins()
    {
        this.ShopMenuAnim.Play("animShopDismissForMoreCoins");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.MenuMoreCoinsCars);
    }

    internal void ButtonMoreCoinsBackCars()
    {
        this.MoreCoinsMenuAnim.Play("animMoreCoinsDismiss");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Shop);
    }

    /// <summary>
    /// Back path for more coins opened through ButtonMenuMoreCoinsMenuApply, which records
    /// MenuMoreCoinsItems; it returns to Items.
    /// </summary>
    internal void ButtonMoreCoinsBackItems()
    {
        this.MoreCoinsMenuAnim.Play("animMoreCoinsDismissForItems");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.Items);
    }

    /// <summary>
    /// On confirmation, the confirm dialog held by ShopManager is hidden. The more-coins panel is
    /// activated before its bring-in clip is played, and MenuMoreCoinsItems is recorded so the back
    /// key lands on ButtonMoreCoinsBackItems.
    /// </summary>
    internal void ButtonMenuMoreCoinsMenuApply()
    {
        ShopManager.Instance.MenuMoreCoinsConfirmMenu.SetActive(false);
        this.MoreCoinsMenuAnim.gameObject.SetActive(true);
        this.MoreCoinsMenuAnim.Play("animMoreCoinsBringIn");
        GameManager.Instance.SetInputControls(false, GameManager.OpenedMenu.MenuMoreCoinsItems);
    }

    /// <summary>
    /// Cancel restores the items panel and hides more coins with no clip and no SetInputControls
    /// call, so the recorded menu stays as it was.
    /// </summary>
    internal void ButtonMenuMoreCoinsMenuCancel()
    {
        ShopManager.Instance.MenuMoreCoinsConfirmMenu.SetActive(false);
        this.ItemsMenuAnim.gameObject.SetActive(true);
        this.MoreCoinsMenuAnim.gameObject.SetActive(false);
    }

    internal void ButtonMusic()
    {
        // The checkbox state is passed straight through; per Initialize, a checked box corresponds
        // to IsMusicOff having been true.
        SoundManager.Instance.SetMusicVolume(this.MusicButton.isChecked);
    }

    /// <summary>
    /// Back-key handler that does nothing while GameManager.CanEscapeInput is false. Otherwise each
    /// recorded menu goes to the handler its on-screen back button uses, the play menu quits the
    /// application, and the two pause states are handed to GameManager. A CurrentMenu value with no
    /// case here is ignored.
    /// </summary>
    internal void ButtonEscape()
    {
        if (!GameManager.Instance.CanEscapeInput)
            return;
        switch (GameManager.Instance.CurrentMenu)
        {
            case GameManager.OpenedMenu.Play:
                // Application.Quit has no effect when running in the editor.
                Application.Quit();
                break;
            case GameManager.OpenedMenu.Shop:
                this.ButtonShopBack();
                break;
            case GameManager.OpenedMenu.Items:
                this.ButtonItemsBack();
                break;
            case GameManager.OpenedMenu.Options:
                this.ButtonOptionsBack();
                break;
            case GameManager.OpenedMenu.Highscores:
                this.ButtonHighscoreBack();
                break;
            case GameManager.OpenedMenu.MenuMoreCoinsCars:
                this.ButtonMoreCoinsBackCars();
                break;
            case GameManager.OpenedMenu.MenuMoreCoinsItems:
                this.ButtonMoreCoinsBackItems();
                break;
            case GameManager.OpenedMenu.Pause:
                GameManager.Instance.Resume();
                break;
            case GameManager.OpenedMenu.PauseMoreCoins:
                GameManager.Instance.CloseMoreCoinsMenu();
                break;
        }
    }

    internal void ButtonRateYes()
    {
        // The prompt is hidden before the URL is opened, so it is already gone if the app loses
        // focus.
        this.RateGameMenu.SetActive(false);
        Application.OpenURL("market://details?id=net.solnozo.racing");
    }

    internal void ButtonRateLater()
    {
        // Only hides the prompt; nothing is saved here.
        this.RateGameMenu.SetActive(false);
    }

    /// <summary>
    /// Sets the shop arrows from the car index within the car array. With 5 cars: index 0 disables
    /// Prev, index 4 disables Next, and index 2 enables both.
    /// </summary>
    internal void SetCarSelectionButtonsState(int arrayIndex, int arrayLength)
    {
        if (arrayIndex <= 0)
            this.ButtonShopPrev.isEnabled = false;
        else if (arrayIndex >= arrayLength - 1)
        {
            this.ButtonShopNext.isEnabled = false;
        }
        else
        {
            this.ButtonShopNext.isEnabled = true;
            this.ButtonShopPrev.isEnabled = true;
        }
    }

    /// <summary>
    /// Same scheme for highscore pages, but the end tests are strict. A page below 0 disables Prev,
    /// a page above maxPageCount disables Next, and pages 0 through maxPageCount inclusive enable
    /// both; with maxPageCount 3, pages 0 and 3 both enable both arrows.
    /// </summary>
    internal void SetHighscoreButtonsState(int currentPageNum, int maxPageCount)
    {
        if (currentPageNum < 0)
            this.ButtonHighscorePrev.isEnabled = false;
        else if (currentPageNum > maxPageCount)
        {
            this.ButtonHighScoreNext.isEnabled = false;
        }
        else
        {
            this.ButtonHighScoreNext.isEnabled = true;
            this.ButtonHighscorePrev.isEnabled = true;
        }
    }

    private void SetArrowButtonsStates()
    {
        // The car index comes from the saved PlayerArrayNum preference, defaulting to 0 when none
        // is saved, and highscores start at page 0.
        this.SetCarSelectionButtonsState(PlayerPrefs.GetInt("PlayerArrayNum", 0), ShopManager.Instance.CarPrefabsArray.Length);
        // UpdateColor is called after the isEnabled flags are set, so each arrow's colour reflects
        // its new flag.
        this.ButtonShopPrev.UpdateColor(true, true);
        this.ButtonShopNext.UpdateColor(true, true);
        this.SetHighscoreButtonsState(0, TopListScript.instance.maxPages);
        this.ButtonHighScoreNext.UpdateColor(true, true);
        this.ButtonHighscorePrev.UpdateColor(true, true);
    }
}
