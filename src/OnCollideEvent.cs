using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises onCollide when an impact's relative speed reaches minRelativeVelocity; with onlyOnce set
/// it fires at most one time.
/// </summary>
public class OnCollideEvent : MonoBehaviour
{
    [SerializeField] Rigidbody rb;
    [SerializeField] float minRelativeVelocity;
    [SerializeField] UnityEvent onCollide;
    [SerializeField] bool onlyOnce = true;
    
    bool hit;
    void OnCollisionEnter(Collision collision)
    {
        if (onlyOnce && hit)
            return;

        if (collision.relativeVelocity.magnitude >= minRelativeVelocity)
        {
            onCollide.Invoke();
            if(onlyOnce)
            {
                hit = true;
                // Disabling the component alone does not stop collision messages, so the hit flag
                // is what blocks repeats.
                enabled = false;
            }
        }

    }
}
