using UnityEngine;
/// <summary>
/// Mine controller.
/// </summary>
public class MineController : MonoBehaviour , TargetMachineI{
	
	/// <summary>
	/// The explosion.
	/// </summary>
	public Transform explosion;
	
	#region TargetMachineI implementation
	
	/// <summary>
	/// The _target.
	/// </summary>
	public ObjGameBase _target;
	/// <summary>
	/// Gets or sets the target.
	/// </summary>
	/// <value>
	/// The target.
	/// </value>
	public virtual ObjGameBase target {
		get {
			return _target;
			}
		// Any non-null target detonates the mine; assigning null only clears it.
		set {
			_target = value;
			if ( value != null) {
				// explode
				 Instantiate(explosion, transform.position, explosion.rotation);
				// With a parent the whole parent object is destroyed, not just this mine.
				if ( transform.parent != null) {
					Destroy(transform.parent.gameObject);				
				}
				else {
					Destroy(gameObject);
				}
			}
				}
	}
	#endregion
	
	
}
