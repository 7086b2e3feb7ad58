// The start: makes the race scene (RaceScene) and runs it through the engine stand-in's frame loop,
// one typed command a line; each command is followed by one frame and one status line.
using System;
using System.Collections.Generic;
using System.Linq;
using RacingGameKit;
using RacingGameKit.RGKCar;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Printed for any line that Run does not take, such as an unknown word or "wait" without
    /// exactly one number. No frame runs after it.
    /// </summary>
    const string Commands = "commands: start | wait S | finish P A1 A2 A3 A4 A5 | pause | resume | restart | menu | next | click | race | enter player|ai|wall | exit | blink | quit";

    // The buttons and the GameManager methods that they call.
    static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        { "start", "StartRace" }, { "pause", "Paused" }, { "resume", "Resume" }, { "restart", "Restart" },
        { "menu", "MainMenu" }, { "next", "Next" }, { "click", "ButtonClip" }
    };

    public static void Main(string[] args)
    {
        // The optional arguments are a RaceTypeEnum name and a level index, e.g. "TimeAttack 3".
        // With none, the race is a Circuit on level 0. Text that Enum.Parse or int.Parse cannot
        // read throws here, before any command is read.
        RaceScene.Load(args.Length > 0 ? Enum.Parse<RaceTypeEnum>(args[0]) : RaceTypeEnum.Circuit, args.Length > 1 ? int.Parse(args[1]) : 0);
        Console.WriteLine(Status());
        string line;
        // Stops at end of input or on "quit". Spaces around "quit" are allowed because the line is
        // trimmed before the compare.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                if (!Run(words))
                {
                    Console.WriteLine(Commands);
                    continue;
                }
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("not in the race scene");
                continue;
            }
            // Runs only after an accepted command. This lets a LoadScene from "race", "menu" or
            // "next" take effect, and lets new scripts get Awake and Start, before Status reads
            // the scene.
            PlayerLoop.Step();
            Console.WriteLine(Status());
        }
        // Sends OnApplicationQuit to the active scripts before the program ends.
        Application.Quit();
    }

    /// <summary>
    /// Gives true when the first word is a known command with the right word count. The command's
    /// effect shows only after the caller's next frame.
    /// </summary>
    static bool Run(string[] words)
    {
        // Looked up once for finish, exit and blink. It is null outside the race scene.
        var player = GameObject.FindGameObjectWithTag("Player");
        if (Buttons.TryGetValue(words[0], out var button))
        {
            // SendMessage calls the named method by reflection on every MonoBehaviour of the
            // GameManager's object, so a name that no script defines does nothing.
            Object.FindObjectOfType<GameManager>().gameObject.SendMessage(button);
        }
        else if (words[0] == "wait" && words.Length == 2)
        {
            // S seconds run as round(S × 60) frames, e.g. "wait 0.5" runs 30, and the main loop
            // then adds one more.
            PlayerLoop.Run(float.Parse(words[1]));
        }
        else if (words[0] == "finish" && words.Length == 7)
        {
            // Word 1 is the player's standing and words 2 to 6 are those of AIPLAYER1 to
            // AIPLAYER5. For example, "finish 2 1 3 4 5 6" puts the player second behind
            // AIPLAYER1.
            for (int i = 0; i < 6; i++)
            {
                GameObject.FindGameObjectWithTag(i == 0 ? "Player" : "AIPLAYER" + i).GetComponent<Racer_Register>().RacerDetail.RacerStanding = int.Parse(words[i + 1]);
            }
            // Set after all six standings, so anything that reacts to the finish on the next frame
            // sees the final order.
            player.GetComponent<Racer_Register>().IsRacerFinished = true;
        }
        else if (words[0] == "race")
        {
            // Only marks the race scene for the next frame. From the main menu this rebuilds it
            // through RaceScene.Make.
            SceneManager.LoadScene("Race");
        }
        else if (words[0] == "enter" && words.Length == 2 && new[] { "player", "ai", "wall" }.Contains(words[1]))
        {
            // The wall's collider has no Rigidbody. "ai" always sends AIPLAYER1's collider.
            var collider = words[1] == "wall" ? RaceScene.Wall : GameObject.FindGameObjectWithTag(words[1] == "ai" ? "AIPLAYER1" : "Player").GetComponent<Collider>();
            Object.FindObjectOfType<EnterStunt>().gameObject.SendMessage("OnTriggerEnter", collider);
        }
        else if (words[0] == "exit")
        {
            // The exit is always sent with the player's collider, whichever car entered.
            Object.FindObjectOfType<ExitStunt>().gameObject.SendMessage("OnTriggerExit", player.GetComponent<Collider>());
        }
        else if (words[0] == "blink")
        {
            player.GetComponent<CarResetEffect>().SetBlinking();
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The race parts are shown only while a live GameManager exists. Music, last click and the
    /// saved ints are shown in any scene.
    /// </summary>
    static string Status()
    {
        var manager = Object.FindObjectOfType<GameManager>();
        var status = "scene " + SceneManager.GetActiveScene().name;
        // The engine's bool conversion is false both for null and for an object ended by a scene
        // change.
        if (manager)
        {
            var camera = Object.FindObjectOfType<Race_Camera>();
            var player = GameObject.FindGameObjectWithTag("Player");
            // Checked in this order. The first panel active in the hierarchy is named, or "none"
            // if all are inactive.
            var panel = new[] { manager.GameOver, manager.GameWin, manager.pause, manager.GamePlay, manager.Loading, manager.Settings, manager.Intro }.FirstOrDefault(p => p.activeInHierarchy);
            var position = camera.transform.position;
            status += $" | panel {panel?.name ?? "none"} | timeScale {Time.timeScale} | race time {Object.FindObjectOfType<Race_Manager>().TimeTotal:0.00}"
                + $" | car audio {(player.GetComponent<RGKCar_CarAudioAdvanced>().Muted ? "muted" : "on")} | race camera {(camera.enabled ? "on" : "off")}"
                + $" | camera ({position.x:0.00}, {position.y:0.00}, {position.z:0.00}) | body {(player.GetComponent<CarResetEffect>().BodyMeshes.All(m => m.enabled) ? "shown" : "hidden")}";
        }
        // Instance is static and changes only when a new SoundsManager wakes. The main menu scene
        // makes no objects, so there this is still the last race scene's manager.
        var source = SoundsManager.Instance.Source;
        status += $" | music {(source.isPlaying ? source.clip.name : "none")} | last click {source.lastOneShot?.name ?? "none"}";
        // Keys never set read as 0.
        status += string.Concat(new[] { "Currency", "UnlockedLevels", "SelectedLevelIndex", "Restart" }.Select(key => $" | {key} {PlayerPrefs.GetInt(key)}"));
        // Win rows come from the GameWin texts and loss rows from the GameOver texts. With neither
        // panel active, no table is printed.
        bool won = manager && manager.GameWin.activeInHierarchy;
        if (won || manager && manager.GameOver.activeInHierarchy)
        {
            var rows = won ? new[] { manager.FinishPoistionTxt, manager.PlayerName, manager.WinPlayerIds } : new[] { manager.FinishPoistionOnFailTxt, manager.LostPlayerName, manager.FailPlayerIds };
            // Six rows, one per racer, each giving position, name and ID from the three parallel
            // text arrays.
            for (int i = 0; i < 6; i++)
            {
                status += $"\n  {rows[0][i].text} {rows[1][i].text} {rows[2][i].text}";
            }
            // Coins and time come from the panel that decided the table above.
            status += $"\n  coins {(won ? manager.FinishCoinsTxt : manager.FinishCoinsTxtOnFailTxt).text} | time {(won ? manager.FinishTimeTxt : manager.FinishTimeOnFailTxt).text}";
        }
        return status;
    }
}
