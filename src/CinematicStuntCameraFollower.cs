/*
 * Temporarily takes over from the Race_Camera on the same object to film a wrecked car. Each
 * Enable method disables Race_Camera, saves its TargetVehicle and clears its targets. Two of them
 * then start a coroutine that moves this transform every step until the followed Transform is
 * destroyed, after which DisableCamera re-enables Race_Camera and gives back the saved vehicle.
 * The parameterless EnableCameraForAI only freezes the camera with a level heading and starts no
 * coroutine, so the view stays put until DisableCamera is called.
 */
using RacingGameKit;
using UnityEngine;
using System.Collections;
public class CinematicStuntCameraFollower : MonoBehaviour
{
    Race_Camera MainCam;
    Transform CacheTarget;
    Transform CurrentTarget;
    GameObject CamObj;
    Vector3 Dir;
    void Start()
    {
        MainCam = GetComponent<Race_Camera>();
        CamObj = new GameObject("CamObj");
    }
    public void EnableCameraForPlayer(Transform WreckedTrans)
    {
        Dir = transform.forward;
        CurrentTarget = WreckedTrans;
        MainCam.enabled = false;
        CacheTarget = MainCam.TargetVehicle;
        MainCam.target = null;
        MainCam.TargetVehicle = null;
        StartCoroutine(FollowPlayerWrecked());
    }
    public void EnableCameraForAI(Transform WreckedTrans)
    {
        Dir = transform.forward;
        CurrentTarget = WreckedTrans;
        MainCam.enabled = false;
        CacheTarget = MainCam.TargetVehicle;
        MainCam.target = null;
        MainCam.TargetVehicle = null;
        StartCoroutine(Follow());
    }
    public void EnableCameraForAI()
    {
        CamObj.transform.position = transform.position;
        CamObj.transform.rotation = transform.rotation;
        // Drops the pitch and keeps yaw and roll, so the forward taken into Dir is level.
        CamObj.transform.rotation = Quaternion.Euler(0, CamObj.transform.eulerAngles.y, CamObj.transform.eulerAngles.z);
        Dir = CamObj.transform.forward;
        MainCam.enabled = false;
        CacheTarget = MainCam.TargetVehicle;
        MainCam.target = null;
        MainCam.TargetVehicle = null;
    }
    public void DisableCamera()
    {
        StopAllCoroutines();
        MainCam.enabled = true;
        MainCam.TargetVehicle = CacheTarget;
    }
    IEnumerator FollowPlayerWrecked()
    {
        // Chosen once per wreck: 3 to 5 units on world x and z and 4 to 7 up, then fixed while
        // following.
        Vector3 offset = new Vector3(Random.Range(3f, 5f), Random.Range(4f, 7f), Random.Range(3f, 5f));
        Vector3 TargetPos = CurrentTarget.position + offset;
        if (CurrentTarget)
        {
            // Unity's overloaded bool turns false once the target object is destroyed, which ends
            // the loop and restores the race camera.
            while (CurrentTarget)
            {
                TargetPos = CurrentTarget.position + offset;
                transform.position = TargetPos;
                transform.LookAt(CurrentTarget);
                yield return new WaitForFixedUpdate();
            }
            DisableCamera();
        }
    }
    IEnumerator Follow()
    {
        Vector3 TargetPos = CurrentTarget.position;
        Quaternion TargetRot = CurrentTarget.rotation;
        TargetPos += -CurrentTarget.forward * 3;
        if (CurrentTarget)
        {
            while (CurrentTarget)
            {
                TargetPos = CurrentTarget.position;
                TargetRot = CurrentTarget.rotation;
                TargetPos += -CurrentTarget.forward * 3;
                // Closes 4% of the gap to a point 3 units behind the target each frame, plus a
                // small push along Dir.
                transform.position = Vector3.Lerp(transform.position, TargetPos, 0.04f) + Dir * 0.01f;
                transform.rotation = Quaternion.Slerp(transform.rotation, TargetRot, 0.04f);
                // Dir grows by 1% per frame, so after 100 frames it is about 2.7 times its start
                // length and the push speeds up.
                Dir += Dir * 0.01f;
                yield return null;
            }
            DisableCamera();
        }
    }
}
