using UnityEngine;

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
