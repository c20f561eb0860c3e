/*
 * Fires bullets from a prefab, pacing shots with a cooldown and managing a clip plus a reserve.
 * canOperate checks timing, ammo and target needs, reloading an empty clip on the way.
 * internalDoOperation spawns the bullet, passes it the target and spends a round. A negative
 * currentAmmo means unlimited shots, and a negative remainingAmmo means an endless reserve.
 */
using UnityEngine;

public class WeaponWithBullet : WeaponBasStartPosition{
	
	private Rigidbody rOwner;
	
	public bool singleShot=false;
	public Transform _bullet;
	public float timeBeforeNextShoot;
	public int currentAmmo;
	public int remainingAmmo;
	public int clipSize;
	public float timeToReload;
	
	public BulletGeneral bulletGeneralObj;
	
	[HideInInspector]
	public float nextShootTime;
		
	public WeaponCustomization weaponCustomization=null;
	
	public override Transform bullet{
		get{
			return _bullet;
		}
		set{
			_bullet=value;
			// Keeps the cached bullet component in step with the new prefab.
			bulletGeneralObj=value.GetComponentInChildren<BulletGeneral>();
		}
	}
	
	public override BulletGeneral bulletGeneral{
		get {return bulletGeneralObj;}
		set { }
	}
	
	public void customizeWeapon(WeaponCustomization wc){
		timeBeforeNextShoot+=wc.w_increaseTimeBeforeNextShot;
		timeToReload+=wc.w_increaseTimeToReload;
	}
	
	/// <summary>
	/// For example, clipSize 10 with 4 in reserve loads 4 and leaves 0; with 25 in reserve it loads
	/// 10 and leaves 15.
	/// </summary>
	private void doReload(){
		if(currentAmmo<0){
			return;
		}
		if(remainingAmmo<0){
			currentAmmo=clipSize;
		}
		else if(remainingAmmo<clipSize){
			currentAmmo=remainingAmmo;
			remainingAmmo-=currentAmmo;
		}
		else{
			currentAmmo=clipSize;
			remainingAmmo-=clipSize;
		}
	}
	
	/// <summary>
	/// A negative reserve counts as endless, so only exactly 0 blocks reloading.
	/// </summary>
	public bool canReload(){
		if(remainingAmmo==0){
			return false;
		}
		return true;
	}
	
	public override void Start(){
		ctransform=transform;
		base.Start();
		if(owner!=null){
			rOwner=owner.gameObject.GetComponentInChildren<Rigidbody>();
		}
		if(_bullet != null){
			bulletGeneralObj=_bullet.GetComponent<BulletGeneral>();
			if(bulletGeneralObj==null){
				bulletGeneralObj=_bullet.GetComponent<MissileGeneral>();
			}
		}
		else{
			print("Bullet null");
		}
		if(weaponCustomization==null){
			weaponCustomization=GetComponent<WeaponCustomization>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override bool canOperate(){
		if(Time.time<nextShootTime){
			// In single-shot mode each early request pushes the next allowed shot back by a full
			// cooldown.
			if(singleShot){
				nextShootTime=Time.time+timeBeforeNextShoot;
			}
			return false;
		}
		if (currentAmmo==0){
			doReload();
		}
		if(currentAmmo==0){
			return false;
		}
		if(ogbTarget==null){
			if(targetMode==TargetMode.NeedTaget || targetMode==TargetMode.NeedLockedTarget){
				return false;
			}
		}
		else{
			if(targetMode==TargetMode.NeedLockedTarget){
				if(!targetLocked){
					return false;
				}
			}
		}
		return true;
	}
	
	public override void reload(int quantity){
			remainingAmmo+=quantity;
	}
	
	public override bool internalDoOperation(){
			Transform t=(Transform)Instantiate(bullet,getStartingPosition(),ctransform.rotation);
			BulletGeneral bg=t.GetComponent<BulletGeneral>();
			Vector3 shootSpeed=Vector3.zero;
			// The bullet's speed follows the owner's direction of travel; with no owner rigidbody
			// it starts at zero.
			if(rOwner!=null){
				if(weaponCustomization==null){
					shootSpeed=rOwner.velocity.normalized*bg.speed;
				}
				else{
					shootSpeed+=rOwner.velocity.normalized*(bg.speed+weaponCustomization.b_increaseSpeed);
				}
			}
			bg.setInitialData(shootSpeed,ogbTarget,owner,rOwner,weaponCustomization);
			MonoBehaviour [] mbs=bg.GetComponentsInChildren<MonoBehaviour>();
			foreach(MonoBehaviour mb in mbs){
				// Every target-seeking component on the bullet gets this weapon's target.
				if(!(mb is TargetMachineI)){
					continue;
				}
				TargetMachineI tm=mb as TargetMachineI;
				tm.target=target;
			}
			nextShootTime=Time.time+timeBeforeNextShoot;
			if(currentAmmo<0){
				return true;
			}
			currentAmmo-=1;
			// Emptying the clip applies the reload delay instead of the shot cooldown.
			if(currentAmmo==0){
				nextShootTime=Time.time+timeToReload;
			}

			return true;
	}
	
    public override string getAmmoInfo(){
		if(currentAmmo==-1){
			return "unlimited";
		}
		string info = "" + currentAmmo;
		if(remainingAmmo < 0){
			return info;
		}
		info+="/"+remainingAmmo;
		return info;
	}
}
