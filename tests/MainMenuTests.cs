/*
 * Drives the main menu scene through the Play helpers. Each test launches on wiped PlayerPrefs,
 * runs scripted clicks, keys and waits, then checks what GameObject.Find sees, label texts, stored
 * prefs and flags on the fake services. Launch can seed PlayerPrefs through its callback before
 * the intro runs, and Relaunch simulates a later run that keeps those prefs. Several tests assert
 * Click's bool result to check whether a click was taken. Because the tests share static game
 * state, Play turns off parallel test runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The main menu's jobs (1 to 9 in JOBS.md), run through the start.</summary>
public sealed class MainMenuTests
{
    [Fact]
    public void Launch_plays_the_intro_counts_the_run_and_prompts_a_rating_on_the_second()
    {
        // A first launch on a wiped device stores RunCount 1 and shows no rate prompt. The play
        // menu takes clicks right after the 3 s intro wait, and the banner and a ready
        // interstitial are already set up.
        Launch();
        Assert.True(Shown("PlayMenu"));
        Assert.True(Click("ButtonOptions"));
        Assert.Equal(1, PlayerPrefs.GetInt("RunCount"));
        Assert.False(Shown("RateGameMenu"));
        Assert.True(AdMob.bannerShown);
        Assert.True(AdMob.isInterstitalReady());

        // Relaunch keeps PlayerPrefs, so RunCount goes to 2, the launch that shows the rate
        // prompt. Its yes button opens the store page, which is checked through the engine log.
        Relaunch();
        Assert.Equal(2, PlayerPrefs.GetInt("RunCount"));
        Assert.True(Shown("RateGameMenu"));
        Click("ButtonRateYes");
        Assert.False(Shown("RateGameMenu"));
        Assert.True(Logged("OpenURL market://details?id=net.solnozo.racing"));
    }

    /// <summary>
    /// Each case seeds RunCount and the launch adds one. A seed of 2 becomes 3 and shows no prompt,
    /// while 9 becomes 10 and 39 becomes 40, and both of those prompt.
    /// </summary>
    [Theory]
    [InlineData(2, false)]
    [InlineData(9, true)]
    [InlineData(39, true)]
    public void The_rate_prompt_shows_on_the_2nd_10th_and_40th_launch_only(int launchesBefore, bool shown)
    {
        Launch(() => PlayerPrefs.SetInt("RunCount", launchesBefore));
        Assert.Equal(shown, Shown("RateGameMenu"));
        // The later button exists only on a shown prompt, and clicking it must close the prompt.
        if (shown)
        {
            Click("ButtonRateLater");
            Assert.False(Shown("RateGameMenu"));
        }
    }

    [Fact]
    public void A_launch_is_counted_once_however_often_the_scenes_load()
    {
        // Seeding 1 makes this the second launch, so the prompt appears and is dismissed. The race
        // and the pause menu's way back then reload the MainMenu scene without calling Relaunch.
        Launch(() => PlayerPrefs.SetInt("RunCount", 1));
        Click("ButtonRateLater");
        Race();
        Run("click ButtonPause", "wait 1", "click ButtonPauseMainMenu", "click ButtonMainMenuApply", "wait 4");
        // Coming back to the menu scene must neither push RunCount past 2 nor show the prompt
        // again. Here it is Relaunch, not a scene load, that sets GameManager.isFirstRun back to
        // true.
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal(2, PlayerPrefs.GetInt("RunCount"));
        Assert.False(Shown("RateGameMenu"));
    }

    [Fact]
    public void Menus_move_through_their_animations_with_input_off_and_escape_goes_back()
    {
        Launch();
        // The first click starts the options transition. A second click right away is refused, and
        // 2 s later the options menu has replaced the play menu.
        Assert.True(Click("ButtonOptions"));
        Assert.False(Click("ButtonShop"));
        Wait(2);
        Assert.True(Shown("OptionsMenu"));
        Assert.False(Shown("PlayMenu"));

        // Escape from a submenu returns to the play menu. The sequence then visits high scores,
        // the items shop (ButtonShop) and the car shop (ButtonPlay), and each back button or
        // Escape leads home.
        Run("key Escape", "wait 2");
        Assert.True(Shown("PlayMenu"));
        Run("click ButtonHighscore", "wait 2");
        Assert.True(Shown("HighScoreMenu"));
        Run("click ButtonHighScoreBack", "wait 2");
        Run("click ButtonShop", "wait 2");
        Assert.True(Shown("ItemsMenu"));
        Run("click ButtonItemsBack", "wait 2", "click ButtonPlay", "wait 2");
        Assert.True(Shown("ShopMenu"));
        Run("key Escape", "wait 2");
        Assert.True(Shown("PlayMenu"));

        // Escape on the play menu itself asks the engine to quit instead of going back.
        Assert.False(Engine.QuitRequested);
        Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void The_car_shop_browses_buys_with_coins_and_selects_the_car_the_race_uses()
    {
        // The 2500 seeded coins cover one 2000-coin car and leave 500, which is too few for the
        // last car.
        Launch(() => PlayerPrefs.SetInt("TotalCoins", 2500));
        Run("click ButtonPlay", "wait 2");
        Assert.Equal("Sedan", Label("CarName"));
        Assert.True(Shown("ButtonShopPlay"));
        // The list starts on its first car, so the previous button's collider is off.
        Assert.False(Enabled("ButtonPrev"));

        Click("ButtonNext");
        Assert.Equal("Coupe", Label("CarName"));
        Assert.Equal("4", Label("CarLives"));
        Assert.Equal("2000", Label("Price"));
        // The second car is locked until bought, so its big lock sprite is enabled and both arrows
        // work.
        Assert.True(GameObject.Find("LockedBig").GetComponent<UISprite>().enabled);
        Assert.True(Enabled("ButtonPrev") && Enabled("ButtonNext"));

        // Buying spends 2000 of 2500 and hides the price. Selecting stores index 1 in
        // PlayerArrayNum and puts the first car back into the Select state.
        Click("ButtonBuyCar");
        Assert.Equal("500", Label("ShopCoins"));
        Assert.False(Shown("PriceText"));
        Click("ButtonSelect");
        Assert.True(Shown("SelectedCarSign"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerArrayNum"));
        Assert.Equal(ShopAttributes.PurchaseStates.Select, (ShopAttributes.PurchaseStates)PlayerPrefs.GetInt("SedanPurchaseState"));

        // The third car is the last one, so next is disabled. Trying to buy it with 500 coins
        // leaves the balance alone and opens the more-coins menu after its animation.
        Click("ButtonNext");
        Assert.Equal("Sport", Label("CarName"));
        Assert.False(Enabled("ButtonNext"));
        Click("ButtonBuyCar");
        Wait(2);
        Assert.True(Shown("MoreCoinsMenu"));
        Assert.Equal(500, PlayerPrefs.GetInt("TotalCoins"));

        // Back on the second car, starting the race shows the loading panel, and the race uses
        // that car's 4 lives and minimum speed 22.
        Run("click ButtonMoreCoinsBack", "wait 2", "click ButtonPrev");
        UICamera.Tap(GameObject.Find("ButtonShopPlay"));
        Assert.True(Shown("LoadingPanel"));
        Wait(3);
        Assert.Equal("x 4", Label("Lives"));
        Assert.Equal(22, Player.PlayerVehicleProperties.minimumSpeed);
    }

    [Fact]
    public void The_items_shop_sells_fog_and_shields_and_asks_for_coins_when_short()
    {
        // 1600 coins pay for one fog and one shield with 100 left, and both counts are stored in
        // PlayerPrefs as well as shown.
        Launch(() => PlayerPrefs.SetInt("TotalCoins", 1600));
        Run("click ButtonShop", "wait 2", "click ButtonBuyFog", "click ButtonBuyShield");
        Assert.Equal("1", Label("FogCount"));
        Assert.Equal("1", Label("ShieldCount"));
        Assert.Equal("100", Label("ItemsCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("FogCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("ShieldCount"));

        // With 100 coins a further purchase swaps the items menu for a confirm dialog. Cancel
        // restores the items menu, apply opens the more-coins menu, and Escape returns to items
        // without spending anything.
        Click("ButtonBuyFog");
        Assert.True(Shown("MenuMoreCoinsConfirm"));
        Assert.False(Shown("ItemsMenu"));
        Click("ButtonMenuMoreCoinsMenuCancel");
        Assert.True(Shown("ItemsMenu"));
        Run("click ButtonBuyShield", "click ButtonMenuMoreCoinsMenuApply", "wait 1");
        Assert.True(Shown("MoreCoinsMenu"));
        Run("key Escape", "wait 1");
        Assert.True(Shown("ItemsMenu"));
        Assert.Equal(100, PlayerPrefs.GetInt("TotalCoins"));
    }

    [Fact]
    public void Coin_packs_show_store_prices_and_only_a_paid_purchase_adds_coins()
    {
        // Pack labels come from the store's price strings. A purchase the fake store does not pay
        // adds nothing and is logged.
        Launch();
        Run("click ButtonPlay", "wait 2", "click ButtonMoreCoins", "wait 2");
        Assert.Equal("$0.99", Label("Price10K"));
        Assert.Equal("$11.99", Label("Price250K"));

        Click("ButtonCoins10K");
        Assert.Equal("0", Label("MoreCoinsCoins"));
        Assert.True(Logged("purchase of coin10000 not paid"));

        // Only the next purchase is paid, so the 25K pack adds exactly 25000 coins, and afterwards
        // the store no longer reports the pack as owned.
        GoogleIAB.PayNextPurchaseForTest();
        Click("ButtonCoins25K");
        Assert.Equal("25000", Label("MoreCoinsCoins"));
        Assert.Equal(25000, PlayerPrefs.GetInt("TotalCoins"));
        Assert.False(GoogleIAB.Owns("coin25000"));
    }

    [Fact]
    public void Options_keep_sound_settings_across_launches_choose_a_language_and_a_player_name()
    {
        Launch();
        // Toggling Music and Sound on the options menu mutes both.
        Run("click ButtonOptions", "wait 2", "toggle Music", "toggle Sound");
        Assert.True(SoundManager.Instance.Music.mute);
        Assert.True(SoundManager.Instance.IsSoundFxOff());

        // The typed name is stored upper-cased with its accented letters reduced to plain ones,
        // and the same value goes to the Facebook client. The language popup offers only English
        // and Turkish.
        Run("select Language Turkish", "type PlayerName çağrı öz");
        Assert.Equal("Turkish", Localization.instance.currentLanguage);
        Assert.Equal(new[] { "English", "Turkish" }, GameObject.Find("Language").GetComponent<UIPopupList>().items);
        Assert.Equal("CAGRI OZ", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("CAGRI OZ", FacebookSceneClient.playerName);

        // After a relaunch the Music box is checked and music is still muted, so the setting comes
        // back from PlayerPrefs. Toggling it again unmutes.
        Relaunch();
        Run("click ButtonOptions", "wait 2");
        Assert.True(GameObject.Find("Music").GetComponent<UICheckbox>().isChecked);
        Assert.True(SoundManager.Instance.Music.mute);
        Run("toggle Music");
        Assert.False(SoundManager.Instance.Music.mute);
        Assert.False(SoundManager.Instance.IsMusicOff());

        // The language choice also survives a relaunch.
        Run("select Language English");
        Relaunch();
        Assert.Equal("English", Localization.instance.currentLanguage);
    }

    [Fact]
    public void High_scores_come_from_the_top_list_a_page_at_a_time()
    {
        // The seeded best score is shown as it is. The seven sent scores fill the list five per
        // page in descending order: 900, 800, 700, 500, 300, then 200 and 100.
        Launch(() => PlayerPrefs.SetInt("BestScore", 950));
        foreach (int score in new[] { 300, 900, 100, 700, 500, 800, 200 }) TopListScript.instance.SendScore(score, "P" + score);
        Run("click ButtonHighscore", "wait 2");
        Assert.Equal("950", Label("BestScore"));
        Assert.Equal(new[] { "P900", "P800", "P700", "P500", "P300" }, Enumerable.Range(1, 5).Select(i => Label("Name" + i)));
        Assert.Equal("900", Label("Score1"));

        // On the first page the previous button is off, and clicking it leaves the page unchanged.
        Run("click ButtonPrevPage", "wait 0.1");
        Assert.False(Enabled("ButtonPrevPage"));
        Assert.Equal("P900", Label("Name1"));

        // The second page holds the last two names and blanks the other three labels. It is the
        // last page, so next does nothing there.
        Run("click ButtonNextPage", "wait 0.1");
        Assert.Equal(new[] { "P200", "P100", "", "", "" }, Enumerable.Range(1, 5).Select(i => Label("Name" + i)));
        Assert.True(Enabled("ButtonPrevPage"));
        Run("click ButtonNextPage", "wait 0.1");
        Assert.False(Enabled("ButtonNextPage"));
        Assert.Equal("P200", Label("Name1"));

        Run("click ButtonPrevPage", "wait 0.1");
        Assert.Equal("P900", Label("Name1"));
        Assert.True(Enabled("ButtonNextPage"));
    }

    [Fact]
    public void Facebook_buttons_follow_the_session()
    {
        Launch();
        // Only one of the login and logout buttons shows at a time, switching with the fake
        // session, and logout ends the session.
        Assert.True(Shown("ButtonFacebookLogin"));
        Assert.False(Shown("ButtonFacebookLogout"));
        Click("ButtonFacebookLogin");
        Assert.True(Shown("ButtonFacebookLogout"));
        Assert.False(Shown("ButtonFacebookLogin"));
        Click("ButtonFacebookLogout");
        Assert.True(Shown("ButtonFacebookLogin"));
        Assert.False(FacebookAndroid.isSessionValid());
    }

    [Fact]
    public void The_house_ad_shows_once_a_launch_reports_a_click_and_is_not_offered_again()
    {
        // Without the seeded Advertise entry the first house ad pops up. Mouse input on the UI
        // camera stays off until the popup is answered.
        Launch(seenAds: false);
        Assert.Equal("Try our new puzzle game!", GameObject.Find("PopupText").GetComponent<TextMesh>().text);
        UICamera uiCamera = GameManager.Instance.UiCamera;
        Assert.False(uiCamera.useMouse);
        // Yes turns input back on, opens the ad's store link and reports the click for ad "1" to
        // the test server. A second later the popup camera is gone and the menu takes clicks
        // again.
        Click("PopupYes");
        Assert.True(uiCamera.useMouse);
        Assert.True(Logged("OpenURL market://details?id=example.house.puzzle"));
        Assert.True(Commands.Server.WasClicked("1"));
        Wait(1);
        Assert.False(Shown("PopupCamera"));
        Assert.True(Click("ButtonPlay"));

        // The next launch offers the second ad and No closes it. Once both ads have been answered,
        // the third launch shows no popup.
        Relaunch();
        Assert.Equal("Race bikes in our next game!", GameObject.Find("PopupText").GetComponent<TextMesh>().text);
        Run("click PopupNo", "wait 1");
        Assert.False(Shown("PopupWindow"));

        Relaunch();
        Assert.False(Shown("PopupWindow"));
        Assert.True(Click("ButtonPlay"));
    }
}
