/*
 * Turns an object and its children off while remembering their prior state, then restores it.
 * disableObject saves each child behaviour's enabled flag (except this one), each rigidbody's
 * isKinematic and each renderer's enabled flag in the dictionaries, switches them off and moves
 * the object to (400,400,400). enableObject writes the saved values back, then calls reactivate on
 * restored DeactivationUtilsInterface behaviours; it leaves the position unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

// Utils to deactivate an object, meant to be attacked to it
public class DeactivationUtils : MonoBehaviour
{
    public Dictionary<Behaviour, bool> activeMonoBehaviour = new Dictionary<Behaviour, bool>();
    public Dictionary<Collider, bool> activeColliders = new Dictionary<Collider, bool>();
    public Dictionary<Renderer, bool> activeRenderers = new Dictionary<Renderer, bool>();
    public Dictionary<Rigidbody, bool> activeRigidbody = new Dictionary<Rigidbody, bool>();

    public bool isEnabled = true;

    // Use this for initialization
    void Start()
    {
    }


    public void disableObject(Transform t)
    {
        // The t passed in is replaced, so the work always applies to this object's own hierarchy.
        t = transform;
        isEnabled = false;
        // Clearing first means the saved states are those seen at the latest disableObject call.
        activeMonoBehaviour.Clear();
        activeColliders.Clear();
        activeRenderers.Clear();
        activeRigidbody.Clear();
        MonoBehaviour[] behaviours = t.GetComponentsInChildren<MonoBehaviour>();
        Rigidbody[] rigidbodies = t.GetComponentsInChildren<Rigidbody>();
        Renderer[] renderers = t.GetComponentsInChildren<Renderer>();

        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (behaviour == this) continue;
            activeMonoBehaviour[behaviour] = behaviour.enabled;
            behaviour.enabled = false;
        }

        foreach (Rigidbody rigidbody in rigidbodies)
        {
            activeRigidbody[rigidbody] = rigidbody.isKinematic;
            rigidbody.isKinematic = true;
            // A kinematic, sleeping body stays still until enableObject restores and wakes it.
            rigidbody.Sleep();
        }

        foreach (Renderer renderer in renderers)
        {
            activeRenderers[renderer] = renderer.enabled;
            renderer.enabled = false;
        }
        float bigNumber = 400;
        t.position = new Vector3(bigNumber, bigNumber, bigNumber);
    }


    public void enableObject(Transform t)
    {
        isEnabled = true;
        foreach (KeyValuePair<Rigidbody, bool> p in activeRigidbody)
        {
            p.Key.isKinematic = p.Value;
            p.Key.WakeUp();
        }
        foreach (KeyValuePair<Renderer, bool> p in activeRenderers)
        {
            p.Key.enabled = p.Value;
        }

        Stack<DeactivationUtilsInterface> interfaceToNotify = new Stack<DeactivationUtilsInterface>();

        foreach (KeyValuePair<Behaviour, bool> p in activeMonoBehaviour)
        {
            var behaviour = p.Key;
            if (behaviour == this) continue;
            behaviour.enabled = p.Value;
            if (behaviour is DeactivationUtilsInterface)
            {
                interfaceToNotify.Push(behaviour as DeactivationUtilsInterface);
            }
        }


        // reactivate runs only after every flag is restored, and popping calls them in reverse of
        // the order they were found.
        while (interfaceToNotify.Count > 0)
        {
            interfaceToNotify.Pop().reactivate();
        }
    }
}
