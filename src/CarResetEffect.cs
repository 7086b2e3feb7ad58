/*
 * Makes a car body blink: when PickAuto is set, Start gathers every child MeshRenderer, and
 * SetBlinking runs a coroutine that hides them briefly after each delay listed in Delays.
 */
using System.Collections;
using UnityEngine;
public class CarResetEffect : MonoBehaviour
{
    public MeshRenderer[] BodyMeshes;
    public float[] Delays;
    public bool PickAuto = true;
    void Start()
    {
        if (PickAuto)
        {
            BodyMeshes = GetComponentsInChildren<MeshRenderer>();
        }
    }
    void Update_()
    {
    }
    public void SetBlinking()
    {
        StartCoroutine(Blinking());
    }
    IEnumerator Blinking()
    {
        for (int i = 0; i < Delays.Length; i++)
        {
            // Realtime waits keep the blink running while Time.timeScale is 0; each flash hides
            // the body for 0.1 s.
            yield return new WaitForSecondsRealtime(Delays[i]);
            ToggleBody();
            yield return new WaitForSecondsRealtime(0.1f);
            ToggleBody();
        }
    }
    public void ToggleBody()
    {
        for (int i = 0; i < BodyMeshes.Length; i++)
        {
            BodyMeshes[i].enabled = !BodyMeshes[i].enabled;
        }
    }
}
