/*
 * Registers itself as Controller.c on Start, takes the transforms that Utils2.findObject returns
 * for its own transform, and has bg build bounds from them and show nodes and edges under the
 * /name/Env object.
 */
using UnityEngine;
public class Controller_fromObs : Controller
{
	public Transform showNodePref;
	
	// Use this for initialization
	void Start ()
	{
		Controller.c = this;
		Transform[] obs = Utils2<Transform>.findObject(null, transform, false, false);
		BoundsList bl = bg.buildFromTransforms(obs, 10);
		bg.checkEdgeIntersectionFields(bl, 2);
		GameObject bound = GameObject.Find("/" + transform.name + "/Obs");
		bound = GameObject.Find("/" + transform.name + "/Env");
		bg.createNodesAsObjects(bound.transform, showNodePref, true, 0.25f);
		bg.createEdgeAsObjects(bound.transform, showNodePref, true);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	
}
