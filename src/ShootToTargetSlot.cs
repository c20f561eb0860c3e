/*
 * Makes a weapon slot fire bursts at its target from a coroutine started in Start. checkShoot
 * gates each burst on range, aim angle and, if checkVisibility is set, a clear line to the target;
 * close targets also get forceHit. shotControl stops and aims the movement controller if one is
 * set, then spawns projectiles with optional random spread and recoil and hands them the target.
 * On forceHit it injects a synthetic contact so the hit lands at once, then resumes movement and
 * waits timeToWaitForNextShootLong.
 */
using UnityEngine;
using System.Collections;

public class ShootToTargetSlot: WeaponTargetMachine_base {
	public bool checkVisibility=true;
	public bool toDebug;
	public bool raffica=false;

	public float visDisplacementZStart=2f;
	public float visDisplacementZEnd=0.5f;

	public Transform refObjToCheckVisibility;
	public float randomStartAngle;
	public bool hitTargetWhenNear=true;
	public float nearDistanceValue=3f;

	public float angleTollerance=6f;
	public float maxDistance=15;
	public MovementControllerBase movementController;


	public event ControlMovemntFeedback controlMovemntFeedback;
	public Transform projectile;
	public SwitchMachine shotEffect;
	
	public ObjGameBase owner;
	public int maxNumberOfShots=3;

	public float timeToWaitForNextShootLong=3;
	public float timeToWaitForNextShootShort=2;

	public Rigidbody launchFeedback;public float launchFeedbakForce;

	public override void Start () {
		base.Start();
		if (refObjToCheckVisibility==null) refObjToCheckVisibility=this.transform;
		StartCoroutine("shotControl");
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	/// <summary>
	/// Both outputs start false, and toShot becomes true only after every gate passes. forceHit can
	/// already be true when a failed raycast returns with toShot still false.
	/// </summary>
	public void checkShoot(out bool toShot,out bool forceHit) {
		toShot=false;
		forceHit=false;
		if (target==null) return;
			Vector3 dist=refObjToCheckVisibility.position - target.ctransform.position;
			float distance=dist.magnitude;
			if (distance>maxDistance) 	   return;
			if (target.ccollider==null)   return;

			Vector3 pointToShot=target.ccollider.bounds.center;  
			if (!hitTargetWhenNear) {
				if (!VisibilityHelp.angleOk(refObjToCheckVisibility,pointToShot,angleTollerance)) 			return ;
			} else {
				// Example: with nearDistanceValue 3 and maxDistance 15, a target 10 away needs
				// only the angle test, while one 2 away also gets forceHit.
				if (distance>nearDistanceValue) 
				{
					if (!VisibilityHelp.angleOk(refObjToCheckVisibility,pointToShot,angleTollerance,toDebug)) 		return ;
				} else {
					if (!VisibilityHelp.angleOk(refObjToCheckVisibility,pointToShot,angleTollerance))  return;
					forceHit=true;
				}
			}

			Collider c; ObjGameBase o;
			if (checkVisibility) {
				if (!VisibilityHelp.Raycast_ObjGameBase(out c,out o,target.ctransform.position,refObjToCheckVisibility.position,owner,target,ObjGameBase.BulletVisbilityLayerMask,toDebug)) 	 return;
			}

		toShot=true;
	}
	IEnumerator shotControl() {
		while (true) {
			if (toDebug) print(enabled);
			yield return 0;
			// A disabled component keeps the coroutine alive but checks nothing, yielding one
			// frame per pass until it is re-enabled.
			if (!enabled) continue;
			bool toShot;bool forceHit;
			checkShoot(out toShot,out forceHit);
			if (!toShot) continue;

			// Example: Random.value 0.5 with maxNumberOfShots 3 gives (int)1.5+1, which is 2
			// shots.
			int numberOfShots=(int)(Random.value*(float)maxNumberOfShots)+1;

			if (movementController!=null) {
			movementController.controlMovement(MovementControllerOperation.stopMoving);
			movementController.controlMovement(MovementControllerOperation.startAiming);
			yield return new WaitForSeconds(1);
			}


			for (int i=0; i<numberOfShots; i++) {


			if (controlMovemntFeedback!=null) controlMovemntFeedback(MovementControllerOperation.startShooting,0f);
			if (projectile!=null) {

			Quaternion q=refObjToCheckVisibility.rotation;
				if (randomStartAngle>0) {
					// Example: 30 degrees gives edge 0.5, so the direction's x and y each range
					// over ±0.5 against z 1 before it turns the base rotation.
					float edge=Mathf.Sin(randomStartAngle*Mathf.Deg2Rad);
					Vector3 direction=new Vector3(Random.Range(-edge,edge),Random.Range(-edge,edge),1f);
					Quaternion randomQ=Quaternion.FromToRotation(Vector3.forward,direction);
					q*=randomQ;
				}

			// Spawned 0.4 units ahead of the reference point along its forward axis.
			Transform proj= (Transform)Instantiate(projectile,refObjToCheckVisibility.position+refObjToCheckVisibility.forward*0.4f,q);

				if (launchFeedback!=null) {
					// Recoil impulse pointing back along the shot direction, applied at the
					// reference position.
					launchFeedback.AddForceAtPosition(q*new Vector3(0,0,-launchFeedbakForce),refObjToCheckVisibility.position,ForceMode.Impulse);
				}

				BulletGeneral b=proj.GetComponent<BulletGeneral>();
				proj.rigidbody.velocity=refObjToCheckVisibility.forward*b.speed;


				if (shotEffect!=null) shotEffect.doOperation();

				TargetMachine[] tms=proj.GetComponentsInChildren<TargetMachine>();
				// Every TargetMachine in the projectile is given this slot's target.
				foreach(TargetMachineI htm in tms) htm.target=target;

				// The projectile's collider receives a contact built from its spawn position
				// toward the target's registered collider, so the hit is dispatched without the
				// projectile flying there.
				if (forceHit) {
					ColliderGameBase missileCollider=proj.GetComponent<ColliderGameBase>();
					ColliderGameBase otherCollider; 
					if (ColliderGameBase.cache.TryGetValue(target.ccollider,out otherCollider)) {
						CollisionTiny tinyHit=new CollisionTiny(proj.position,otherCollider);
						missileCollider.OnCollisionEnter2(tinyHit);
					}
				}
			}

			yield return new WaitForSeconds(timeToWaitForNextShootShort);
			if (target==null) break;
			// With raffica set, toShot keeps its earlier true value, so the burst continues
			// without a re-check.
			if (!raffica) checkShoot(out toShot,out forceHit);
			if (!toShot) break;
			
			}


			if (movementController!=null) {
				yield return new WaitForSeconds(0.5f); 
				movementController.controlMovement(MovementControllerOperation.stopAiming);
				movementController.controlMovement(MovementControllerOperation.startMoving);
			}

			yield return new WaitForSeconds(timeToWaitForNextShootLong);
		}
	}

}
