/*
 * Level building tools driven by public settings. createRandomCubesLevel takes the box between the
 * min and max transforms and gets random bounds inside it from BoundUtils.createRandomBounds. It
 * then moves the six face markers under Bounds and fills Obs with cubes for those bounds.
 * buildBoundsGraph reads the transforms under Obs back, passes them to bg's build and intersection
 * check, and prints the total, busy, empty and unaccounted volume.
 */
using UnityEngine;

public class RandomLevel : MonoBehaviour {

    public Transform obsPrefabr;
    public Transform nodePrefabr;
    public Transform edgePrefabr;
    public Transform boundPrefabrs;
    public Transform lightPrefabr;
    public Transform lightPosPref;
    public Transform indicationPref;
    public Transform min;
    public Transform max;
    public BoundsGraph bg;
 
   

    public Vector3 minObsSize = new Vector3(10, 10, 10);
    public Vector3 maxObsSize = new Vector3(120, 120, 120);
    public float busySpaceToReach = 40f;
    public int bigCubes = 0;
    public int stepPosition = 1;
    public int stepSize = 1;
    public int numberOfLights = 20;
    public int minDistanceBetweenLights = 200;

    public int maxIsleSize = 1;
    [HideInInspector]
    public int chamberIdx;
    #region RandomLevel
    public void createRandomCubesLevel()
    {
        Bounds bnd = BoundUtils.MM(min.position, max.position);
        BoundsList cubes = BoundUtils.createRandomBounds(bnd, minObsSize, maxObsSize, busySpaceToReach, bigCubes, stepPosition, stepSize, maxIsleSize);
        GameObject bounds = GameObject.Find("/" + transform.name + "/Bounds");
        Transform boundsParent = bounds.transform;

        // Each marker goes to the centre of one face. For a box from (0,0,0) to (100,40,60),
        // boundXMin_ goes to (0,20,30) and boundXMax_ to (100,20,30).
        boundsParent.Find("boundXMin_").position = new Vector3(bnd.min.x, bnd.center.y, bnd.center.z);
        boundsParent.Find("boundXMax_").position = new Vector3(bnd.max.x, bnd.center.y, bnd.center.z);


        boundsParent.Find("boundYMin_").position = new Vector3(bnd.center.x, bnd.min.y, bnd.center.z);
        boundsParent.Find("boundYMax_").position = new Vector3(bnd.center.x, bnd.max.y, bnd.center.z);


        boundsParent.Find("boundZMin_").position = new Vector3(bnd.center.x, bnd.center.y, bnd.min.z);
        boundsParent.Find("boundZMax_").position = new Vector3(bnd.center.x, bnd.center.y, bnd.max.z);


        GameObject obsg = GameObject.Find("/" + transform.name + "/Obs");
        // Obs is cleared before the new cubes are created under it, so running the tool again
        // replaces the old cubes rather than adding more.
        Utils.removeAllChildren(obsg.transform);
        cubes.createCorrespondingCubes(obsg.transform, obsPrefabr, -1, "blocks");
    }
    #endregion
    #region GraphViewPosition
    public void buildBoundsGraph()
    {
        GameObject obs = GameObject.Find("/" + transform.name + "/Obs");
        Transform[] obss = Utils2<Transform>.findObject(null, obs.transform, false, false);
        bg.env = BoundUtils.MM(min.position, max.position);
        BoundsList bl = bg.buildFromTransforms(obss, 0);
        // The bounds list is stored as busyBounds before the intersection check and the volume
        // sums that follow.
        bg.busyBounds = bl;
        bg.checkEdgeIntersectionFields(bl, 2);
        long emptyVol = (long)Mathf.Round((float)bg.calculateVolumeNodes());
        // These are rounded to long through float, so very large volumes lose precision.
        long totalVol = (long)Mathf.Round(bg.env.size.x * bg.env.size.y * bg.env.size.z);
        long busyVol = (long)Mathf.Round((float)bl.calcultaVolume());
        print(bg.env.size);
        // missing is the volume that neither count covers: with a total of 1000, busy 300 and
        // empty 650, it prints 50.
        print("tot:" + totalVol + "\nbusy:" + busyVol + "\nempty:" + emptyVol + "\nmissing:" + (totalVol - emptyVol - busyVol));
    }
    #endregion
    void Start ()
    {

    }

	
}
