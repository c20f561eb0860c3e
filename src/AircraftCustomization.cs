/*
 * Sets up one aircraft as the keyboard-driven player or as an AI enemy or friend, running
 * customize once from Awake unless it already ran. It wires input, team IDs, materials and screen
 * indicators on child objects, and points the target selector at the opposite team. Finally it
 * hands any preset target to the AirCraftRouteToDest child.
 */
using UnityEngine;


public class AircraftCustomization : MonoBehaviour
{
	// player
	public NetworkKeyboard keyboard;
	
	
	public bool isShielded=false;
	
	// player
	public Material playerMaterial,enemyMaterial,friendMaterial;
	
	// AI dir
	public bool customized=false;
	public ObjGameBase target;
	
	
	public bool isEnemy=true;
	
	void Awake()
	{
		if(!customized)
		{
			customize();
		}
	}
	
	
	public void Start()
	{
	}
	
	
	public void customize()
	{
		this.customized=true;
		
		// Awake runs on the route component first because its target setter, used at the end,
		// needs randomRoute to be set.
		AirCraftRouteToDest routeToDest=this.GetComponentInChildren<AirCraftRouteToDest>();
		routeToDest.Awake();
		
		if(keyboard!=null)
		{
			
			this.GetComponentInChildren<AirCraftController2>().input=keyboard;
			
			this.GetComponentInChildren<WeaponHolder>().input=this.keyboard;
			
			
			
			this.GetComponentInChildren<AirCraftRouteToDest>().enabled=false;
			this.GetComponentInChildren<AircraftRandomRoute>().enabled=false;
			// The indicator is looked up at the root first, then under aircraft/body.
			Transform t=this.transform.Find("PointTargetIndicator");
			if(t==null)
			{
				t=this.transform.Find("aircraft/body/PointTargetIndicator");
			}
			t.gameObject.SetActiveRecursively(false);
			
			this.transform.Find("aircraft/body").renderer.material=this.playerMaterial;
			
			this.transform.Find("aircraft/body/Smoke Trail").gameObject.SetActiveRecursively(false);
			
		
			
		}
		else 
		{
		if(this.isEnemy)
		{
			this.transform.Find("aircraft/body").renderer.material=this.enemyMaterial;
			this.GetComponentInChildren<ObjGameBase>().teamID=1;
			Transform t=this.transform.Find("PointTargetIndicator");
			if(t==null)
			{
				t=this.transform.Find("aircraft/body/PointTargetIndicator");
			}
			
			
			ObjBoundSceenInfo2d oi=t.GetComponent<ObjBoundSceenInfo2d>();
			oi.targetIndicator=GameFacility.c.enemyPointIndicator;
			
		}
		else {
				this.transform.Find("aircraft/body").renderer.material=this.friendMaterial;
			this.GetComponentInChildren<ObjGameBase>().teamID=0;
			
			Transform t=this.transform.Find("PointTargetIndicator");
			if(t==null)
			{
				t=this.transform.Find("aircraft/body/PointTargetIndicator");
			}
			
			ObjBoundSceenInfo2d oi=t.GetComponent<ObjBoundSceenInfo2d>();
			oi.targetIndicator=GameFacility.c.friendPointIndicator;
			
			if(this.isShielded)
			{
				// Shielded friends get half the top speed.
				this.GetComponentInChildren<AirCraftController2>().maxCartSpeed*=0.5f;
			}
		}
		}
		
		AutomaticTargetSelectorM at=this.GetComponentInChildren<AutomaticTargetSelectorM>();
		if(at!=null)
		{
			if(this.isEnemy){
				// Enemies (team 1) track team 0 and friends track team 1. A player keeps the enemy
				// setting unless isEnemy is false.
				at.trigger.teamID_toTrace=0;
			}
			else {
				at.trigger.teamID_toTrace=1;
			}
		}
		
		if(this.target!=null)
		{
			
			routeToDest.target=this.target;
		}
		
	}
	void Update()
	{
		
	}
}
