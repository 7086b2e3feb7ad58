/*
 * Trigger on a child of a PerformStunt: the first collider to enter hands its Rigidbody to the
 * stunt and starts it through InitStunt; while Entered stays true, further entries are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
public class EnterStunt : MonoBehaviour
{
    public PerformStunt Stunt;
    void Start()
    {
        Stunt = GetComponentInParent<PerformStunt>();
    }
    void Update()
    {
    }
    void OnTriggerEnter(Collider col)
    {
        if (Stunt.Entered)
        {
            return;
        }
        Stunt.rb = col.attachedRigidbody;
        Stunt.Entered = true;
        Stunt.InitStunt();
    }
}
