using System.Collections.Generic;

using UnityEngine;

public class ObjGameBase : MonoBehaviour 
{

	public Transform ctransform;
	public Collider ccollider;
	public ColliderGameBase cgb;
	
	// indice di base utilizzato dai vari moduli per identificare la matrice di collision da utilizzare
	// se non zero il team è univoco ( attribuibilie ad un CellMatrixCollision )
	public int teamID;
	public ObjGameBaseType type;

	const int ObstacleLayer 	= 8;
	const int BaseObjLayer 		= 9;
	const int BulletLayer 		= 10;
	const int BulletContactOnlyLayer = 11; 	// serve quando voglio fare contatto su qualcosa ma non avere i danni
	const int TriggerLayer 		= 12;
	const int AmmoToIgnoreContact 			= 13;
	const int ObstacleLayerNoCBaseObj		= 14;

	/// <summary>
	/// Bit mask with only layer 8 (ObstacleLayer) set: 1 &lt;&lt; 8 = 256.
	/// </summary>
	public const int MainObstaclesOnlyLayerMask	= 256;
	/// <summary>
	/// Layers 9 and 11 (BaseObjLayer, BulletContactOnlyLayer): 512 + 2048 = 2560.
	/// </summary>
	public const int BaseObjectLayerMask		= 2560;
	/// <summary>
	/// Every layer except 10, 12 and 13 (bullets, triggers, AmmoToIgnoreContact): ~(1024 + 4096 +
	/// 8192) = -13313.
	/// </summary>
	public const int BulletVisbilityLayerMask	= -13313;

	// playera 
	public class TeamPlayers : Dictionary<ObjGameBase, bool>
	{
		
	}
	/// <summary>
	/// Ships grouped by teamID. The bool value is always true; only key presence counts.
	/// </summary>
	static public Dictionary<int, TeamPlayers> playersPerTeam = new Dictionary<int, TeamPlayers>();


	/// <summary>
	/// Teams 0 to 3 exist up front. Any other teamID is created on demand by addToTeamList.
	/// </summary>
	static ObjGameBase()
	{
		playersPerTeam[0] = new TeamPlayers();
		playersPerTeam[1] = new TeamPlayers();
		playersPerTeam[2] = new TeamPlayers();
		playersPerTeam[3] = new TeamPlayers();
	}

	// o maximum energy
	public float energy 							= 0;		// consente il calcolo della destruzione

	// event subscribe
	public delegate void NewCollisionEvent(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase bulletCollider);
	public delegate void NewObjectDistryed(ObjGameBase o);

	public event NewCollisionEvent bulletCollision 					= null;
	public event NewCollisionEvent missileCollision 				= null;
	public event NewCollisionEvent obstacleCollision 				= null;
	public event NewCollisionEvent shipCollision 					= null;
	public event NewObjectDistryed objectDestryed					= null;

	// null or particules
	public Transform destructionPrefabr						= null;

	// EXTERN UTILS FUNCTION ------------------------------------------------------------------------------

	static public ObjGameBase FindObjGameBaseOwner(Transform startFrom)
	{
		// Walks from startFrom up through its parents and returns the first ObjGameBase found.
		// Returns null if none is found or startFrom is null.
		ObjGameBase gbOwner = null;
		while(startFrom != null)
		{
		 	gbOwner = startFrom.GetComponent<ObjGameBase>();
			if(gbOwner != null)
			{
				return(gbOwner);
			}
			startFrom = startFrom.parent;
		}
		return(gbOwner);
	}

	// MAIN SCRIPT FUNCTION ------------------------------------------------------------------------------
	public void Awake()
	{
		// Unassigned cached references fall back to this object's own components.
		if(ctransform == null)
		{
			this.ctransform = this.transform;
		}

		if(ccollider == null)
		{
			this.ccollider = this.collider;
		}

		if(cgb == null)
		{
			this.cgb = this.GetComponentInChildren<ColliderGameBase>();
		}
	}


	/// <summary>
	/// Dictionary.Add throws if this object is already in its team, so call this once per
	/// registration.
	/// </summary>
	public void addToTeamList()
	{
		TeamPlayers team = null;
		if(playersPerTeam.TryGetValue(this.teamID, out team) == false)
		{
			team = new TeamPlayers();
			playersPerTeam.Add(this.teamID, team);
		}
		team.Add(this, true);
	}
	
	/// <summary>
	/// Throws if teamID has no entry, for example when teamID changed after registration.
	/// </summary>
	public void removeFromTeamList()
	{
		playersPerTeam[this.teamID].Remove(this);
	}
	
	public Collider[] otherCollider = new Collider[0];

	/// <summary>
	/// An object whose energy starts at zero or below is destroyed in its first Start, before it
	/// joins a team; one that DeactivationUtils disabled there does not join it.
	/// </summary>
	public virtual void Start () {
	
		// se per caso ha nasciso gya distrutto
		this.checkDestuction(new CollisionTiny(0), DestructionType.doneDamage);

		if(type == ObjGameBaseType.ship && this.enabled)
		{
			addToTeamList();
		}
	}

	/// <summary>
	/// Also called by destroyAction on deactivation, so a deactivated ship leaves its team list
	/// without being destroyed.
	/// </summary>
	public virtual void OnDestroy()
	{
		if(type == ObjGameBaseType.ship)
		{
			removeFromTeamList();
		}
	}
	
	public void Update ()
	{

	}


	/// <summary>
	/// Without DeactivationUtils the GameObject is destroyed. Otherwise it is only disabled, and
	/// only if it is still enabled, so repeat calls do nothing.
	/// </summary>
	public virtual void destroyAction(CollisionTiny collisioneInfo, DestructionType dt)
	{
		DeactivationUtils def = this.GetComponent<DeactivationUtils>();
		
		if(def == null)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		else
		{
			if(def.isEnabled == true)
			{
				def.disableObject(this.ctransform);
				
				this.OnDestroy();
			}
		}
		
	}

	public void broadcastDestroyEvent()
	{
		if(objectDestryed != null)
		{
			objectDestryed(this);
			return;
		}

	}

	// completamente virtuale
	public virtual bool checkDestuction(CollisionTiny collisioneInfo, DestructionType dt)
	{
		// Destruction happens only at energy zero or below. Positive energy returns false and
		// nothing else happens.
		if(this.energy > 0)
			return false;

		// Uses the object's own destruction prefab, or the shared normal explosion when none is
		// set.
		Transform effect = (this.destructionPrefabr == null ? GameFacility.c.normaleExplosion : this.destructionPrefabr);
		
		// analysis of what to do
		switch(dt)
		{
		case DestructionType.noDamage:
			// no feedback
			break;
			
		default:
			Transform newExplosion = null;
			// An empty collision has no normal, so the effect uses the object's own rotation.
			// Otherwise it faces the hit normal.
			if(collisioneInfo.empty)
			{
				newExplosion = (Transform)UnityEngine.Object.Instantiate(effect,
				                                                   			ctransform.position, ctransform.rotation);
			}
			else
			{
				newExplosion = (Transform)Instantiate(effect, ctransform.position, Quaternion.FromToRotation(Vector3.up, collisioneInfo.normal));
			}
			if(newExplosion != null)
			{
				DestructionPrefabr dp = newExplosion.GetComponentInChildren<DestructionPrefabr>();
				if(dp != null)
				{
					dp.setData(this.transform);
				}
			}
			break;
		}
		
		this.destroyAction(collisioneInfo, dt);

		return true;

	}

	/// <summary>
	/// Energy -1 makes checkDestuction always pass its energy test.
	/// </summary>
	public bool forceDestruction(CollisionTiny collisioneInfo, DestructionType dt)
	{
		// forzo energia minima
		this.energy = -1;
		return this.checkDestuction(collisioneInfo, dt);
	}

	public bool forceDestruction(DestructionType dt)
	{
		return(this.forceDestruction(new CollisionTiny(), dt));
	}

	// collisioni possibili
	public virtual void collisionWithObstacle(CollisionTiny cInfo, ColliderGameBase myCollider,ColliderGameBase obstcleCollider)
	{
		if(obstacleCollision != null)
		{
			obstacleCollision(cInfo, myCollider, obstcleCollider);
		}

		// Without an obstacle collider, my own collisionDestructPower is the damage. With one,
		// each side loses exactly 1 energy, the obstacle only if it has an owner.
		if(obstcleCollider == null)
		{
			this.energy -= myCollider.collisionDestructPower;
		}
		else
		{
			this.energy -= 1f;
			if(obstcleCollider.gBase != null)
				obstcleCollider.gBase.energy -= 1f;
		}

		// if the other one as a GOD ;)
		this.checkDestuction(cInfo, DestructionType.normal);

		if(obstcleCollider != null && obstcleCollider.gBase != null)
		{
			obstcleCollider.gBase.checkDestuction(cInfo, DestructionType.normal);
		}

		if(this.type == ObjGameBaseType.ship)
		{
			UnityEngine.Object.Instantiate(GameFacility.c.contactSparcle);
		}
	}

	public virtual void collisionWithShip(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase shipCollider)
	{
		if(shipCollision != null)
		{
			shipCollision(cInfo, myCollider, shipCollider);
		}
	}

	public virtual void collisionWithBullet(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase bulletCollider)
	{
		// signal telling that a bullet is colliding me
		if(bulletCollision != null)
		{
			bulletCollision(cInfo, myCollider, bulletCollider);
		}

		// temp hack
		if(cInfo.rigidbody != null)
		{
			// Direct cast: a gBase that is not a BulletGeneral throws here instead of giving null.
			BulletGeneral bullet = (BulletGeneral)bulletCollider.gBase;
			if(bullet != null)
			{
				cInfo.rigidbody.AddForceAtPosition(cInfo.direction.normalized * bullet.pushPower, cInfo.point, ForceMode.Impulse);
			}
		}

		// Strictly greater resistance blocks the hit. Equal resistance still takes damage.
		if(myCollider.resistence > bulletCollider.resistence)
		{
			// i'm more resistent than the colliding part,
			// no damage to me, no damage to the colliding part 
			if(bulletCollider.gBase != null)
			{
				bulletCollider.gBase.forceDestruction(cInfo, DestructionType.noDamage);
			}
			return;
		}

		// LEVEL 2 VERY SIGNIFICANT

		float multi = 1;
		// Continuous hits such as the laser scale damage by frame time. Example: power 50,
		// multiplier 1, deltaTime 0.02 gives 1 energy per frame.
		if(cInfo.isOneShot == false)
			multi = Time.deltaTime;

		// otherwise colliing part is more resitent than me
		// I suffer the bullet damege
		this.energy -= ( bulletCollider.destructivePower * myCollider.damageMultiplier * multi);

		// other part is colliding so do not need to consider it any more
		if(bulletCollider.collider != null)
		{
			// Turning the bullet collider into a trigger stops further physical contacts from this
			// bullet.
			bulletCollider.collider.isTrigger = true;
		}

		// check my survivability or self destruction
		this.checkDestuction(cInfo, DestructionType.normal);

		if(bulletCollider.gBase != null)
		{
			// i'll count must: not looked at my resistence
			bulletCollider.gBase.forceDestruction(cInfo, DestructionType.doneDamage);
		}
		// LEVEL 2 VERY SIGNIFICANT END
	}

	public virtual void collisionWithMissile(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase missileCollider)
	{
		// The missile is dereferenced before any null check, so missileCollider.gBase must be a
		// MissileGeneral.
		MissileGeneral missile = (MissileGeneral)missileCollider.gBase;
		// A missile never affects the object it was told to avoid, typically its launcher.
		if(this == missile.objToAvoidContact)
		{
			return;
		}


		if(missileCollision != null)
		{
			missileCollision(cInfo, myCollider, missileCollider);
		}

		// temp hack
		if(cInfo.rigidbody != null)
		{
			if(missile != null)
			{
				cInfo.rigidbody.AddForceAtPosition(cInfo.direction.normalized * missile.pushPower, cInfo.point, ForceMode.Impulse);
			}
		}

		if(myCollider.resistence > missileCollider.resistence)
		{
			// i'm more resistent than the colliding part,
			// no damage to me, no damage to the colliding part 
			missileCollider.gBase.forceDestruction(cInfo, DestructionType.noDamage);
			return;
		}

		// otherwise colliing part is more resitent than me
		// I suffer the bullet damege
		print("collisione with missile " + this.transform);
		this.energy -= ( missileCollider.destructivePower );

		
		// other part is colliding so do not need to consider it any more
		if(missileCollider.collider != null)
		{
			missileCollider.collider.isTrigger = true;
		}
		
		// check my survivability or self destruction
		this.checkDestuction(cInfo, DestructionType.normal);

		missileCollider.gBase.forceDestruction(cInfo, DestructionType.doneDamage);
	}


	public virtual void collisionWithExplosion(ColliderGameBase myCollider, ColliderGameBase explosionCollider)
	{
		// Explosions only damage. The push force is applied by ShockWave itself.
		if(myCollider.resistence > explosionCollider.resistence)
		{
			// i'm more resistent than the colliding part,
			// no damage to me, no damage to the colliding part 
			return;
		}
		
		// otherwise colliing part is more resitent than me
		// I suffer the bullet damege
		this.energy -= ( explosionCollider.destructivePower);

		// CollisionTiny(0) is the empty form, so the effect uses the object's own rotation.
		this.checkDestuction(new CollisionTiny(0), DestructionType.normal);
	}
}
