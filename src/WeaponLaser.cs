/*
 * A continuous laser that drains energy for each second of firing and raycasts forward up to
 * maxLen on each operation. internalDoOperation shows the beam and sets a 0.2 second deadline.
 * Update hides the beam once that deadline passes with no further shot. A hit on an ObjGameBase
 * becomes a CollisionTiny that is not one-shot and is passed to the laser bullet's
 * ColliderGameBase as if the bullet had collided.
 */
using UnityEngine;

public class WeaponLaser : WeaponBasStartPosition
{
	public float energy;
	public BulletGeneralForPrefabr laserBullet;
	public float eneryConsumptionPerSecond 	= 0;
	public float maxLen 						= 0;
	public LaserBeam laserBeam					= null;

	public LaserBeam laserBeam_instance			= null;
	public Transform laserBeam_instanceTransform = null;

	public ColliderGameBase lasetBulletColliderGBase = null;

	public ObjGameBase lasetBulletObjGameBase = null;

	private float timeCheckOperation			= -1;


	public override void Start()
	{
		// Set before base.Start, which uses ctransform to find the owner.
		ctransform = transform;
		base.Start();
		if(laserBeam_instance == null)
		{
			laserBeam_instanceTransform = (Transform)Transform.Instantiate(this.laserBeam.transform);
			laserBeam_instance 			= laserBeam_instanceTransform.GetComponentInChildren<LaserBeam>();
		}

		// Whether assigned or just created, the instance is narrowed to its LaserBeam component
		// and that component's own transform.
		laserBeam_instance = laserBeam_instance.transform.GetComponentInChildren<LaserBeam>();
		laserBeam_instanceTransform = laserBeam_instance.transform;

		// laserBullet supplies the collider data through which every hit is reported.
		lasetBulletObjGameBase 				= this.laserBullet.GetComponent<ObjGameBase>();
		lasetBulletColliderGBase 			= this.laserBullet.GetComponent<ColliderGameBase>();

		laserBeam_instance.startRender(false);
	}

	public override bool canOperate()
	{
		return(this.energy > 0);
	}

	public void Update()
	{
		if(Time.time > timeCheckOperation)
		{
			laserBeam_instance.startRender(false);
		}
	}

	public override void reload(int quantity)
	{
		this.energy += quantity;
	}

	public override bool internalDoOperation()
	{
		// Example: a shot at Time.time 10 keeps the beam visible until 10.2, and holding fire
		// keeps pushing that deadline forward.
		timeCheckOperation = Time.time + 0.2f;
		laserBeam_instance.startRender(true);
		Vector3 pos = getStartingPosition();
		laserBeam_instanceTransform.position = pos;
		laserBeam_instanceTransform.rotation = this.ctransform.rotation;

		// Scaled by deltaTime because it runs once per frame while held: 30 per second over a 0.02
		// s frame costs 0.6. Energy is then clamped at 0.
		this.energy -= (eneryConsumptionPerSecond * Time.deltaTime);
		if(energy < 0)
		{
			energy = 0;
		}

		// ray cast execution ------------------------------------------


		Collider c 			= null;
		ObjGameBase gb  	= null;

		// master point 
		Vector3 endPoint = getStartingPosition() + laserBeam_instanceTransform.forward * this.maxLen;

		// ray call
		RaycastHit hitInfo;
		bool res = VisibilityHelp.Raycast_ObjGameBase(out gb,  out c, out hitInfo, pos, endPoint, this.owner, ObjGameBase.BulletVisbilityLayerMask, true);

		// if sucessfull
		if(res == false)
		{
			this.laserBeam_instance.UpdateLength(false, new Vector3(0, 0, 0));
			return(true);
		}
		else
		{
			// The visible beam stops 0.2 units short of the hit point along its forward direction.
			this.laserBeam_instance.UpdateLength(true, hitInfo.point - this.laserBeam_instanceTransform.forward * 0.2f);

			// event raising to hitter part
			if(gb != null)
			{
				
				ColliderGameBase cgb = null;

				ColliderGameBase.cache.TryGetValue(c, out cgb);
				
				
				CollisionTiny cInfo = new CollisionTiny(hitInfo, endPoint - pos);
				cInfo.otherColliderGameBase = cgb;
				cInfo.otherObjGameBase = gb;
				// Because this is false, ObjGameBase.collisionWithBullet scales the damage by
				// Time.deltaTime, so damage is per second like the energy drain.
				cInfo.isOneShot = false;
				
				// simulo il thig come se fosse reale
				lasetBulletColliderGBase.OnCollisionEnter2(cInfo);
			}
		}


		// return here for debugging reason
		return(true);
	}

	public override string getAmmoInfo()
	{
		// Energy is truncated to a whole number for display.
		return("Energy: " + (int)energy);
	}
}
