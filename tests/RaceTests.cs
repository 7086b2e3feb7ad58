// Tests of the game's jobs: each builds the start's race scene (RaceScene) and drives it through the
// engine stand-in's frame loop and the GameManager's own button methods, as the start does.
using System.Linq;
using System.Reflection;
using RacingGameKit;
using RacingGameKit.RGKCar;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, as it is in the engine: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test reloads the race scene, so every object is looked up again after each Load.
/// </summary>
public class RaceTests
{
    /// <summary>
    /// A property, not a field, because each load replaces the Race_Manager.
    /// </summary>
    static Race_Manager RaceManager => Object.FindObjectOfType<Race_Manager>();
    static Race_Camera Camera => Object.FindObjectOfType<Race_Camera>();
    /// <summary>
    /// Index 0 is the player and 1 to 5 are AIPLAYER1 to AIPLAYER5, as tagged by RaceScene.
    /// </summary>
    static Transform Car(int index) => GameObject.FindGameObjectWithTag(index == 0 ? "Player" : "AIPLAYER" + index).transform;

    /// <summary>
    /// Returns the GameManager that the freshly built scene has registered as GameManager.instace.
    /// </summary>
    static GameManager Load(RaceTypeEnum raceType = RaceTypeEnum.Circuit, int levelIndex = 0)
    {
        RaceScene.Load(raceType, levelIndex);
        return GameManager.instace;
    }

    // Starts the race, lets it run, then sets the standings and has the player cross the line.
    static void FinishAfter(float seconds, params int[] standings)
    {
        GameManager.instace.StartRace();
        PlayerLoop.Run(seconds);
        for (int i = 0; i < 6; i++)
        {
            Car(i).GetComponent<Racer_Register>().RacerDetail.RacerStanding = standings[i];
        }
        Car(0).GetComponent<Racer_Register>().IsRacerFinished = true;
        PlayerLoop.Step();
    }

    static float Length(Vector3 v) => System.MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

    static void Enter(Collider collider) => Object.FindObjectOfType<EnterStunt>().gameObject.SendMessage("OnTriggerEnter", collider);
    static void Exit() => Object.FindObjectOfType<ExitStunt>().gameObject.SendMessage("OnTriggerExit", Car(0).GetComponent<Collider>());

    [Fact]
    public void TheLevelsSkyboxIsSetWhenTheSceneLoads()
    {
        // Level 3 selects Sky3 of the eleven skies that RaceScene makes.
        Load(levelIndex: 3);
        Assert.Equal("Sky3", RenderSettings.skybox.name);
    }

    [Fact]
    public void TheIntrosStartButtonStartsTheRace()
    {
        var manager = Load();
        Assert.False(RaceManager.IsRaceStarted);
        // Set beforehand so the test can see StartRace clear it.
        PlayerPrefs.SetInt("Restart", 1);
        manager.StartRace();
        Assert.True(RaceManager.IsRaceStarted);
        Assert.True(RaceManager.GetComponent<RaceUIMobileSample>().ShowCountdownWindow);
        Assert.False(manager.Intro.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("Restart"));
        // The gameplay panel, controls and music are checked only after one more frame.
        PlayerLoop.Step();
        Assert.True(manager.GamePlay.activeInHierarchy);
        Assert.True(manager.Controls.enabled);
        Assert.Equal("GamePlayMusic", SoundsManager.Instance.Source.clip.name);
        Assert.True(SoundsManager.Instance.Source.isPlaying);
    }

    [Fact]
    public void ACircuitWinShowsTheResultsPaysAndUnlocksTheNextLevel()
    {
        var manager = Load();
        // A Circuit race is still won in second place. After 6 s (360 frames) the clock reads
        // "0:0:6", pays 90 coins and unlocks level 1.
        FinishAfter(6, 2, 1, 3, 4, 5, 6);
        Assert.True(manager.GameWin.activeInHierarchy);
        Assert.Equal(new[] { "1ST", "2nd", "3rd", "4", "5", "6" }, manager.FinishPoistionTxt.Select(t => t.text));
        Assert.Equal(new[] { "Blaze", "You", "Comet", "Drift", "Ember", "Flash" }, manager.PlayerName.Select(t => t.text));
        Assert.Equal(new[] { "ID101", "ID100", "ID102", "ID103", "ID104", "ID105" }, manager.WinPlayerIds.Select(t => t.text));
        Assert.Equal("90", manager.FinishCoinsTxt.text);
        Assert.Equal("0:0:6", manager.FinishTimeTxt.text);
        Assert.Equal(90, PlayerPrefs.GetInt("Currency"));
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevels"));
        Assert.True(Car(0).GetComponent<RGKCar_CarAudioAdvanced>().Muted);

        // A replay of a lower level unlocks nothing.
        Load();
        // Set after Load, because Load clears all saved ints. A first place on level 0 then pays
        // 180 and leaves the unlock at 3.
        PlayerPrefs.SetInt("UnlockedLevels", 3);
        FinishAfter(6, 1, 2, 3, 4, 5, 6);
        Assert.Equal("180", GameManager.instace.FinishCoinsTxt.text);
        Assert.Equal(3, PlayerPrefs.GetInt("UnlockedLevels"));
    }

    [Fact]
    public void ACircuitLossShowsTheResultsWithNoCoins()
    {
        var manager = Load();
        // Fifth place loses, so "You" is in row index 4, no coins are paid, and the time shows
        // about 6 s.
        FinishAfter(6, 5, 1, 2, 3, 4, 6);
        Assert.True(manager.GameOver.activeInHierarchy);
        Assert.Equal(new[] { "1ST", "2nd", "3rd", "4", "5", "6" }, manager.FinishPoistionOnFailTxt.Select(t => t.text));
        Assert.Equal("You", manager.LostPlayerName[4].text);
        Assert.Equal("00", manager.FinishCoinsTxtOnFailTxt.text);
        // The range allows for the extra frame that FinishAfter runs after the 6 s.
        Assert.InRange(float.Parse(manager.FinishTimeOnFailTxt.text), 6, 6.1f);
        Assert.Equal(0, PlayerPrefs.GetInt("Currency"));
        Assert.Empty(manager.PlayerData);
        Assert.Empty(manager.PlayerNameID);
    }

    [Fact]
    public void ATimeAttackIsLostWhenTheCheckpointTimerRunsOut()
    {
        var manager = Load(RaceTypeEnum.TimeAttack);
        // 31 s drives the 30 s checkpoint timer below zero, so even a first place loses. In the
        // second race, 6 s wins in last place.
        FinishAfter(31, 1, 2, 3, 4, 5, 6);
        Assert.True(manager.GameOver.activeInHierarchy);
        manager = Load(RaceTypeEnum.TimeAttack);
        FinishAfter(6, 6, 1, 2, 3, 4, 5);
        Assert.True(manager.GameWin.activeInHierarchy);
    }

    [Fact]
    public void ALapKnockoutIsWonOnlyInFirstPosition()
    {
        var manager = Load(RaceTypeEnum.LapKnockout);
        // First place wins a LapKnockout and second place loses it.
        FinishAfter(6, 1, 2, 3, 4, 5, 6);
        Assert.True(manager.GameWin.activeInHierarchy);
        manager = Load(RaceTypeEnum.LapKnockout);
        FinishAfter(6, 2, 1, 3, 4, 5, 6);
        Assert.True(manager.GameOver.activeInHierarchy);
    }

    [Fact]
    public void PauseStopsTheGameAndResumeGoesOn()
    {
        var manager = Load();
        manager.StartRace();
        PlayerLoop.Step();
        var raceUI = RaceManager.GetComponent<RaceUIMobileSample>();
        var carAudio = Car(0).GetComponent<RGKCar_CarAudioAdvanced>();
        // Pause stops game time, mutes the car, hides the race UI and disables the controls;
        // Resume undoes each.
        manager.Paused();
        Assert.Equal(0, Time.timeScale);
        Assert.True(carAudio.Muted);
        Assert.False(raceUI.enabled);
        Assert.True(manager.pause.activeInHierarchy);
        Assert.False(manager.Controls.enabled);
        manager.Resume();
        Assert.Equal(1, Time.timeScale);
        Assert.False(carAudio.Muted);
        Assert.True(raceUI.enabled);
        Assert.True(manager.GamePlay.activeInHierarchy);
        Assert.True(manager.Controls.enabled);
    }

    [Fact]
    public void RestartReloadsAndStartsTheRaceWithoutTheIntro()
    {
        var manager = Load();
        manager.StartRace();
        // Restart stores 1 under "Restart" and shows the loading panel until the next frame swaps
        // the scene.
        manager.Restart();
        Assert.Equal(1, PlayerPrefs.GetInt("Restart"));
        Assert.True(manager.Loading.activeInHierarchy);
        PlayerLoop.Step();
        // The old GameManager was ended by the scene swap, so its bool conversion is false.
        Assert.False(manager);
        Assert.False(GameManager.instace.Intro.activeInHierarchy);
        Assert.False(RaceManager.IsRaceStarted);
        // The reloaded race starts by itself within 0.3 s (18 frames) and clears "Restart" again.
        PlayerLoop.Run(0.3f);
        Assert.True(RaceManager.IsRaceStarted);
        Assert.Equal(0, PlayerPrefs.GetInt("Restart"));
    }

    [Fact]
    public void NextRaisesTheLevelUpToTenAndGoesToTheMainMenu()
    {
        // From level 9, one Next gives 10 and a second one stays at 10.
        var manager = Load(levelIndex: 9);
        manager.Next();
        Assert.Equal(10, PlayerPrefs.GetInt("SelectedLevelIndex"));
        manager.Next();
        Assert.Equal(10, PlayerPrefs.GetInt("SelectedLevelIndex"));
        Assert.Equal(1, PlayerPrefs.GetInt("CalledByNext"));
        Assert.Equal("MainMenuMusic", SoundsManager.Instance.Source.clip.name);
        PlayerLoop.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheMainMenuButtonLoadsTheMainMenu()
    {
        var manager = Load();
        manager.MainMenu();
        Assert.True(manager.Loading.activeInHierarchy);
        Assert.Equal("MainMenuMusic", SoundsManager.Instance.Source.clip.name);
        PlayerLoop.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AButtonPlaysTheClickAndQuittingClearsRestart()
    {
        var manager = Load();
        manager.ButtonClip();
        Assert.Equal("ButtonSound", SoundsManager.Instance.Source.lastOneShot.name);
        manager.Restart();
        // The quit handlers clear the "Restart" that was stored just before.
        Application.Quit();
        Assert.Equal(0, PlayerPrefs.GetInt("Restart"));
    }

    [Fact]
    public void ThePlayerInTheStuntZoneGetsTheStuntCameraUntilItLeaves()
    {
        Load();
        var camera = Camera.transform;
        var player = Car(0);
        // An exit before any entry leaves the race camera on the player.
        Exit();
        Assert.Same(player, Camera.TargetVehicle);
        Enter(player.GetComponent<Collider>());
        // The stunt camera sits 3 to 5 units to the side, 4 to 7 up and 3 to 5 along z from the
        // player.
        var offset = camera.position - player.position;
        Assert.InRange(offset.x, 3, 5);
        Assert.InRange(offset.y, 4, 7);
        Assert.InRange(offset.z, 3, 5);
        // The sum is near zero only if the camera's forward is the unit offset reversed, i.e. the
        // camera looks straight at the player.
        Assert.True(Length(camera.forward + offset * (1 / Length(offset))) < 0.001f);
        Assert.False(Camera.enabled);

        // A second car changes nothing: the camera keeps its offset from the moving player.
        Enter(Car(1).GetComponent<Collider>());
        // Moves the player 10 along z. One frame later the camera must keep the same offset, since
        // the second car did not take it over.
        player.position = player.position + new Vector3(0, 0, 10);
        PlayerLoop.Step();
        Assert.True(Length(camera.position - player.position - offset) < 0.001f);

        Exit();
        Assert.True(Camera.enabled);
        Assert.Same(player, Camera.TargetVehicle);
        // After the exit the zone takes the next car, here AIPLAYER1.
        Enter(Car(1).GetComponent<Collider>());
        Assert.False(Camera.enabled);
    }

    [Fact]
    public void AWallInTheStuntZoneHoldsTheCameraStill()
    {
        Load();
        var follower = Object.FindObjectOfType<CinematicStuntCameraFollower>();
        var position = Camera.transform.position;
        Enter(RaceScene.Wall);
        PlayerLoop.Run(1);
        Assert.Equal(position, Camera.transform.position);
        Assert.False(Camera.enabled);
        // CamObj is private, so it is read by reflection. An x angle of 0 to three decimals means
        // the held camera is not pitched.
        var still = (GameObject)typeof(CinematicStuntCameraFollower).GetField("CamObj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(follower);
        Assert.Equal(0, still.transform.eulerAngles.x, 3);
    }

    [Fact]
    public void AnAICarInTheStuntZoneDrawsTheCameraBehindIt()
    {
        Load();
        var car = Car(1);
        // With no rotation, forward is (0, 0, 1), so behind is (4, 0, −9). From (0, 3, −8) the
        // camera is about 5.1 away and must get within about 2.55 in 1 s.
        var behind = car.position - car.forward * 3;
        float before = Length(Camera.transform.position - behind);
        Enter(car.GetComponent<Collider>());
        PlayerLoop.Run(1);
        Assert.True(Length(Camera.transform.position - behind) < before / 2);
    }

    [Fact]
    public void TheCarBlinksOnEachDelayEvenWhilePaused()
    {
        Load();
        var effect = Car(0).GetComponent<CarResetEffect>();
        // The Body and Wheels renderers that RaceScene adds.
        Assert.Equal(2, effect.BodyMeshes.Length);
        // Game time stops at timeScale 0, but each frame still advances real time by 1/60 s.
        Time.timeScale = 0;
        effect.SetBlinking();
        for (int i = 0; i < 3; i++)
        {
            // Hidden 0.2 s after each toggle and shown again 0.1 s later, three times, matching
            // the three delays.
            PlayerLoop.Run(0.2f);
            Assert.All(effect.BodyMeshes, part => Assert.False(part.enabled));
            PlayerLoop.Run(0.1f);
            Assert.All(effect.BodyMeshes, part => Assert.True(part.enabled));
        }
    }
}
