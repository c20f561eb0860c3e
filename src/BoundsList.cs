using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


// A list of bounds to manage generically
public partial class BoundsList : List<Bounds>
{

    public bool toCheck = false; // if the points have to be fixed to avoid collision
    public BoundsList()
    {
    }

    public BoundsList(Bounds[] b) : base(b)
    {
    }

    public BoundsList(BoundsList b) : base(b)
    {
    }

    public BoundsList createFromChildRenderBounds(Transform t)
    {
        foreach (Transform tt in t)
        {
            // Children without a renderer are ignored. Only direct children are visited, not
            // deeper descendants.
            if (tt.renderer == null) continue; // skipping

            base.Add(tt.renderer.bounds);
        }
        return this;
    }

    public int intersectStrict(Bounds b)
    {
        int i = -1;
        foreach (Bounds t in this)
        {
            i++;
            // Returns the index of the first strictly intersecting bound. -1 means none, including
            // when the list is empty.
            if (!BoundUtils.intersectStrict(b, t)) continue; // do not intersect

            return i; // just an exit condition
        }
        return -1;
    }

    public long calcultaVolume()
    {
        long v = 0;
        foreach (Bounds t in this)
        {
            var size = t.size;
            // Each side is floored before multiplying. A size of (2.7, 1.2, 3.9) adds 2*1*3 = 6,
            // and any side under 1 adds nothing.
            v += (long)Mathf.FloorToInt(size.x) * Mathf.FloorToInt(size.y) * Mathf.FloorToInt(size.z);
        }
        return v;
    }

    public void addBoundsRepresentingExternalLimits(Bounds env, float boundSize)
    {
        Bounds[] b = BoundUtils.returnBoundsRepresentingExternalLimit(env, boundSize);

        foreach (Bounds t in b)
        {
            base.Add(t);
        }
    }

    // expand a bound, checking against the others. Things shoudlnt have a size bigger than maz dim
    public bool expandEmptyBoundFromBound(ref Bounds r, bool[] expandFlags, float toExpand, Vector3 maxSize, Bounds env)
    {
        if (expandFlags == null)
        {
            expandFlags = new bool[]{true,true,true,true,true,true}; // by default
        }

        // A starting box that already overlaps a stored bound fails at once and r is left
        // untouched.
        if (intersectStrict(r) != -1) return false;


        bool[] expansionDone = new bool[6];
        expansionDone[0] = expansionDone[1] = expansionDone[2] = expansionDone[3] = expansionDone[4] = expansionDone[5] = false;

        bool firstCycle = true;
        while (true)
        {
            int i = 0;
            bool expanded = false;
            var length = expandFlags.Length;
            for (i = 0; i < length; i++)
            {
                if (expandFlags[i] == false) continue; // nothing to do

                // Each active direction first tries a double step. When that fails, the direction
                // is switched off for good and gets one last single step. expandFlags is changed
                // in place, so a caller's array comes back with the finished directions set to
                // false.
                Vector3 v = BoundUtils.expandDirections[i]*toExpand*2;
                Bounds newBound = BoundUtils.expandAlongVector(r, v);
                // A grown box is kept only if both corners stay inside env, no side goes past
                // maxSize and it overlaps no stored bound.
                if (env.Contains(newBound.min) && env.Contains(newBound.max) && Utils.checkDimLessEqualThan(newBound.size, maxSize) && intersectStrict(newBound) == -1)
                {
                    expanded = true;
                    expansionDone[i] = true;
                    r = newBound;
                    continue;
                }

                expandFlags[i] = false; // useless to look for this

                v = BoundUtils.expandDirections[i]*toExpand*1;
                newBound = BoundUtils.expandAlongVector(r, v);
                if (env.Contains(newBound.min) && env.Contains(newBound.max) && Utils.checkDimLessEqualThan(newBound.size, maxSize) && intersectStrict(newBound) == -1)
                {
                    expanded = true;
                    expansionDone[i] = true;
                    r = newBound;
                    continue;
                }
            }

            if (firstCycle) // if first cycle has expanded something on every axis, then it can be good
            {
                // After the first pass, each pair of directions (0/1, 2/3, 4/5) must have grown at
                // least once, or the region counts as unusable.
                if (!(expansionDone[0] || expansionDone[1]) || !(expansionDone[2] || expansionDone[3]) || !(expansionDone[4] || expansionDone[5])) return false;
                firstCycle = false;
            }
            // The loop ends after a full pass in which no direction could grow.
            if (!expanded) break; // end !

        }

        // A box that is flat on any axis is not a valid empty region.
        if (r.extents.x == 0 || r.extents.y == 0 || r.extents.z == 0) return false;
        return true;
    }

    // expand a bound, checking against the others. Things shoudlnt have a size bigger than maz dim
    public Bounds expandEmptyBoundFromBound(Bounds r, bool[] expandFlags, float toExpand, Bounds env)
    {
        Vector3 maxSize = new Vector3(100000, 100000, 100000);
        bool result = expandEmptyBoundFromBound(ref r, expandFlags, toExpand, maxSize, env);
        if (result == false)
        {
            // On failure this returns a zero-size box at the origin, so callers test the size
            // rather than a flag.
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return r;
    }




    // expand a bound, checking against the others. Things shoudlnt have a size bigger than maz dim
    public bool expandEmptyBoundFromBoundFast(ref Bounds r, bool[] expandFlags, float toExpand, Vector3 maxSize, Bounds env)
    {
        if (expandFlags == null)
        {
            expandFlags = new bool[]{true,true,true,true,true,true}; // by default
        }

        int inte = intersectStrict(r);
        if (inte != -1) return false;

        // The fast variant uses steps four times the given amount, so it needs fewer iterations.
        toExpand *= 4;
        bool stillNewBoxes = true;

        int counter = 0;
        while (true)
        {
            // After 200 passes the box is kept as grown so far; the boxes grown from its corners
            // fill the rest.
            if (counter++ > 200)
            {
                Debug.Log("too long");
                break;
            }

            Bounds newBox = BoundUtils.expandBoundCoordinate(r, expandFlags, toExpand, maxSize, env);
            stillNewBoxes = checkAndLimitExpantionAgainstOtherBound(ref newBox, expandFlags);
            r = newBox;
            if (stillNewBoxes == false) break;
            bool foundAll = expandFlags[0] == false && expandFlags[1] == false && expandFlags[2] == false && expandFlags[3] == false && expandFlags[4] == false && expandFlags[5] == false;
            if (foundAll) break;

            r = BoundUtils.checkExpansionAgainstSizeAndEnv(r, expandFlags, maxSize, env);
        }

        if (!stillNewBoxes) return false;
        // Any side shorter than 2 units (extents under 1) counts as a failure.
        if (r.extents.x < 1 || r.extents.y < 1 || r.extents.z < 1) return false;

        int inte2 = intersectStrict(r);
        if (inte2 != -1)
        {
            return true;
        }
        return true; // bounds are not empty
    }


    // given a transform of parent and one object, create a copy of object in correspodencte of all bounds (centered and optionally rescaled)
    public Transform[] createCorrespondingCubes(Transform parent, Transform o, float alpha, String name)
    {
        int i = 0;
        Transform[] temp = new Transform[this.Count];
        foreach (Bounds b in this)
        {
            var t = UnityEngine.Object.Instantiate(o, b.center, Quaternion.identity) as Transform;
            t.parent = parent;
            t.name = name + "_" + i;
            // The bound's size becomes the cube's local scale, which is relative to the parent's
            // scale.
            t.localScale = b.size;
            temp[i] = t;
            i++;
            // A negative alpha keeps the prefab's colour. Reading renderer.material gives each
            // cube its own material instance.
            if (alpha >= 0)
                t.renderer.material.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, alpha);
        }
        return temp;
    }

    public BoundsList findNearBounds(Bounds b, float tollerance)
    {
        BoundsList bb = new BoundsList();
        Bounds o = b;
        // Expand grows the total size, so each face moves out by half of tollerance.
        o.Expand(tollerance);
        foreach (Bounds bbb in this)
        {
            if (!o.Intersects(bbb)) continue;

            bb.Add(bbb);
        }
        return bb;
    }
}
