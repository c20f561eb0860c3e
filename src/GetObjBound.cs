using UnityEngine;

// get the world bound of the renderers of a transform
public class GetObjBound : MonoBehaviour
{

    public Transform _target;

    public Transform target  // A way to set the target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
            // Assignment through the property refreshes the renderer list. A _target set directly
            // is only picked up at Start.
            getRenderers();
        }
    }
    public Bounds worldBound;

    public Renderer[] renderers = new Renderer[0];
    public bool toDebug = true;


    // Use this for initialization
    void Start()
    {
        if (target == null)
        {
            target = transform;
        }
        else
        {
            getRenderers();
        }
    }

    public void getRenderers()
    {
        if (_target == null) return; // if don't have a target, exit
        // Only MeshRenderers are collected.
        renderers = _target.GetComponentsInChildren<MeshRenderer>();
    }


    void LateUpdate()
    {
        if (_target == null) return; // if don't have a target, exit
        int i;
        int length = renderers.Length;

        if (length == 0)
        {
            // With no renderers, the bound is a zero-size box at this object's position.
            worldBound = new Bounds(transform.position, Vector3.zero);
            return;
        }

        // The first renderer always seeds the bound, even when it is disabled.
        worldBound = renderers[0].bounds;
        if (length > 1)
        {
            for (i = 1; i < length; i++)
            {
                if (renderers[i] is ParticleRenderer) continue; // do not consider particel systems, useless
                if (renderers[i].enabled == false) continue; // do not consider disabled renderers

                Bounds b = renderers[i].bounds;
                // Encapsulating the min and max corners covers the whole box.
                worldBound.Encapsulate(b.min);
                worldBound.Encapsulate(b.max);
            }
        }

        if (toDebug)
        {
            Utils.drawBound(worldBound, Color.red);
        }
    }
}
