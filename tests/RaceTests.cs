/*
 * Drives the race scene through the Play helpers. Each test launches on wiped PlayerPrefs, enters
 * the race from the car shop, then steps game time with wait, tilt, hold and release commands
 * while reading the player, the generators, the score, labels and render settings. Some tests
 * place traffic, obstacles or pickups by hand, or change speeds and distances on the generators,
 * to force a hit or a pass at a known spot. Until polls a condition and fails when its game-time
 * limit runs out. CrashOut tilts into the barrier until the game-over menu shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The race's jobs (10 to 20 in JOBS.md), run through the start.</summary>
public sealed class RaceTests
{
    [Fact]
    public void The_race_starts_with_the_intro_then_the_hud_and_the_first_car()
    {
        // Tapping play goes straight to the UI camera, so the loading panel can be checked before
        // any wait. A second later it is gone, and the player waits at z 7, stopped, with three
        // lives and the traffic lamp up.
        Launch();
        Run("click ButtonPlay", "wait 2");
        UICamera.Tap(GameObject.Find("ButtonShopPlay"));
        Assert.True(Shown("LoadingPanel"));
        Run("wait 1");
        Assert.False(Shown("LoadingPanel"));
        Assert.Equal("x 3", Label("Lives"));
        Assert.Equal(7f, Player.T.position.z);
        Assert.Equal(0f, Player.CurrentSpeed);
        Assert.True(Shown("TrafficLamp"));
        Assert.False(GameManager.Instance.IsGameStart);
        // Before the start, the pause button refuses clicks.
        Assert.False(Click("ButtonPause"));

        // After 1.1 s more the game has started, the HUD slides in, exactly one traffic car has
        // spawned and the player has moved.
        Wait(1.1f);
        Assert.True(GameManager.Instance.IsGameStart);
        Assert.True(GameManager.Instance.UiAnimation.IsPlaying("animHudBringIn"));
        Assert.Single(TrafficGenerator.Instance.generatedVehicles);
        Assert.True(Player.T.position.z > 7f);
    }

    [Fact]
    public void Driving_reaches_the_minimum_speed_nitro_runs_to_the_maximum_and_tilt_steers()
    {
        Launch();
        Race();
        // Two seconds in, the car holds its minimum speed of 20, labelled 60.
        Wait(2);
        Assert.Equal(20f, Player.CurrentSpeed);
        Assert.Equal("60", Label("Speed"));

        // Holding runs nitro: its effect shows, the camera moves farther from the car, and 5 s
        // later speed has reached 40, labelled 120.
        Run("hold", "wait 1");
        Assert.True(Player.NitroGO.activeSelf);
        Assert.True(CameraMovement.Instance.CarInterval > CameraMovement.Instance.InitialCarInterval);
        Run("wait 5");
        Assert.Equal(40f, Player.CurrentSpeed);
        Assert.Equal("120", Label("Speed"));

        // Once released, nitro stops and speed falls back to the car's minimum within 5 s.
        Run("release", "wait 5");
        Assert.False(Player.NitroGO.activeSelf);
        Assert.Equal(Player.PlayerVehicleProperties.minimumSpeed, Player.CurrentSpeed);

        // Half a second of left tilt moves the car more than 0.3 units left.
        float x = Player.T.position.x;
        Run("tilt -0.5", "wait 0.5", "tilt 0");
        Assert.True(Player.T.position.x < x - 0.3f);
    }

    [Fact]
    public void The_speed_label_reads_the_minimum_as_60_and_caps_at_the_maximum_threshold()
    {
        Launch();
        Race();
        var car = Player.PlayerVehicleProperties;
        // The speed is set directly and the label refreshed. The cases fit a label of three times
        // the speed capped at 120: 10 shows 30, 25 shows 75, and 45 would be 135 but shows 120.
        foreach ((float speed, string label) in new[] { (10f, "30"), (25f, "75"), (45f, "120") })
        {
            Player.CurrentSpeed = speed;
            InGameUIManager.Instance.RefreshSpeedLabel(car);
            Assert.Equal(label, Label("Speed"));
        }
    }

    [Fact]
    public void The_road_runs_through_themes_and_tunnels_with_speed_ups_traffic_and_mist()
    {
        // Thirty shields let Shielded keep the car protected through a long nitro drive.
        Launch(() => PlayerPrefs.SetInt("ShieldCount", 30));
        Race();
        Run("hold");
        RoadGenerator roads = RoadGenerator.Instance;
        // By the first tunnel the generator keeps at most three road pieces, each still ending
        // ahead of the camera. The second theme has raised difficulty to 1.
        Until(() => Player.IsInTunnel, 60);
        Assert.True(roads.generatedRoads.Count <= 3);
        Assert.All(roads.generatedRoads, r => Assert.True(r.transform.position.z + r.GetComponent<RoadProperties>().length > CameraMovement.Instance.CamT.position.z));
        Assert.Equal(2, roads.ThemeNumber);
        Assert.Equal(1, GameManager.Instance.Difficulty);
        // Half a second later the car's minimum speed is 26, the label threshold is 80, and the
        // speed-up sign is shown.
        Wait(0.5f);
        Assert.Equal(26, Player.PlayerVehicleProperties.minimumSpeed);
        Assert.Equal(80, InGameUIManager.Instance.MinimumSpeedLabelThreshold);
        Assert.True(Shown("SpeedUpSign"));

        // Each condition calls Shielded first, so a shield is renewed on every poll. The drive
        // then waits, in turn, for a traffic car signalling, for theme 4 with at least three
        // generation steps, for mist below fog end 300, and for the next theme's tunnel.
        Until(() => Shielded() && TrafficGenerator.Instance.generatedVehicles.Any(v => v.GetComponent<TrafficControls>().SignalAnimation.isPlaying), 60);
        Until(() => Shielded() && roads.ThemeNumber >= 4, 120);
        Assert.True(TrafficGenerator.Instance.GenerateCount >= 3);
        Until(() => Shielded() && RenderSettings.fogEndDistance < 300, 150);
        Assert.True(RenderSettings.fogEndDistance < 300);
        int theme = roads.ThemeNumber;
        Until(() => Shielded() && roads.ThemeNumber > theme && Player.IsInTunnel, 60);
        // Eight seconds into that tunnel the fog end is back at 300.
        Wait(8);
        Assert.Equal(300, RenderSettings.fogEndDistance);
    }

    /// <summary>Keeps a shield up, so that traffic can't end a long drive.</summary>
    private static bool Shielded()
    {
        // It clicks only when unprotected, so no shield is used up early. The constant true lets a
        // call sit first in an Until condition without deciding it.
        if (!Player.IsShieldProtection) Click("ButtonShield");
        return true;
    }

    [Fact]
    public void Traffic_spawns_ahead_below_the_players_speed_and_is_replaced_once_behind_the_camera()
    {
        Launch();
        Race();
        // One second in, the first car is 40 to 50 units ahead, slower than the player's minimum
        // speed, and on one of the three lanes at x −1.6, 0 or 1.6.
        Wait(1);
        GameObject car = TrafficGenerator.Instance.generatedVehicles[0];
        var traffic = car.GetComponent<VehicleProperties>();
        Assert.InRange(car.transform.position.z - Player.T.position.z, 40f, 50f);
        Assert.True(traffic.topSpeed < Player.PlayerVehicleProperties.minimumSpeed);
        Assert.Contains(car.transform.position.x, new[] { -1.6f, 0f, 1.6f });

        // Driving straight, the loop waits up to 20 s until the car is destroyed, which Unity's
        // bool test on the GameObject reports. A replacement keeps the list non-empty.
        Run("tilt 0");
        for (int i = 0; i < 40 && car; i++) Wait(0.5f);
        Assert.False(car);
        Assert.NotEmpty(TrafficGenerator.Instance.generatedVehicles);
    }

    [Fact]
    public void A_car_behind_a_slower_one_slows_below_it()
    {
        Launch();
        Race();
        Wait(1);
        TrafficGenerator generator = TrafficGenerator.Instance;
        GameObject leader = generator.generatedVehicles[0];
        // The leader is slowed to 10. A second car, generated 40 ahead, is then put 6 units behind
        // it in the same lane.
        leader.GetComponent<VehicleProperties>().topSpeed = 10;
        generator.DistanceToPlayer = 40;
        generator.GenerateVehicle();
        GameObject follower = generator.generatedVehicles[1];
        follower.transform.position = new Vector3(leader.transform.position.x, 0, leader.transform.position.z - 6);
        Wait(0.2f);
        // Within 0.2 s the follower's top speed drops to 6 to 9, under the leader's 10.
        int speed = follower.GetComponent<VehicleProperties>().topSpeed;
        Assert.InRange(speed, 6, 9);
    }

    [Fact]
    public void Passing_cars_scores_points_on_top_of_the_distance()
    {
        Launch();
        Race();
        Run("hold");
        // The distance share of the score is z / 1.5. The loop waits up to 30 s for the score to
        // pass that by more than one point, showing points beyond distance, and the HUD label
        // matches.
        for (int i = 0; i < 60 && ScoreManager.Instance.Score <= (int)(Player.T.position.z / 1.5) + 1; i++) Wait(0.5f);
        Assert.True(ScoreManager.Instance.Score > Player.T.position.z / 1.5 + 1);
        Assert.Equal(ScoreManager.Instance.Score.ToString(), Label("Score"));
    }

    [Fact]
    public void Near_misses_score_10_to_100_points_and_a_100_point_pass_gives_10_coins()
    {
        Launch();
        Race();
        Wait(1);
        // Each pass calls AddScore with a traffic x offset from the player's x. An offset of 0.5
        // gives nothing, 2.0 gives 40, 2.4 and 3.5 give 10, and 1.3 gives 100 plus 10 coins.
        ScoreManager score = ScoreManager.Instance;
        float x = Player.T.position.x;
        (float offset, int points, int coins)[] passes = { (0.5f, 0, 0), (2.0f, 40, 0), (2.4f, 10, 0), (3.5f, 10, 0), (1.3f, 100, 10) };
        foreach ((float offset, int points, int coins) in passes)
        {
            // Subtracting the current distance share before and after isolates the pass points.
            // The ±1 range allows for the truncation of z / 1.5 while the car moves during the 0.1
            // s wait.
            int before = score.Score - (int)(Player.T.position.z / 1.5);
            int coinsBefore = PurchaseControls.Instance.CollectedCoins;
            score.AddScore(x + offset, 1);
            Wait(0.1f);
            int after = score.Score - (int)(Player.T.position.z / 1.5);
            Assert.InRange(after - before - points, -1, 1);
            Assert.Equal(coins, PurchaseControls.Instance.CollectedCoins - coinsBefore);
            // A scoring pass shows its points as "+" followed by the number, and the passes are
            // spaced a second apart.
            if (points > 0) Assert.Equal("+" + points, Label("ScoreLabel"));
            Wait(1);
        }
    }

    [Fact]
    public void A_crash_costs_a_life_respawns_with_protection_and_the_last_life_ends_the_race()
    {
        Launch();
        Race();
        // Full right tilt hits the barrier, and polling every 0.1 s for up to 10 s finds the lost
        // life.
        Run("wait 1", "tilt 1");
        Until(() => Label("Lives") != "x 3", 10, 0.1f);
        Run("tilt 0");
        // The crash plays the right-side road crash and starts a respawn that ends within 2.5 s.
        // The car is then back at x 0 with protection that ends within 3 more seconds.
        Assert.True(Player.AccidentAnim.IsPlaying("animRoadCrashRight"));
        Assert.True(Player.IsRespawn);
        Wait(2.5f);
        Assert.False(Player.IsRespawn);
        Assert.True(Player.IsRespawnProtection);
        Assert.Equal(0f, Player.T.position.x);
        Wait(3);
        Assert.False(Player.IsRespawnProtection);

        // Crashing out the other two lives ends the race at "x 0".
        CrashOut();
        Assert.Equal("x 0", Label("Lives"));
        Assert.True(GameManager.Instance.IsGameOver);
    }

    [Fact]
    public void A_traffic_hit_picks_its_crash_animation_by_side_and_a_shield_ignores_it()
    {
        Launch(() => PlayerPrefs.SetInt("ShieldCount", 1));
        Race();
        Wait(1);
        TrafficGenerator generator = TrafficGenerator.Instance;
        // With one shield active, a car generated 3 ahead and placed 1 unit ahead of the player in
        // its lane costs no life.
        generator.DistanceToPlayer = 3;
        Run("click ButtonShield");
        generator.GenerateVehicle();
        GameObject car = generator.generatedVehicles.Last();
        car.transform.position = new Vector3(Player.T.position.x, 0, Player.T.position.z + 1);
        Wait(0.2f);
        Assert.Equal("x 3", Label("Lives"));

        // Ten seconds outlast the shield. A car offset 1.1 to the right then costs a life, plays
        // the right hit and switches that car into its accident state.
        Wait(10);
        generator.GenerateVehicle();
        car = generator.generatedVehicles.Last();
        car.transform.position = new Vector3(Player.T.position.x + 1.1f, 0, Player.T.position.z + 1);
        Wait(0.2f);
        Assert.Equal("x 2", Label("Lives"));
        Assert.True(Player.AccidentAnim.IsPlaying("animRightHit"));
        Assert.Equal(TrafficControls.ActionStates.Accident, car.GetComponent<TrafficControls>().CurrentActionState);
    }

    [Fact]
    public void An_obstacle_follows_the_first_tunnel_and_traffic_turns_away_from_it()
    {
        // Index 2 selects the third car for this run. The wait is for the second theme, outside
        // the tunnel, once the obstacle generator has made an obstacle, which must be active and
        // ahead.
        Launch(() => PlayerPrefs.SetInt("PlayerArrayNum", 2));
        Race();
        Run("hold");
        Until(() => RoadGenerator.Instance.ThemeNumber >= 2 && !Player.IsInTunnel && ObstacleGenerator.Instance.IsObstacleCreate, 60);
        GameObject obstacle = ObstacleGenerator.Instance.CreatedObstacle;
        Assert.True(obstacle.activeInHierarchy);
        Assert.True(obstacle.transform.position.z > Player.T.position.z);

        // A roadblock is set in lane 0 at x −1.6, 40 ahead, with a traffic car 30 ahead in the
        // same lane. The car must move to lane 1 within a second, signal right and cross x −1.2
        // within 3 s, which Until asserts.
        GameObject roadblock = ObstacleGenerator.Instance.Obstacles.First(o => o.name == "Roadblock");
        roadblock.SetActive(true);
        roadblock.GetComponent<ObstacleProperties>().laneNumber = 0;
        roadblock.transform.position = new Vector3(-1.6f, 0.1f, Player.T.position.z + 40);
        TrafficGenerator.Instance.GenerateVehicle();
        var car = TrafficGenerator.Instance.generatedVehicles.Last().GetComponent<TrafficControls>();
        car.LaneNumber = 0;
        car.transform.position = new Vector3(-1.6f, 0, Player.T.position.z + 30);
        Wait(1);
        Assert.Equal(1, car.LaneNumber);
        Assert.True(car.SignalAnimation.IsPlaying("animRightSignal"));
        Until(() => car.transform.position.x > -1.2f, 3, 0.1f);
    }

    [Fact]
    public void Speed_lanes_change_the_speed_while_on_them_and_roadblocks_cost_a_life()
    {
        Launch();
        Race();
        Wait(2);
        GameObject[] obstacles = ObstacleGenerator.Instance.Obstacles;
        // Each lane piece is put 3 units ahead in the player's lane, so the car drives onto it
        // within half a second.
        Vector3 ahead = new Vector3(Player.T.position.x, 0.1f, Player.T.position.z + 3);

        // On the speed-up lane, speed goes above the minimum of 20. After 1.5 s the car is off it,
        // and 4 s later speed is back at 20 to 21.
        GameObject speedUp = obstacles.First(o => o.name == "SpeedUpLane");
        speedUp.transform.position = ahead;
        speedUp.SetActive(true);
        Wait(0.5f);
        Assert.True(Player.IsSpeedLane);
        Assert.True(Player.CurrentSpeed > 20);
        Wait(1.5f);
        Assert.False(Player.IsSpeedLane);
        Wait(4);
        Assert.InRange(Player.CurrentSpeed, 20, 21);

        // The slow-down lane pulls speed under 20, and 4 s of driving follow before the next
        // obstacle.
        GameObject slowDown = obstacles.First(o => o.name == "SlowDownLane");
        slowDown.transform.position = new Vector3(Player.T.position.x, 0.1f, Player.T.position.z + 3);
        slowDown.SetActive(true);
        Wait(0.5f);
        Assert.True(Player.CurrentSpeed < 20);
        Wait(4);

        // A narrowing 25 ahead shows the warning label at local position 125, 100, 0. The loop
        // then waits up to 4 s for the hit, which costs a life, plays the third barrier crash and
        // hides the warnings.
        GameObject narrowing = obstacles.First(o => o.name == "LaneNarrowing");
        narrowing.transform.position = new Vector3(Player.T.position.x, 0.1f, Player.T.position.z + 25);
        narrowing.SetActive(true);
        Wait(0.5f);
        Assert.True(WarningController.Instance.WarningLabel.enabled);
        Assert.Equal(new Vector3(125, 100, 0), WarningController.Instance.transform.localPosition);
        Assert.True(Shown("RoadWarnings"));
        for (int i = 0; i < 40 && Label("Lives") == "x 3"; i++) Wait(0.1f);
        Assert.Equal("x 2", Label("Lives"));
        Assert.True(Player.AccidentAnim.IsPlaying("animBarrierCrash3"));
        Assert.False(Shown("RoadWarnings"));
    }

    [Fact]
    public void Coins_after_a_tunnel_are_collected_and_a_magnet_pulls_them_in_for_about_10_seconds()
    {
        Launch();
        Race();
        Run("hold");
        // On reaching the tunnel, ten coins are active.
        Until(() => Player.IsInTunnel, 60);
        GameObject magnet = PickupGenerator.Instance.MagnetGO;
        Assert.True(CoinsGenerator.Instance.CoinsArray.Count(c => c.activeSelf) == 10);
        // A magnet put 2 units ahead is taken within 0.5 s. It widens the coin collider from 1.33
        // by 3 to 6 by 25 and shows its bar.
        magnet.transform.position = Player.T.position + new Vector3(0, 0, 2);
        Wait(0.5f);
        Assert.True(PickupControls.Instance.IsMagnetActive);
        Assert.Equal(new Vector3(6, 1, 25), Player.CoinsCollider.size);
        Assert.True(Shown("MagnetBar"));
        // By the tunnel's end all ten coins are collected, with at least 50 coin particles.
        Until(() => !Player.IsInTunnel, 20);
        Assert.Equal(10, PurchaseControls.Instance.CollectedCoins);
        Assert.True(CoinsGenerator.Instance.CoinsParticle.particleCount >= 50);

        // Nine seconds later the magnet has ended and the collider is back to its normal size.
        Wait(9);
        Assert.False(PickupControls.Instance.IsMagnetActive);
        Assert.Equal(new Vector3(1.33f, 1, 3), Player.CoinsCollider.size);

        // The magnet pickup comes back later with its Graphics child active.
        Until(() => magnet.activeSelf, 60);
        Assert.True(magnet.transform.FindChild("Graphics").gameObject.activeSelf);
    }

    [Fact]
    public void Shield_and_fog_are_used_in_the_race_and_bought_there_when_none_are_left()
    {
        // One shield, one fog and 1200 coins are enough for one in-race shield at 1000, which
        // leaves 200, too little for a fog.
        Launch(() =>
        {
            PlayerPrefs.SetInt("ShieldCount", 1);
            PlayerPrefs.SetInt("FogCount", 1);
            PlayerPrefs.SetInt("TotalCoins", 1200);
        });
        Race();
        Wait(1);
        // An active shield turns its button off and shows a count of 0. It ends within 10.1 s,
        // after which the button works again.
        Run("click ButtonShield");
        Assert.True(Player.IsShieldProtection);
        Assert.True(Player.ShieldGO.activeSelf);
        Assert.False(Enabled("ButtonShield"));
        Assert.Equal("0", Label("HudShieldCount"));
        Wait(10.1f);
        Assert.False(Player.IsShieldProtection);
        Assert.True(Enabled("ButtonShield"));

        // Fog end is forced to 100, so the fog item can be seen restoring it to 300 within 8 s.
        RenderSettings.fogEndDistance = 100;
        Run("click ButtonFog", "wait 8");
        Assert.Equal("0", Label("HudFogCount"));
        Assert.Equal(300, RenderSettings.fogEndDistance);

        // With no shields left, the shield button opens the items menu and pauses the race.
        Run("click ButtonShield");
        Assert.True(Shown("ItemsMenu"));
        Assert.True(GameManager.Instance.IsGamePaused);
        // Buying there costs 1000 of 1200, leaving 200. The fog purchase then goes through the
        // confirm to the in-race more-coins menu with store prices.
        Run("click ButtonBuyShieldGame");
        Assert.Equal("1", Label("ItemsShieldCount"));
        Assert.Equal("200", Label("GameItemsCoins"));
        Run("click ButtonBuyFogGame");
        Assert.True(Shown("MoreCoinsConfirmMenuItems"));
        Run("click ButtonItemsMoreCoinsMenuApply");
        Assert.True(Shown("MoreCoinsMenuItems"));
        Assert.Equal("$0.99", Label("Price10K"));
        // Both back buttons unpause the race, and the car moves again within a second.
        Run("click ButtonMoreCoinGameItemsBack", "click ButtonGameItemsBack");
        Assert.False(GameManager.Instance.IsGamePaused);
        float z = Player.T.position.z;
        Wait(1);
        Assert.True(Player.T.position.z > z);
    }

    [Fact]
    public void Pause_freezes_the_race_and_its_menu_resumes_restarts_or_leaves()
    {
        Launch();
        Race();
        // Pausing sets Time.timeScale to 0, so the car stays at the same z through 2 s.
        Run("wait 1", "click ButtonPause", "wait 1");
        Assert.True(Shown("PauseMenu"));
        Assert.Equal(0f, Time.timeScale);
        float z = Player.T.position.z;
        Wait(2);
        Assert.Equal(z, Player.T.position.z);

        // Resume moves the car again. The Menu key opens pause, and Escape closes it with time
        // scale back at 1.
        Run("click ButtonResume", "wait 1");
        Assert.True(Player.T.position.z > z);
        Run("key Menu", "wait 1");
        Assert.True(Shown("PauseMenu"));
        Run("key Escape", "wait 1");
        Assert.False(Shown("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);

        // Restart needs confirming: cancel returns to pause, and apply puts the car back at the
        // start z of 7.
        Run("click ButtonPause", "wait 1", "click ButtonRestart");
        Assert.True(Shown("RestartConfirmMenu"));
        Run("click ButtonRestartCancel");
        Assert.True(Shown("PauseMenu"));
        Run("click ButtonRestart", "click ButtonRestartApply", "wait 0.1");
        Assert.Equal(7f, Player.T.position.z);

        // Leaving for the main menu also needs confirming, and once applied it reloads the
        // MainMenu scene on its play menu.
        Run("wait 3", "click ButtonPause", "wait 1", "click ButtonPauseMainMenu", "click ButtonMainMenuCancel");
        Assert.True(Shown("PauseMenu"));
        Run("click ButtonPauseMainMenu", "click ButtonMainMenuApply", "wait 3");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.True(Shown("PlayMenu"));
    }

    [Fact]
    public void Game_over_saves_the_score_and_coins_once_posts_the_score_and_offers_a_repair()
    {
        // The run starts with 600 coins and collects 30 before crashing out. Game over shows the
        // interstitial and, on this first race, the score as both current and best.
        Launch(() => PlayerPrefs.SetInt("TotalCoins", 600));
        Race();
        PurchaseControls.Instance.IncreaseCollectedCoinsCount(30);
        CrashOut();
        int score = ScoreManager.Instance.Score;
        Assert.True(Logged("AdMob: interstitial shown"));
        Assert.Equal(score.ToString(), Label("CurrentScore"));
        Assert.Equal(score.ToString(), Label("GameOverBestScore"));
        Assert.Equal("30", Label("GameOverCoins"));
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore"));
        // 600 plus 30 gives 630 saved, and the repair price is 500.
        Assert.Equal(630, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal("500", Label("RepairPrice"));

        // Repair spends 500 of 630, leaving 130, and continues with one life.
        Run("click ButtonFacebookNo", "click ButtonRepair", "click ButtonRepairCarApply", "wait 3");
        Assert.False(GameManager.Instance.IsGameOver);
        Assert.Equal(130, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal("x 1", Label("Lives"));
        // Five more coins bring the total to 135, so only the 5 are added and not the earlier 30
        // again, while the label shows 35 for the whole race.
        PurchaseControls.Instance.IncreaseCollectedCoinsCount(5);
        CrashOut();
        Assert.Equal(135, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal("35", Label("GameOverCoins"));

        // With 135 coins the 500 repair cannot be paid, so it leads through the confirm to the
        // more-coins menu. Replay then restarts at z 7.
        Run("click ButtonFacebookNo", "click ButtonRepair", "click ButtonRepairCarApply");
        Assert.True(Shown("MoreCoinsConfirmMenu"));
        Run("click ButtonMoreCoinsMenuApply");
        Assert.True(Shown("MoreCoinsMenu"));
        Assert.Equal("$0.99", Label("Price10K"));
        Run("click ButtonMoreCoinsGameBack", "click ButtonReplay", "wait 0.1");
        Assert.Equal(7f, Player.T.position.z);

        Run("wait 3");
        CrashOut();
        // The score was posted under the default name, "Player" plus the stored PlayerNameID, and
        // fills the first row.
        Run("click ButtonFacebookNo", "click ButtonMainMenu", "wait 3", "click ButtonHighscore", "wait 2");
        Assert.Equal("Player" + PlayerPrefs.GetInt("PlayerNameID"), Label("Name1"));
    }

    [Fact]
    public void A_new_best_score_offers_the_wall_post_which_logs_in_first_when_needed()
    {
        // The first race beats the unset best score, so the wall-post menu shows. Yes logs in,
        // posts and leaves the post-after-login flag cleared.
        Launch();
        Race();
        CrashOut();
        Assert.True(Shown("PostWallMenu"));
        Run("click ButtonFacebookYes");
        Assert.False(Shown("PostWallMenu"));
        Assert.True(FacebookAndroid.isSessionValid());
        Assert.True(Logged("Facebook: posted"));
        Assert.False(FacebookSceneClient.isPostAfterLogin);

        // Zeroing BestScore makes the replay's score a new best again. Close hides the post menu
        // and leaves the game-over menu shown.
        Run("click ButtonReplay", "wait 3");
        PlayerPrefs.SetInt("BestScore", 0);
        CrashOut();
        Assert.True(Shown("PostWallMenu"));
        Run("click ButtonFacebookClose");
        Assert.False(Shown("PostWallMenu"));
        Assert.True(Shown("GameOverMenu"));
    }
}
