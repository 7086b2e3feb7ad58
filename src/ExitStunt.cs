/*
 * Trigger on a child of a PerformStunt: the first exit after an entry sets Exit and calls
 * CheckForStunt; exits before any entry, and repeats, are ignored.
 */
using UnityEngine;
public class ExitStunt : MonoBehaviour
{
    public PerformStunt Stunt;
    void Start()
    {
        Stunt = GetComponentInParent<PerformStunt>();
    }
    void Update()
    {
        
    }
    void OnTriggerExit(Collider col)
    {
        if (!Stunt.Entered || Stunt.Exit)
        {
            return;
        }
        Stunt.Exit = true;
        Stunt.CheckForStunt();
    }
}
