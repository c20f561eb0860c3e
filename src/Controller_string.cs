/*
 * Sets up a one-off geometry check in the scene. Start passes three fixed points and a box to
 * AirCraftRoute.calculateIntersectionAndRadius, draws the box, the segment a–b and the resulting
 * point, then pauses the editor. Start1 holds a second setup: it builds bounds from a text grid,
 * shows them as cubes and graph objects, and asks RouteTurnData for a route from a start point and
 * direction to a destination.
 */
using UnityEngine;
public class Controller_string : Controller
{
    public Transform showNodePref;
    public Transform dest;
    public AirCraftRoute aRoute;
    // Use this for initialization
    void Start()
    {
        Vector3 a = new Vector3(255.3f, 462.9f, 399.3f);
       Vector3 b = new Vector3(255.3f, 464.7f, 400.9f);
        Vector3 c = new Vector3(274.6f, 462.7f, 401.5f);
        Bounds bounds = BoundUtils.MM(new Vector3(240, 460, 400), new Vector3(340, 500, 420));
        Vector3 res = Vector3.zero;
        float radius = 1000;
       // res and radius go in by ref, so the call starts from the zero vector and 1000 and writes
       // its results back into the same variables.
       AirCraftRoute.calculateIntersectionAndRadius(ref res, ref radius, a, b, bounds, c, false);
        Utils.drawBound(bounds, Color.green);
        Debug.DrawLine(a, b, Color.red);
        Utils.drawCross(res, 3, Color.red);
        // Debug.Break pauses the editor, so the lines and cross drawn this frame can be inspected.
        Debug.Break();
    }
    void Start1()
    {
        Controller.c = this;
        string[] first = new string[] {
    "      ********   ",
    "  *** *      *   ",
    "  ***     *  *   ",
    "  *********  *   ",
    "    *     *  *   ",
    "***** *   *  *   ",
    "      *      *   ",
    "    **********   ",
    "                 ",
    "*****************"};
        // Each string is one row of the same width, 17 characters in ten rows, and is passed to bg
        // with 10.
        BoundsList bl = bg.buildFromString(first, 10);
        bg.checkEdgeIntersectionFields(bl, 2);
        GameObject bound = GameObject.Find("/" + transform.name + "/Obs");
        bg.createBusyBoundsAsCubes(bound.transform, bl);
        bound = GameObject.Find("/" + transform.name + "/Env");
        bg.createNodesAsObjects(bound.transform, showNodePref, true, 0.25f);
        bg.createEdgeAsObjects(bound.transform, showNodePref, true);
        RouteTurnData r = new RouteTurnData();
        Vector3 start = new Vector3(114.9f, 5f, 23.3f);
        Vector3 startD = new Vector3(-21.9f, 0, 2);
        Vector3 dest = new Vector3(60, 5f, 52);
        float rotationSpeedPerSec = 0.5f;
        float speed = 22.00001f;
        r.routeToPoint_rotationAtTheStart(start, startD, dest, Vector3.zero, rotationSpeedPerSec, speed);

    }
    // Update is called once per frame
    void Update()
    {

    }


}
