/*
 * Pickup that, when its target is set, destroys itself, plays a sound and either adds
 * ammountToReload energy or reloads the matching weapon.
 */
using UnityEngine;

public class Recharge : TargetMachine {
	public	WeaponBase	weaponToReload;
	public int			ammountToReload;

	public override ObjGameBase target {
		get { return base.target; }
		set { 
			base.target = value;
			Destroy(gameObject);

			BaseController.doSound(BaseController.c.soundOperation3);

			if(weaponToReload == null) {
				target.GetComponentInChildren<ObjGameBase>().energy += ammountToReload;
				InPlayMovingUpInfo.showMovingUpInfoLocal("More energy");

				return;
			}

			WeaponHolder wh = target.GetComponentInChildren<WeaponHolder>();

			// Only the first weapon with a matching name is reloaded. An inactive one is switched
			// on, and slot index i maps to key i+1, so slot 0 asks for key 1.
			for(int i=0; i<wh.weapons.Length; i++) {
				WeaponBase w = wh.weapons[i];
				if(w == null)
					continue;

				if(w.weaponeName != weaponToReload.weaponeName)
					continue;

				w.reload(ammountToReload);
				if(!w.isActive) {
					InPlayMovingUpInfo.showMovingUpInfoLocal(
						w.weaponeName + " now active"
					);
					InPlayMovingUpInfo.showMovingUpInfoDelayed(
						"Press " + (i+1) + " to active", false, 1
					);
					w.isActive = true;
				}
				else {
					InPlayMovingUpInfo.showMovingUpInfoLocal("Ammo for " + w.weaponeName);
				}
				break;
			}
		}
	}

}
