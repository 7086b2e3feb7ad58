// Stand-in for the racing kit, which is not on these machines: only the members that GameManager and
// CinematicStuntCameraFollower use. It drives no car, counts no laps and ranks nobody: the host sets
// each racer's standing and finishes the race.
using UnityEngine;

namespace RacingGameKit
{
    public enum RaceTypeEnum
    {
        Circuit,
        TimeAttack,
        LapKnockout
    }

    public class Race_Manager : MonoBehaviour
    {
        public RaceTypeEnum RaceType;
        public bool IsRaceStarted;
        public float TimeTotal;
        public float TimeNextCheckPoint;
        public void StartRace()
        {
            IsRaceStarted = true;
        }
        /// <summary>
        /// While the race is started: the race time counts up, and in a TimeAttack race the
        /// checkpoint timer counts down.
        /// </summary>
        void Update()
        {
            if (!IsRaceStarted)
            {
                return;
            }
            TimeTotal += Time.deltaTime;
            if (RaceType == RaceTypeEnum.TimeAttack)
            {
                TimeNextCheckPoint -= Time.deltaTime;
            }
        }
    }

    public class Race_Camera : MonoBehaviour
    {
        public Transform target;
        public Transform TargetVehicle;
    }

    public class RaceUIMobileSample : MonoBehaviour
    {
        public bool ShowCountdownWindow;
    }

    public class Racer_Register : MonoBehaviour
    {
        public bool IsRacerFinished;
        public RacerDetail RacerDetail = new RacerDetail();
    }

    public class RacerDetail
    {
        public string RacerName;
        public string ID;
        public float RacerStanding;
    }
}

namespace RacingGameKit.RGKCar
{
    public class RGKCar_Engine : MonoBehaviour
    {
    }

    public class RGKCar_Nitro : MonoBehaviour
    {
    }

    public class RGKCar_CarAudioAdvanced : MonoBehaviour
    {
        /// <summary>
        /// What MuteAudio was last told, kept so that a run can show it.
        /// </summary>
        public bool Muted;
        public void MuteAudio(bool mute)
        {
            Muted = mute;
        }
    }
}

namespace RacingGameKit.RGKCar.CarControllers
{
    public class RGKCar_UserControl : MonoBehaviour
    {
    }
}

namespace RacingGameKit.RGKCar.CarNetworking
{
    // Only imported by GameManager: a namespace crosses to another assembly only with a type in it.
    static class Imported
    {
    }
}

namespace RacingGameKit.RGKCityGen.CityBuildingComponents
{
    static class Imported
    {
    }
}

namespace RacingGameKit.RGKVehicles.NPCVehicleAIPathing
{
    static class Imported
    {
    }
}

namespace DynamicCarSpoilersKit
{
    static class Imported
    {
    }
}
