// The stunt zone, parent of the entry trigger (EnterStunt) and the exit trigger (ExitStunt): it turns
// the stunt camera on for what entered and gives it back on the exit.
using UnityEngine;
public class PerformStunt : MonoBehaviour
{
    public bool Entered;
    public bool Exit;
    public Rigidbody rb;
    CinematicStuntCameraFollower StuntCamera;
    void Start()
    {
        StuntCamera = FindObjectOfType<CinematicStuntCameraFollower>();
    }
    public void InitStunt()
    {
        // No rigidbody: the camera holds still where it is.
        if (!rb)
        {
            StuntCamera.EnableCameraForAI();
        }
        else if (rb.gameObject.tag == "Player")
        {
            StuntCamera.EnableCameraForPlayer(rb.transform);
        }
        else
        {
            StuntCamera.EnableCameraForAI(rb.transform);
        }
    }
    /// <summary>
    /// Clears Entered and Exit, so the zone takes the next car.
    /// </summary>
    public void CheckForStunt()
    {
        StuntCamera.DisableCamera();
        Entered = false;
        Exit = false;
    }
}
