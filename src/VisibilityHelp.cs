/*
 * Answers line-of-sight questions with Unity ray, sphere and capsule casts. The ObjGameBase-aware
 * methods skip hits on the start or end object's collider, then look each remaining collider up in
 * ColliderGameBase.cache: a collider missing from the cache blocks, and a cached one blocks unless
 * its gBase is the start or end object. When toDebug is set, several methods also draw rays or
 * lines. Return conventions differ: some return true when clear, one returns the blocking
 * collider, and the three-out Raycast_ObjGameBase returns true when something was hit.
 */
using UnityEngine;
public class VisibilityHelp {
    /// <summary>
    /// Sweeps a capsule whose ends sit halfDim to either side of positionForTest, along the
    /// horizontal perpendicular to dir, so the test covers a wide band rather than a thin line. If
    /// dir is vertical the cross product is zero and the capsule shrinks to a sphere.
    /// </summary>
    public static bool isVisibileLarge(ObjGameBase startObj, ObjGameBase endObj, Vector3 positionForTest, Vector3 dest, float radius, float halfDim, int layerMask,out Collider hitCollider, out ObjGameBase hitGBase, bool toDebug) {
        bool res = true;
        hitCollider = null;
        hitGBase = null;
        Vector3 dir = dest - positionForTest;
        dir = dest - positionForTest;
        Vector3 eyeVectorNormal = Vector3.Cross(Vector3.up, dir).normalized;        
        RaycastHit[] hits = Physics.CapsuleCastAll(positionForTest + halfDim * eyeVectorNormal, positionForTest - halfDim * eyeVectorNormal, radius, dir, dir.magnitude, layerMask);
        var data = new RaycastHit();
        // Unity does not sort CapsuleCastAll results by distance, so the first blocker found in
        // array order is reported, not the nearest.
        foreach (var hit in hits) {
            if (hit.collider == startObj.ccollider) continue;
            if (hit.collider == endObj.ccollider) continue;
            ColliderGameBase cg;
            if (ColliderGameBase.cache.TryGetValue(hit.collider, out cg) == false) {
                hitCollider = hit.collider;
                hitGBase = null;
                data = hit;
                res = false;
                break;
            }
            else {
                var gb=cg.gBase;
                if (gb == startObj) continue;
                if (gb == endObj) continue;
                hitCollider = hit.collider;
                hitGBase = gb;                
                res = false;
                break;
            }            
        }
        // Debug lines trace both capsule edges, red when blocked and green when clear.
        if (toDebug) {
            if (res == false) {
                Debug.DrawLine(positionForTest + halfDim * eyeVectorNormal, positionForTest + dir + halfDim * eyeVectorNormal, Color.red);
                Debug.DrawLine(positionForTest - halfDim * eyeVectorNormal, positionForTest + dir - halfDim * eyeVectorNormal, Color.red);
                Utils.drawCross(data.point, 2, Color.blue);
            }
            else {
                Debug.DrawLine(positionForTest + halfDim * eyeVectorNormal, positionForTest + dir + halfDim * eyeVectorNormal, Color.green);
                Debug.DrawLine(positionForTest - halfDim * eyeVectorNormal, positionForTest + dir - halfDim * eyeVectorNormal, Color.green);                
            }
        }
        return res;
    }
   
    public static bool isVisibile_old(Vector3 dest, Transform htransform, float zDisplacementStart, float zDisplacementEnd, float radius, int layerMask, bool toDebug) {
        Vector3 start;
        start = htransform.position + zDisplacementStart * htransform.forward;
        Vector3 dir = dest - start;
        // The start moves zDisplacementEnd toward dest and dir then loses that displacement again,
        // so the cast stops zDisplacementEnd short of dest: with zDisplacementStart 0, from 0
        // toward 10 with zDisplacementEnd 1 it runs from 1 to 9.
        Vector3 displacement = dir.normalized * zDisplacementEnd;
        start += displacement;
        dir = dest - start - displacement;
        bool isHit;
        RaycastHit data;
        // A positive radius sweeps a sphere; zero or less casts a thin ray.
        if (radius > 0) {
            isHit = Physics.SphereCast(start, radius, dir, out data, dir.magnitude, layerMask);
        }
        else {
            isHit = Physics.Raycast(start, dir, out data, dir.magnitude, layerMask);
        }
        if (toDebug) {
            if (isHit) {
                Debug.Log(data.collider.transform.name);
                Debug.DrawRay(start, dir, Color.blue);
            }
            else {
                Debug.DrawRay(start, dir, Color.green);
            }
        }

        return !isHit;
    }
    /// <summary>
    /// A blocker owned by target does not count.
    /// </summary>
    public static bool isVisibileSimple(Vector3 dest, Transform htransform, ObjGameBase target, float radius, int layerMask, bool toDebug) {
        Vector3 start;
        start = htransform.position;
        Vector3 dir = dest - start;
        Vector3 displacement = dir.normalized;
        // Same shortening with one unit at each end: toward a dest 10 units away the sphere runs
        // from 1 to 9. SphereCast reports only the nearest hit, so if that belongs to target the
        // path counts as clear.
        start += displacement;
        dir = dest - start - displacement;
        bool isHit;
        RaycastHit data;        
        isHit = Physics.SphereCast(start, radius, dir, out data, dir.magnitude, layerMask);        
        if (isHit) {
            ColliderGameBase cg;
            if (ColliderGameBase.cache.TryGetValue(data.collider, out cg) && cg.gBase==target) {
                isHit = false;
            }
        }
        if (toDebug) {
            if (isHit) {
                Debug.Log(data.collider.transform.name);
                Debug.DrawRay(start, dir, Color.blue);
            }
            else {
                Debug.DrawRay(start, dir, Color.green);
            }
        }

        return !isHit;
    }

    /// <summary>
    /// returns a valid collider if not visible, null otherwise
    /// </summary>
    public static Collider isVisibile(Vector3 positionForTest, Vector3 dest, ObjGameBase startObj, ObjGameBase endObj, float radius = 0, int layerMask = ObjGameBase.BulletVisbilityLayerMask, bool toDebug = false) {
        Vector3 dir = dest - positionForTest;
        RaycastHit[] hits;
        if (radius > 0) {
            hits = Physics.SphereCastAll(positionForTest, radius, dir, dir.magnitude, layerMask);
        }
        else {
            hits = Physics.RaycastAll(positionForTest, dir, dir.magnitude, layerMask);
        }
        // startObj and endObj may be null; their colliders then stay null and skip nothing.
        Collider startCol=null;
        Collider endCol=null;
        if(startObj!=null)
            startCol=startObj.ccollider;
        if(endObj!=null)
            endCol=endObj.ccollider;

        // Returns the first blocker in the unsorted hit array, not necessarily the nearest.
        foreach (var hit in hits) {
            if (hit.collider == startCol) continue;
            if (hit.collider == endCol) continue;
            ColliderGameBase cg;
            // Uncached colliders block at once, as they have no owner to compare.
            if(ColliderGameBase.cache.TryGetValue(hit.collider,out cg)==false){
                return hit.collider;
            }
            ObjGameBase gb= cg.gBase;
            if(gb==startObj) continue;
            if(gb==endObj) continue;
            return hit.collider;
        }
        return null;
    }

    public static bool angleOk(Transform start, Vector3 dest, float maxAngle, bool toDebug) {
        float angle = Vector3.Angle(start.forward, dest - start.position);
        angle = Mathf.Abs(angle);
        if (toDebug) {
            Debug.DrawRay(start.position, start.forward * 5, Color.blue);
            Utils.drawCross(start.position, 2, Color.blue);
            Debug.Log(angle);
        }
        // Vector3.Angle already gives 0 to 180 degrees; the test is strict, so forward (0,0,1)
        // with dest offset (1,0,1) is 45 degrees and fails against maxAngle 45.
        if (angle < maxAngle) {
            if (toDebug) {
                Debug.DrawLine(start.position, dest, Color.blue);
            }
            return true;
        }
        else {
            if (toDebug) {
                Debug.DrawLine(start.position, dest, Color.red);
            }
            return false;
        }
    }
    public static bool angleOk(Transform start, Vector3 dest, float maxAngle) {
        return VisibilityHelp.angleOk(start, dest, maxAngle, false);
    }

    /// <summary>
    /// Ray-only check like isVisibile, returning true when the path is clear and reporting the
    /// first blocker and its gBase, null for uncached colliders.
    /// </summary>
    public static bool Raycast_ObjGameBase(out Collider hitCollider, out ObjGameBase hitGBase, Vector3 start, Vector3 end, ObjGameBase startObj, ObjGameBase endObj, int layerMask, bool toDebug) {
        Vector3 dir = end - start;
        float distance = dir.magnitude;
        Collider startCol = null;
        Collider endCol = null;
        if (startObj != null)
            startCol = startObj.ccollider;
        if (endObj != null)
            endCol = endObj.ccollider;
        RaycastHit[] hits = Physics.RaycastAll(start, dir, distance, layerMask);
        foreach (var hit in hits) {
            if (hit.collider == startCol) continue;
            if (hit.collider == endCol) continue;
            ColliderGameBase cg;
            if (ColliderGameBase.cache.TryGetValue(hit.collider, out cg) == false) {
                hitCollider = hit.collider;
                hitGBase = null;
                return false;
            }
            ObjGameBase gb = cg.gBase;
            if (gb == startObj) continue;
            if (gb == endObj) continue;
            hitCollider = hit.collider;
            hitGBase = gb;
            return false;
        }
        hitCollider = null;
        hitGBase = null;
        return true;
    }
    /// <summary>
    /// Returns only the blocking collider, or null when clear.
    /// </summary>
    public static Collider Raycast_ObjGameBase(Vector3 start, Vector3 end, ObjGameBase startObj, ObjGameBase endObj, int layerMask, bool toDebug) {
        Collider hitCollider;
        ObjGameBase hitGBase;
        VisibilityHelp.Raycast_ObjGameBase(out hitCollider, out hitGBase, start, end, startObj, endObj, layerMask, toDebug);
        return hitCollider;
    }

    /// <summary>
    /// Unlike the overloads above, this one ignores no end object, keeps the nearest hit across all
    /// results and returns true when something was hit.
    /// </summary>
    public static bool Raycast_ObjGameBase(out ObjGameBase hitGBase, out Collider hitCollider, out RaycastHit data, Vector3 start, Vector3 end, ObjGameBase startObj, int layerMask, bool toDebug) {
        data = new RaycastHit();
        // Sentinel distance; any real hit closer than it replaces data, and the final check
        // against it tells whether anything was hit. Equal-distance hits replace the earlier one.
        data.distance = 100000000000;
        Vector3 dir = end - start;
        float distance = dir.magnitude;
        hitCollider = null;
        hitGBase = null;
        Collider startCol = null;
        if (startObj != null)
            startCol = startObj.ccollider;
        RaycastHit[] hits = Physics.RaycastAll(start, dir, distance, layerMask);
        foreach (var hit in hits) {
            if (hit.collider == startCol) continue;
            ColliderGameBase cg;
            if (ColliderGameBase.cache.TryGetValue(hit.collider, out cg) == false) {
                if (data.distance < hit.distance) continue;
                hitCollider = hit.collider;
                hitGBase = null;
                data = hit;
            }
            else {
                ObjGameBase gb = cg.gBase;
                if (gb == startObj) continue;
                if (data.distance < hit.distance) continue;
                hitCollider = hit.collider;
                hitGBase = gb;
                data = hit;
            }
        }
        return data.distance < 100000000000;
    }
}
