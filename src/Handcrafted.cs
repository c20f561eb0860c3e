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
        foreach (Bounds template in this)
        {
            Bounds t =   template;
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
            bool toExit = false;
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
                    toExit = true;
                    expansionDone[i] = true;
                    r = newBound;
                    continue;
                }

                expandFlags[i] = false; // useless to look for this

                v = BoundUtils.expandDirections[i]*toExpand*1;
                newBound = BoundUtils.expandAlongVector(r, v);
                if (env.Contains(newBound.min) && env.Contains(newBound.max) && Utils.checkDimLessEqualThan(newBound.size, maxSize) && intersectStrict(newBound) == -1)
                {
                    toExit = true;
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
            if (!toExit) break; // end !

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
        // The argument is overwritten, so this always acts on the component's own transform.
        t = transform;
        isEnabled = false;
        // Previous state is discarded. Disabling twice records the already-disabled state, and
        // enableObject then restores that.
        activeMonoBehaviour.Clear();
        activeColliders.Clear();
        activeRenderers.Clear();
        activeRigidbody.Clear();
        MonoBehaviour[] behaviours = t.GetComponentsInChildren<MonoBehaviour>();
        Rigidbody[] rigidbodies = t.GetComponentsInChildren<Rigidbody>();
        Renderer[] renderers = t.GetComponentsInChildren<Renderer>();

        foreach (MonoBehaviour behaviour in behaviours)
        {
            // This component stays enabled so enableObject can still be called on it.
            if (behaviour == this) continue;
            activeMonoBehaviour[behaviour] = behaviour.enabled;
            behaviour.enabled = false;
        }

        foreach (Rigidbody rigidbody in rigidbodies)
        {
            activeRigidbody[rigidbody] = rigidbody.isKinematic;
            // Kinematic plus Sleep stops the bodies from moving while hidden. The original
            // kinematic flag is kept for restoring.
            rigidbody.isKinematic = true;
            rigidbody.Sleep();
        }

        foreach (Renderer renderer in renderers)
        {
            activeRenderers[renderer] = renderer.enabled;
            renderer.enabled = false;
        }
        float bigNumber = 400;
        // The object is parked at (400, 400, 400). enableObject does not move it back.
        t.position = new Vector3(bigNumber, bigNumber, bigNumber);
    }


    public void enableObject(Transform t)
    {
        isEnabled = true;
        // Physics and rendering are restored before behaviours, so any reactivate call sees the
        // object in its full state.
        foreach (KeyValuePair<Rigidbody, bool> p in activeRigidbody)
        {
            p.Key.isKinematic = p.Value;
            p.Key.WakeUp();
        }
        foreach (KeyValuePair<Renderer, bool> p in activeRenderers)
        {
            p.Key.enabled = p.Value;
        }

        // Notifications are deferred until every behaviour is re-enabled. They then run in reverse
        // order of enabling.
        Stack<DeactivationUtilsInterface> interfaceToNotify = new Stack<DeactivationUtilsInterface>();

        foreach (KeyValuePair<Behaviour, bool> p in activeMonoBehaviour)
        {
            var t1 = p.Key;
            if (t1 == this) continue;
            t1.enabled = p.Value;
            if (t1 is DeactivationUtilsInterface)
            {
                interfaceToNotify.Push(t1 as DeactivationUtilsInterface);
            }
        }


        while (interfaceToNotify.Count > 0)
        {
            interfaceToNotify.Pop().reactivate();
        }
    }
}

// Usefull utils to draw a line in OnGUI
public class Drawing
{

    /// <summary>
    /// This is a single shared white pixel, created lazily and tinted through GUI.color.
    /// </summary>
    public static Texture2D lineTex;

    #region 1-Parameter overloads.

    public static void DrawLine(Rect rect)
    {
        DrawLine(rect, GUI.contentColor, 1.0f);
    }

    public static void DrawLine(Rect rect, Color color)
    {
        DrawLine(rect, color, 1.0f);
    }

    public static void DrawLine(Rect rect, float width)
    {
        DrawLine(rect, GUI.contentColor, width);
    }

    #endregion

    #region 2-Parameter Overloads

    public static void DrawLine(Rect rect, Color color, float width)
    {
        // The rect's top-left and bottom-right corners are used as the two ends of the line.
        DrawLine(
            new Vector2(rect.x, rect.y),
            new Vector2(rect.x + rect.width, rect.y + rect.height),
            color,
            width);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB)
    {
        DrawLine(pointA, pointB, GUI.contentColor, 1.0f);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color)
    {
        DrawLine(pointA, pointB, color, 1.0f);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, float width)
    {
        DrawLine(pointA, pointB, GUI.contentColor, width);
    }

    #endregion

    #region 3-Parameter Overload

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        // Save the current GUI matrix, since we're going to make changes to it.
        Matrix4x4 matrix = GUI.matrix;

        // Generate a single pixel texture if it doesn't exist
        if (!lineTex) { lineTex = new Texture2D(1, 1); }

        // Store current GUI color, so we can switch it back later,
        // and set the GUI color to the color parameter
        Color savedColor = GUI.color;
        GUI.color = color;

        // Determine the angle of the line.
        float angle = Vector3.Angle(pointB - pointA, Vector2.right);

        // Vector3.Angle always returns a positive number.
        // If pointB is above pointA, then angle needs to be negative.
        if (pointA.y > pointB.y) { angle = -angle; }

        // Use ScaleAroundPivot to adjust the size of the line.
        // We could do this when we draw the texture, but by scaling it here we can use
        //  non-integer values for the width and length (such as sub 1 pixel widths).
        // Note that the pivot point is at +.5 from pointA.y, this is so that the width of the line
        //  is centered on the origin at pointA.
        GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));

        // Set the rotation for the line.
        //  The angle was calculated with pointA as the origin.
        GUIUtility.RotateAroundPivot(angle, pointA);

        // Finally, draw the actual line.
        // We're really only drawing a 1x1 texture from pointA.
        // The matrix operations done with ScaleAroundPivot and RotateAroundPivot will make this
        //  render with the proper width, length, and angle.
        GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);

        // We're done.  Restore the GUI matrix and GUI color to whatever they were before.
        GUI.matrix = matrix;
        GUI.color = savedColor;
    }

    #endregion
}

// Some utilities u save time and avoid mistakes
public class EulerUtils : MonoBehaviour
{
    /// <summary>
    /// This is a 90 degree turn about X followed by 180 degrees about Z, applied after
    /// LookRotation.
    /// </summary>
    public static Quaternion LookRotationYZRot = Quaternion.AngleAxis(180, Vector3.forward) * Quaternion.AngleAxis(90, Vector3.right);



    public static float getAngleForward(Vector3 dest)
    {
        // Height is dropped so only the horizontal heading counts. (1,0,1) gives 45, (-1,0,1)
        // gives -45.
        dest.y = 0;
        float destAngle = Vector3.Angle(Vector3.forward, dest);

        if (dest.x < 0)
        {
            destAngle = -destAngle;
        }
        return destAngle;
    }

    public static float getAngleX(Vector3 dest)
    {
        dest.y = 0;
        float destAngle = Vector3.Angle(Vector3.forward, dest);

        if (dest.x < 0)
        {
            destAngle = -destAngle;
        }
        return destAngle;
    }

    public static float getAngleX(Transform t, Vector3 dest)
    {
        // The point is converted to t's local space, so the angle is relative to t's facing.
        dest = t.InverseTransformPoint(dest);
        return getAngleX(dest);
    }


    public static float getAngleY(Vector3 dest)
    {
        float y = dest.y;
        // The horizontal length is used as the forward leg. (3,4,0) becomes (0,4,3), which gives
        // about 53.1 degrees, negative when y is below zero.
        dest = new Vector3(0, y, new Vector3(dest.x, 0, dest.z).magnitude);
        float destAngle = Vector3.Angle(Vector3.forward, dest);

        if (dest.y < 0)
        {
            destAngle = -destAngle;
        }
        return destAngle;
    }

    // get the Z angles on axis provided
    public static void getAnglesOnZ(out float ZX, out float ZY, Vector3 dest, Vector3 x, Vector3 y, Vector3 z)
    {
        // The components are taken along the given axes. The angles mean heading and elevation
        // only when x, y and z are orthonormal.
        float xc = Vector3.Dot(dest, x);
        float yc = Vector3.Dot(dest, y);
        float zc = Vector3.Dot(dest, z);

        var destZ = new Vector3(xc, 0, zc);
        ZX = Vector3.Angle(Vector3.forward, destZ);
        if (xc < 0)
        {
            ZX = -ZX;
        }
        destZ = new Vector3(0, yc, destZ.magnitude);
        ZY = Vector3.Angle(Vector3.forward, destZ);

        if (yc < 0)
        {
            ZY = -ZY;
        }
    }


    public static void getAngleOnYForTargetDirection(out float angleZX, out float angleZY, Vector3 targetDirection, Vector3 actualDirection, Vector3 x, Vector3 y, Vector3 z, float xAngleMin, float xAngleMax, float yAngleMin, float yAngleMax)
    {
        float targetAngleZX, targetAngleZY;
        getAnglesOnZ(out targetAngleZX, out targetAngleZY, targetDirection, x, y, z);
        float actualAngleZX, actualAngleZY;
        getAnglesOnZ(out actualAngleZX, out actualAngleZY, actualDirection, x, y, z);
        // Only the target angles are clamped. The result is the turn still needed from the current
        // direction.
        targetAngleZX = Mathf.Min(xAngleMax, targetAngleZX);
        targetAngleZX = Mathf.Max(xAngleMin, targetAngleZX);

        targetAngleZY = Mathf.Min(yAngleMax, targetAngleZY);
        targetAngleZY = Mathf.Max(yAngleMin, targetAngleZY);

        angleZX = targetAngleZX - actualAngleZX;
        angleZY = targetAngleZY - actualAngleZY;
    }



    public static float diffAngle(float a, float b)
    {
        // Values above 180 are wrapped (350 becomes -10). For a=30 and b=200 this gives 30 and
        // -160, a difference of 190, so the result is 170.
        if (a > 180)
        {
            a = a - 360;
        }

        if (b > 180)
        {
            b = b - 360;
        }

        float diff = b - a;
        diff = Mathf.Abs(diff);
        if (diff > 180)
        {
            diff = 360 - diff;
        }
        return diff;
    }

    // return the segments from the center of a circle to the circumference knowing the angle and the circle raidus
    public static Vector3 getSegmentToCenterOfXYCircle(float a, float r)
    {
        // (0,0,r) is turned about Y by a+90 degrees. This gives the radius vector in the XZ plane.
        Quaternion rotation = Quaternion.AngleAxis(a + 90, Vector3.up);
        Vector3 v = rotation * (new Vector3(0, 0, r));
        return v;
    }


    // return the segments from the center of a circle to the circumference knowing the angle and the circle raidus
    public static Vector3 getCenterOfXYCircle(Vector3 c, float a, float r)
    {
        Vector3 vR;

        Quaternion rotation;
        // The sign of r picks which side of the heading the centre lies on.
        if (r > 0)
        {
            rotation = Quaternion.AngleAxis(a - 90, Vector3.up);
        }else
        {
            rotation = Quaternion.AngleAxis(a + 90, Vector3.up);
        }


        Vector3 v = rotation * (new Vector3(0, 0, r));
        if (r > 0)
        {
            vR = c - v;
        }else
        {
            vR = c + v;
            r = -r;
        }
        return vR;
    }


    public static Quaternion orientateFollowingZAxisAndPosition(Vector3 origZAxis, Vector3 axis)
    {
        var q2 = Quaternion.FromToRotation(origZAxis, axis);
        return q2;
    }


    // Used to position a decal aligned with a surface
    public static void positionObjectOnContact(Transform t, Vector3 point, Vector3 normal)
    {
        t.position = point;
        t.rotation = orientateFollowingZAxisAndPosition(Vector3.forward, normal);
    }


    public static Quaternion LookRotationYZ(Vector3 y, Vector3 z)
    {
        var q = Quaternion.LookRotation(y, z);
        return q * LookRotationYZRot;
    }

    public static bool pointToTarget(Transform obj, Transform parent, Vector3 absDestination, float angularVelocity, int coordinateToAvoid)
    {

        if (parent != null)
        {
            absDestination = parent.InverseTransformPoint(absDestination);
        }

        absDestination -= obj.localPosition;
        if (coordinateToAvoid >= 0)
        {
            // A negative coordinateToAvoid keeps all axes. Otherwise that component is zeroed, for
            // example 1 limits turning to the horizontal plane.
            absDestination[coordinateToAvoid] = 0;
        }


        Quaternion destRotation = Quaternion.FromToRotation(Vector3.forward, absDestination);

        float angle = Quaternion.Angle(obj.localRotation, destRotation);
        // The Slerp factor reduces to deltaTime*angularVelocity/angle, so the turn is angularVelocity
        // degrees per second. At 90 deg/s, a 0.02 s frame and 180 degrees left it is 0.01.
        float howManySeconds = angle / angularVelocity;

        obj.localRotation = Quaternion.Slerp(obj.localRotation, destRotation, Time.deltaTime / (howManySeconds));

        // Returns true while more than 0.2 degrees remain.
        if (Mathf.Abs(angle) < 0.2f)
        {
            return false;
        }
        return true;
    }

    public static Quaternion FromToRotation_amount(Quaternion q, Quaternion targetRotation, float maxSpeedRotation, bool preciseMotion)
    {
        // This is the rotation that takes q to targetRotation.
        Quaternion quaternionDifferecnce = targetRotation * Quaternion.Inverse(q); // gives from actual to destination

        float angle;
        Vector3 axis;

        quaternionDifferecnce.ToAngleAxis(out angle, out axis);

        if (angle == 360)
        {
            angle = 0; // to avoid instability
        }
        // The angle is wrapped into (-180, 180] so the shorter way is taken. 270 becomes -90.
        if (angle > 180)
        {
            angle = angle - 360;
        }

        // The step per call is limited to maxSpeedRotation degrees either way.
        angle = Mathf.Clamp(angle, -1 * maxSpeedRotation, maxSpeedRotation);

        if (preciseMotion && Mathf.Abs(angle) < 0.5f)
        { // rotate more slow when near
            // Below 0.5 degrees the step is halved to settle gently.
            angle *= 0.5f;
        }

        quaternionDifferecnce = Quaternion.AngleAxis(angle, axis);

        try
        {
            Vector3 euler = new Vector3(-4000, -4000, -4000);
            if (axis.magnitude < 0.5)
            {
                print("!!!!!!!!!!!!!!!!!!!!" + angle + " " + axis);
            }

            euler = quaternionDifferecnce.eulerAngles;

            if (euler.x < -1000)
            {
                print("!!!!!!!!!!!!!!!!!!!!" + angle + " " + axis);
            }
        }
        catch (System.Exception)
        {
            print("!!!!!!!!!!!!!!!!!!!!" + angle + " " + axis);
        }

        return quaternionDifferecnce;
    }

    public static float radiusFromRotationAndSpeed(float rotationSpeedDeg, float speed)
    {
        float rotSpeed = rotationSpeedDeg * Mathf.Deg2Rad;
        // Radius is speed over angular speed in radians. 90 deg/s at speed 10 gives 10/1.571,
        // about 6.37.
        float radius = speed / rotSpeed; // distance =  speed/rotspeed = rrotation*PI*2
        return radius;
    }
}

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
