// The host's part: the build's scenes, and the race scene's objects as its scene file would hold them.
// Engine scenes are not written: this makes the objects that the scripts in src/ look for.
using System.Linq;
using RacingGameKit;
using RacingGameKit.RGKCar;
using RacingGameKit.RGKCar.CarControllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the build's two scenes and the objects of the race scene, rebuilt by Make each time "Race"
/// loads.
/// </summary>
public static class RaceScene
{
    /// <summary>
    /// Read by Make on every load, so a restart or a "race" command keeps the type given to Load.
    /// </summary>
    public static RaceTypeEnum RaceType;
    /// <summary>
    /// Replaced on each load. It has no Rigidbody, so sending it into the stunt zone covers the
    /// no-rigidbody case.
    /// </summary>
    public static Collider Wall;

    /// <summary>
    /// Starts clean on the given level and loads "Race", as the main menu's play button does.
    /// </summary>
    public static void Load(RaceTypeEnum raceType, int levelIndex)
    {
        RaceType = raceType;
        // Reset here because pausing sets it to 0 and the static value survives scene loads and
        // earlier tests.
        Time.timeScale = 1;
        // Index 0 is the main menu, which makes nothing, and index 1 is the race. LoadScene by
        // name looks up the index in this array.
        PlayerLoop.Scenes = new (string, System.Action)[] { ("MainMenu", () => { }), ("Race", Make) };
        // PlayerPrefs is static, so Currency, UnlockedLevels, Restart and the like from an earlier
        // run or test are cleared before the level is chosen.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("SelectedLevelIndex", levelIndex);
        SceneManager.LoadScene("Race");
        // LoadScene only marks the scene. This frame builds it and gives its scripts Awake and
        // Start, so GameManager.instace is usable when Load returns.
        PlayerLoop.Step();
    }

    /// <summary>
    /// Runs at every load of "Race", including the reload that Restart causes. All objects it makes
    /// end at the next scene change.
    /// </summary>
    static void Make()
    {
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Each panel starts inactive; Intro is then switched on, as a race opens on its intro.
        manager.GameOver = Panel("GameOver");
        manager.GameWin = Panel("GameWin");
        manager.pause = Panel("Pause");
        manager.GamePlay = Panel("GamePlay");
        manager.Loading = Panel("Loading");
        manager.Settings = Panel("Settings");
        manager.Intro = Panel("Intro");
        manager.Intro.SetActive(true);
        manager.Controls = new GameObject("Controls").AddComponent<Canvas>();
        manager.Controls.gameObject.AddComponent<ControlsUIManager>();
        // The win and loss tables use six texts each, one per racer row; coins and time use one
        // text each.
        manager.PlayerName = Texts(6);
        manager.FinishPoistionTxt = Texts(6);
        manager.WinPlayerIds = Texts(6);
        manager.FinishCoinsTxt = Texts(1)[0];
        manager.FinishTimeTxt = Texts(1)[0];
        manager.FinishPoistionOnFailTxt = Texts(6);
        manager.LostPlayerName = Texts(6);
        manager.FailPlayerIds = Texts(6);
        manager.FinishCoinsTxtOnFailTxt = Texts(1)[0];
        manager.FinishTimeOnFailTxt = Texts(1)[0];
        // Eleven skies, Sky0 to Sky10, one per level index from 0 to 10, e.g. level 3 shows Sky3.
        manager.Skys = Enumerable.Range(0, 11).Select(i => new Material { name = "Sky" + i }).ToArray();
        // Sized six, one slot per car made below.
        manager.AIPlayer = new GameObject[6];
        manager.AIRacer_Register = new Racer_Register[6];
        manager.AIPlayerPosition = new int[6];
        manager.PlayerNames = new string[6];

        var raceManager = new GameObject("RaceManager").AddComponent<Race_Manager>();
        raceManager.RaceType = RaceType;
        // Only a TimeAttack race counts this down. At 1/60 s per frame it passes 0 after 30 s, so
        // a 31 s race runs out and a 6 s race does not.
        raceManager.TimeNextCheckPoint = 30;
        // Sits on the Race_Manager's object, where the tests fetch it with GetComponent.
        raceManager.gameObject.AddComponent<RaceUIMobileSample>();

        string[] names = { "You", "Blaze", "Comet", "Drift", "Ember", "Flash" };
        GameObject player = null;
        for (int i = 0; i < 6; i++)
        {
            var car = new GameObject(names[i]);
            // The tags are "Player" for car 0 and AIPLAYER1 to AIPLAYER5 for the rest. Program and
            // the tests find the cars only by these tags.
            car.tag = i == 0 ? "Player" : "AIPLAYER" + i;
            // Car i stands at (4i, 0, −6i), e.g. AIPLAYER1 at (4, 0, −6).
            car.transform.position = new Vector3(4 * i, 0, -6 * i);
            // The Rigidbody sits on the car's own object, so the car's Collider finds it through
            // attachedRigidbody.
            car.AddComponent<Rigidbody>();
            car.AddComponent<Collider>();
            var register = car.AddComponent<Racer_Register>();
            register.RacerDetail.RacerName = names[i];
            register.RacerDetail.ID = "ID" + (100 + i);
            // Standings start in order 1 to 6 until a finish overwrites them.
            register.RacerDetail.RacerStanding = i + 1;
            // Keeps the first car, the one tagged Player.
            player = player ?? car;
        }
        player.AddComponent<RGKCar_Engine>();
        player.AddComponent<RGKCar_Nitro>();
        player.AddComponent<RGKCar_UserControl>();
        player.AddComponent<RGKCar_CarAudioAdvanced>();
        // Three delays of 0.2 s each, which the blink test times.
        player.AddComponent<CarResetEffect>().Delays = new[] { 0.2f, 0.2f, 0.2f };
        // Body and Wheels are the two mesh renderers that the blink test expects under the player.
        Child("Body", player).AddComponent<MeshRenderer>();
        Child("Wheels", player).AddComponent<MeshRenderer>();

        var camera = new GameObject("Camera");
        // The camera starts behind and above the start line, tilted 10 degrees down.
        camera.transform.position = new Vector3(0, 3, -8);
        camera.transform.rotation = Quaternion.Euler(10, 0, 0);
        var raceCamera = camera.AddComponent<Race_Camera>();
        // Both target fields point at the player, which the stunt tests check after an exit.
        raceCamera.target = raceCamera.TargetVehicle = player.transform;
        camera.AddComponent<CinematicStuntCameraFollower>();

        var zone = new GameObject("StuntZone");
        zone.transform.position = new Vector3(0, 0, 50);
        zone.AddComponent<PerformStunt>();
        // The entry and exit triggers are children of the zone, each with its own collider.
        Child("Entry", zone).AddComponent<EnterStunt>().gameObject.AddComponent<Collider>();
        Child("Exit", zone).AddComponent<ExitStunt>().gameObject.AddComponent<Collider>();
        Wall = new GameObject("Wall").AddComponent<Collider>();

        var sounds = new GameObject("SoundsManager").AddComponent<SoundsManager>();
        // The AudioSource is set here, before SoundsManager's Awake runs in the same loading
        // frame.
        sounds.Source = sounds.gameObject.AddComponent<AudioSource>();
        sounds.MainMenuMusic = new AudioClip { name = "MainMenuMusic" };
        sounds.GamePlayMusic = new AudioClip { name = "GamePlayMusic" };
        sounds.ButtonSound = new AudioClip { name = "ButtonSound" };
    }

    /// <summary>
    /// Starts inactive; activeInHierarchy stays false until SetActive(true).
    /// </summary>
    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Each text gets its own new GameObject named "Text".
    /// </summary>
    static Text[] Texts(int count) => Enumerable.Range(0, count).Select(i => new GameObject("Text").AddComponent<Text>()).ToArray();

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
