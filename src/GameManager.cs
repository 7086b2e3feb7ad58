/*
 * Runs one race scene: it swaps UI panels, starts the race through Race_Manager, tracks the human
 * car and five AI cars found by tag, and at the human's finish decides win or loss and fills the
 * result screens. Start either leaves the intro up or, after Restart reloads the scene, starts the
 * race itself. StartRace calls InitPlayer, which five seconds later calls GetAIPlayerRegister to
 * fill the racer arrays. Update waits for the race to start and for the human's Racer_Register to
 * finish, then calls RaceIsFinished once, which picks OnGameWin or OnGameLost by race type. Level
 * progress, currency and a restart flag are kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using RacingGameKit;
using RacingGameKit.RGKCar;
using RacingGameKit.RGKCar.CarControllers;
using UnityEngine.SceneManagement;
using RacingGameKit.RGKCar.CarNetworking;
using System;
using System.Collections.Generic;
using DynamicCarSpoilersKit;
using RacingGameKit.RGKCityGen.CityBuildingComponents;
using RacingGameKit.RGKVehicles.NPCVehicleAIPathing;
            
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static handle to the GameManager that most recently ran Awake.
    /// </summary>
    public static GameManager instace;
    [Header("UI Panels")]
    public GameObject GameOver;
    public GameObject GameWin;
    public GameObject pause;
    public GameObject GamePlay;
    public GameObject Loading;
    public GameObject Settings;
    public GameObject Intro;
    public Canvas Controls;
    [Space(5)]
    [Header("Win UI")]
    public Text[] PlayerName;
    public Text[] FinishPoistionTxt;
    public Text[] WinPlayerIds;
    public Text FinishCoinsTxt;
    public Text FinishTimeTxt;
    [Space(5)]
    [Header("Lost UI")]
    public Text[] FinishPoistionOnFailTxt;
    public Text[] LostPlayerName;
    public Text[] FailPlayerIds;
    public Text FinishCoinsTxtOnFailTxt;
    public Text FinishTimeOnFailTxt;
    [Space(5)]
    [Header("Skyboxes")]
    public Material[] Skys;
    [Space(5)]
    [Header("Finish Particles")]
    public GameObject[] FinishParticles;
    /// <summary>
    /// Set by InitPlayer; Update checks for no finish until it is true.
    /// </summary>
    public bool IsHumanRacerInitialized;
    public GameObject Player;
    RGKCar_Engine CarSetup;
    Racer_Register RacerReg;
    RGKCar_Nitro CarNitro;
    public RGKCar_CarAudioAdvanced CarAudio;
    RGKCar_UserControl CarUserControl;
    Race_Manager raceManager;
    bool PausePressed;
    bool RaceStartedCheck;
    /// <summary>
    /// Slot 0 is the human car (tag Player) and slots 1 to 5 the AI cars by tag, so InitPlayer
    /// needs at least six slots.
    /// </summary>
    public GameObject[] AIPlayer;
    /// <summary>
    /// Filled in AIPlayer order by GetAIPlayerRegister; RaceIsFinished reads indices 0 to 5 from
    /// it.
    /// </summary>
    public Racer_Register[] AIRacer_Register;
    public int PlayerPoistion;
    /// <summary>
    /// Holds standings in AIPlayer order until RaceIsFinished sorts it ascending; after that, index
    /// 0 is the best standing and no longer the human car.
    /// </summary>
    public int[] AIPlayerPosition;
    public string[] PlayerNames;
    /// <summary>
    /// Set at the end of RaceIsFinished, so a second call returns before adding the same dictionary
    /// keys again.
    /// </summary>
    public bool FinishPushed;
    /// <summary>
    /// Hides all seven panels and shows Active; because Active is shown first, the controls canvas
    /// is enabled only when GamePlay is the panel just shown and its parents are active.
    /// </summary>
    public void EnablePanel(GameObject Active)
    {
        GameOver.SetActive(false);
        GameWin.SetActive(false);
        pause.SetActive(false);
        GamePlay.SetActive(false);
        Settings.SetActive(false);
        Loading.SetActive(false);
        Intro.SetActive(false);
        Active.SetActive(true);
        Controls.enabled = GamePlay.activeInHierarchy;
    }
    void Awake()
    {
        instace = this;
        // The skybox follows the stored level index (default 0), so Skys needs an entry for every
        // index Next can store, up to 10.
        RenderSettings.skybox = Skys[PlayerPrefs.GetInt("SelectedLevelIndex", 0)];
    }
    public void InitPlayer()
    {
        // Every slot is looked up again on each call, while the component caches below are fetched
        // only while still unset.
        AIPlayer[0] = GameObject.FindGameObjectWithTag("Player");
        AIPlayer[1] = GameObject.FindGameObjectWithTag("AIPLAYER1");
        AIPlayer[2] = GameObject.FindGameObjectWithTag("AIPLAYER2");
        AIPlayer[3] = GameObject.FindGameObjectWithTag("AIPLAYER3");
        AIPlayer[4] = GameObject.FindGameObjectWithTag("AIPLAYER4");
        AIPlayer[5] = GameObject.FindGameObjectWithTag("AIPLAYER5");
        if (AIPlayer[0] && !CarSetup)
        {
            CarSetup = AIPlayer[0].GetComponent<RGKCar_Engine>();
        }
        if (AIPlayer[0] && !RacerReg)
        {
            RacerReg = AIPlayer[0].GetComponent<Racer_Register>();
        }
        if (AIPlayer[0] && !CarNitro)
        {
            CarNitro = AIPlayer[0].GetComponent<RGKCar_Nitro>();
        }
        if (AIPlayer[0] && !CarUserControl)
        {
            CarUserControl = AIPlayer[0].GetComponent<RGKCar_UserControl>();
        }
        if (AIPlayer[0] && !CarAudio)
        {
            CarAudio = AIPlayer[0].GetComponent<RGKCar_CarAudioAdvanced>();
        }
        if (!raceManager)
        {
            raceManager = FindObjectOfType<Race_Manager>();
        }
        IsHumanRacerInitialized = true;
        // Fills the racer arrays 5 seconds later; RaceIsFinished depends on them being filled.
        Invoke("GetAIPlayerRegister", 5);
    }
    void Start()
    {
        Application.targetFrameRate = 60;
        if (!raceManager)
        {
            raceManager = FindObjectOfType<Race_Manager>();
        }
        // Restart stores 1 before reloading; on that reload the intro is hidden and the race
        // starts after 0.3 s.
        if(PlayerPrefs.GetInt("Restart") == 1)
        {
            Intro.SetActive(false);
            Invoke("InitRaceOnRestart", 0.3f);
        }
        SoundsManager.Instance.ToGamePlay();
    }
    public void InitRaceOnRestart()
    {
        StartRace();
    }
    void OnApplicationQuit()
    {
        // Clears the flag so that quitting between Restart and the reload's StartRace does not
        // skip the intro on the next launch.
        PlayerPrefs.SetInt("Restart", 0);
    }
    public void StartRace()
    {
        // Lifts any pause left at timeScale 0 before the race starts.
        Time.timeScale = 1;
        raceManager.StartRace();
        InitPlayer();
        raceManager.GetComponent<RaceUIMobileSample>().ShowCountdownWindow = true;
        Intro.SetActive(false);
        // Clears the restart flag so a later normal load of the scene shows the intro again.
        PlayerPrefs.SetInt("Restart", 0);
    }
    public bool isRaceFinishedok = true;
    void Update()
    {
        if (!raceManager.IsRaceStarted)
        {
            return;
        }
        // RaceStartedCheck makes the switch to the GamePlay panel happen on the first started
        // frame only.
        if (raceManager.IsRaceStarted && !RaceStartedCheck)
        {
            EnablePanel(GamePlay);
            RaceStartedCheck = true;
        }
        // RaceIsFinished clears isRaceFinishedok, so this fires only once unless Restart sets it
        // back.
        if (IsHumanRacerInitialized && RacerReg && RacerReg.IsRacerFinished && isRaceFinishedok)
        {
            RaceIsFinished();
        }
    }
    /// <summary>
    /// Both maps are keyed by finishing standing, filled in RaceIsFinished and read by OnGameWin
    /// and OnGameLost.
    /// </summary>
    public Dictionary<int, string> PlayerData = new Dictionary<int, string>();
    public Dictionary<int, string> PlayerNameID = new Dictionary<int, string>();
    public void RaceIsFinished()
    {
        // Cleared before the FinishPushed check, so Update stops calling even when this returns
        // early.
        isRaceFinishedok = false;
        if (FinishPushed)
        {
            return;
        }
        // Refreshes standings in AIPlayer order so each name and ID below pairs with its own
        // racer's standing.
        for (int i = 0; i < AIPlayerPosition.Length; i++)
        {
            AIPlayerPosition[i] = (int)AIRacer_Register[i].RacerDetail.RacerStanding;
        }
        // Names and IDs are keyed by finishing standing. Dictionary.Add throws if two racers share a
        // standing, or if the key is still present from an earlier call.
        PlayerData.Add(AIPlayerPosition[0], PlayerNames[0]);
        PlayerData.Add(AIPlayerPosition[1], PlayerNames[1]);
        PlayerData.Add(AIPlayerPosition[2], PlayerNames[2]);
        PlayerData.Add(AIPlayerPosition[3], PlayerNames[3]);
        PlayerData.Add(AIPlayerPosition[4], PlayerNames[4]);
        PlayerData.Add(AIPlayerPosition[5], PlayerNames[5]);
        PlayerNameID.Add(AIPlayerPosition[0], AIRacer_Register[0].RacerDetail.ID);
        PlayerNameID.Add(AIPlayerPosition[1], AIRacer_Register[1].RacerDetail.ID);
        PlayerNameID.Add(AIPlayerPosition[2], AIRacer_Register[2].RacerDetail.ID);
        PlayerNameID.Add(AIPlayerPosition[3], AIRacer_Register[3].RacerDetail.ID);
        PlayerNameID.Add(AIPlayerPosition[4], AIRacer_Register[4].RacerDetail.ID);
        PlayerNameID.Add(AIPlayerPosition[5], AIRacer_Register[5].RacerDetail.ID);
        // Kept at 1 or more so the coin division in OnGameWin never divides by zero; TimeAttack
        // sets no standing and keeps this clamped value.
        PlayerPoistion = Mathf.Clamp(PlayerPoistion, 1, 100);
        // Sorts ascending, e.g. {3,1,6,2,5,4} becomes {1,2,3,4,5,6}; the result screens list rows
        // in this order.
        Array.Sort(AIPlayerPosition);
        switch (raceManager.RaceType)
        {
            case RaceTypeEnum.Circuit:
                // Circuit: standings 1 to 3 win, 4 and below lose.
                PlayerPoistion = (int)AIPlayer[0].GetComponent<Racer_Register>().RacerDetail.RacerStanding;
                if (PlayerPoistion > 3)
                {
                    OnGameLost();
                }
                else
                {
                    OnGameWin();
                }
                break;
            case RaceTypeEnum.TimeAttack:
                // TimeAttack: the player loses when the checkpoint timer has reached zero or
                // below.
                if (raceManager.TimeNextCheckPoint <= 0)
                {
                    OnGameLost();
                }
                else
                {
                    OnGameWin();
                }
                break;
            case RaceTypeEnum.LapKnockout:
                // Knockout: only standing 1 wins.
                PlayerPoistion = (int)AIPlayer[0].GetComponent<Racer_Register>().RacerDetail.RacerStanding;
                if (PlayerPoistion > 1)
                {
                    OnGameLost();
                }
                else
                {
                    OnGameWin();
                }
                break;
        }
        // For a race type without a case above, no panel is shown, but audio is still muted and
        // FinishPushed is set.
        if (CarAudio)
        {
            CarAudio.MuteAudio(true);
        }
        else
        {
            Debug.LogError("No Audio found!");
        }
        FinishPushed = true;
    }
    public void OnGameLost()
    {
        // Walks standings in ascending order, writing each row's number, name and ID, then adds a
        // suffix for the first three sorted values: with {1,2,3,4,5,6}, row 0 shows 1ST, row 2
        // shows 3rd and row 3 just 4.
        for (int index = 0; index < AIPlayerPosition.Length; index++)
        {
            string playerName;
            string playerID;
            PlayerData.TryGetValue(AIPlayerPosition[index], out playerName);
            PlayerNameID.TryGetValue(AIPlayerPosition[index], out playerID);
            FinishPoistionOnFailTxt[index].text = AIPlayerPosition[index].ToString();
            LostPlayerName[index].text = playerName.ToString();
            FailPlayerIds[index].text = playerID.ToString();
            if (AIPlayerPosition[0] == AIPlayerPosition[index])
            {
                FinishPoistionOnFailTxt[index].text = AIPlayerPosition[index].ToString() + "ST";
                LostPlayerName[index].text = playerName.ToString();
                FailPlayerIds[index].text = playerID.ToString();
            }
            else if (AIPlayerPosition[1] == AIPlayerPosition[index])
            {
                FinishPoistionOnFailTxt[index].text = AIPlayerPosition[index].ToString() + "nd";
                LostPlayerName[index].text = playerName.ToString();
                FailPlayerIds[index].text = playerID.ToString();
            }
            else if (AIPlayerPosition[2] == AIPlayerPosition[index])
            {
                FinishPoistionOnFailTxt[index].text = AIPlayerPosition[index].ToString() + "rd";
                LostPlayerName[index].text = playerName.ToString();
                FailPlayerIds[index].text = playerID.ToString();
            }
        }
        // The loss screen shows zero coins and the raw TimeTotal value without formatting.
        if (FinishCoinsTxtOnFailTxt)
        {
            FinishCoinsTxtOnFailTxt.text = "00";
        }
        if (FinishTimeOnFailTxt)
        {
            FinishTimeOnFailTxt.text = raceManager.TimeTotal.ToString();
        }
        EnablePanel(GameOver);
        PlayerData.Clear();
        PlayerNameID.Clear();
        AdCalling.showAd("gp");
    }
    public void OnGameWin()
    {
        // Fills the win rows the same way OnGameLost fills the loss rows.
        for (int index = 0; index < AIPlayerPosition.Length; index++)
        {
            string playerName;
            string playerID;
            PlayerData.TryGetValue(AIPlayerPosition[index], out playerName);
            PlayerNameID.TryGetValue(AIPlayerPosition[index], out playerID);
            FinishPoistionTxt[index].text = AIPlayerPosition[index].ToString();
            PlayerName[index].text = playerName.ToString();
            WinPlayerIds[index].text = playerID.ToString();
            if (AIPlayerPosition[0] == AIPlayerPosition[index])
            {
                FinishPoistionTxt[index].text = AIPlayerPosition[index].ToString() + "ST";
                PlayerName[index].text = playerName.ToString();
                WinPlayerIds[index].text = playerID.ToString();
            }
            else if (AIPlayerPosition[1] == AIPlayerPosition[index])
            {
                FinishPoistionTxt[index].text = AIPlayerPosition[index].ToString() + "nd";
                PlayerName[index].text = playerName.ToString();
                WinPlayerIds[index].text = playerID.ToString();
            }
            else if (AIPlayerPosition[2] == AIPlayerPosition[index])
            {
                FinishPoistionTxt[index].text = AIPlayerPosition[index].ToString() + "rd";
                PlayerName[index].text = playerName.ToString();
                WinPlayerIds[index].text = playerID.ToString();
            }
        }
        // Unlocks another level only when this one is the furthest unlocked: with index 2 and
        // UnlockedLevels 2, 3 > 2 raises it to 3, while replaying index 0 changes nothing.
        if (PlayerPrefs.GetInt("SelectedLevelIndex", 0) + 1 > PlayerPrefs.GetInt("UnlockedLevels", 0))
        {
            PlayerPrefs.SetInt("UnlockedLevels", PlayerPrefs.GetInt("UnlockedLevels", 0) + 1);
        }
        // Integer reward that shrinks with place: 1st gets 180, 2nd 90, 3rd 60.
        int currency = 180 / Mathf.Clamp(PlayerPoistion, 1, 100);
        if (FinishCoinsTxt)
        {
            FinishCoinsTxt.text = currency.ToString();
        }
        // Splits total seconds into hours, minutes and seconds with no zero padding, e.g. 3725.4
        // gives 1, 2 and 5, shown as 1:2:5.
        float t = raceManager.TimeTotal;
        var hr = (int)t / 3600;
        var min = (int)(t - hr * 3600) / 60;
        var sec = (int)(t - hr * 3600 - min * 60);
        if (FinishTimeTxt)
        {
            FinishTimeTxt.text = hr + ":" + min + ":" + sec;
        }
        // Adds the coins to the saved Currency total.
        PlayerPrefs.SetInt("Currency", PlayerPrefs.GetInt("Currency", 0) + currency);
        EnablePanel(GameWin);
        AdCalling.showAd("gp");
    }
    public void Paused()
    {
        // timeScale 0 freezes scaled time and physics until Resume, StartRace or Restart sets it
        // back to 1.
        Time.timeScale = 0;
        if (CarAudio)
        {
            CarAudio.MuteAudio(true);
        }
        else
        {
            Debug.LogError("No Audio found!");
        }
        // Turns off the RaceUIMobileSample component on the race manager while paused; Resume
        // turns it back on.
        raceManager.GetComponent<RaceUIMobileSample>().enabled = false;
        EnablePanel(pause);
        AdCalling.showAd("selection");
    }
    public void Resume()
    {
        AdCallingHelper.AdCallingHelper_ins.HideBigBanner();
        Time.timeScale = 1;
        CarAudio.MuteAudio(false);
        raceManager.GetComponent<RaceUIMobileSample>().enabled = true;
        EnablePanel(GamePlay);
    }
    public void MainMenu()
    {
        AdCallingHelper.AdCallingHelper_ins.HideBigBanner();
        EnablePanel(Loading);
        SoundsManager.Instance.ToMainMenu();
        SceneManager.LoadScene("MainMenu");
    }
    public void Restart()
    {
        AdCallingHelper.AdCallingHelper_ins.HideBigBanner();
        isRaceFinishedok = true;
        // Read by Start after the reload to skip the intro and start the race straight away.
        PlayerPrefs.SetInt("Restart", 1);
        Time.timeScale = 1;
        EnablePanel(Loading);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void Next()
    {
        // Advances the level only from indices 0 to 9, so this never stores an index past 10.
        if (PlayerPrefs.GetInt("SelectedLevelIndex", 0) < 10 && PlayerPrefs.GetInt("SelectedLevelIndex", 0) >= 0)
        {
            PlayerPrefs.SetInt("SelectedLevelIndex", PlayerPrefs.GetInt("SelectedLevelIndex", 0) + 1);
        }
        EnablePanel(Loading);
        SoundsManager.Instance.ToMainMenu();
        PlayerPrefs.SetInt("CalledByNext", 1);
        SceneManager.LoadScene("MainMenu");
        AdCallingHelper.AdCallingHelper_ins.HideBigBanner();
    }
    public void ButtonClip()
    {
        SoundsManager.Instance.PlayButtonSound();
    }
    //This Method is initializing of players in the game ..
    public void GetAIPlayerRegister()
    {
        // AIRacer_Register must be at least as long as AIPlayer, and each AIPlayer slot must hold
        // an object for GetComponent to be called on it.
        for (int i = 0; i < AIPlayer.Length; i++)
        {
            AIRacer_Register[i] = AIPlayer[i].GetComponent<Racer_Register>();
        }
        //Storing the Player Names
        for (int i = 0; i < AIRacer_Register.Length; i++)
        {
            // PlayerNames must be at least as long as AIRacer_Register.
            PlayerNames[i] = AIRacer_Register[i].RacerDetail.RacerName.ToString();
        }
        //Storing the standing of each racer in the array
        for (int i = 0; i < AIPlayerPosition.Length; i++)
        {
            // Starting standings only; RaceIsFinished reads them again at the finish before
            // pairing names and IDs.
            AIPlayerPosition[i] = (int)AIRacer_Register[i].RacerDetail.RacerStanding;
        }
    }
}
