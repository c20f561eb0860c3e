/*
 * Keeps a camera at a fixed offset in a target's local frame and, in one mode, also steers the
 * target's roll. Start places the camera at the offset and repeats that on the next two frames.
 * FixedUpdate then eases it toward that offset on every physics step. With pointToTarget off, the
 * camera copies the target's rotation. With it on, the camera's up turns gradually toward the
 * nearest world axis, and the target gets a small roll driven by the aircraft's yaw and the
 * camera's tilt.
 */
using UnityEngine;
using System.Collections;

public class AttachCamera : MonoBehaviour {
	public Transform target;
	public AirCraftController2 aircraft;
	/// <summary>
	/// Offset in the target's local space, so it turns and scales with the target.
	/// </summary>
	public Vector3 relativePosition;
	public bool pointToTarget;
	[HideInInspector]
	public Transform ctransform;
	public bool toDebug=false;
	/// <summary>
	/// Fraction of the remaining gap closed each FixedUpdate: at 0.7 a 10 unit gap shrinks to 3,
	/// then to 0.9.
	/// </summary>
	public float lerpCoeff=0.7f;
	
	// Use this for initialization
	IEnumerator Start () {
		ctransform=transform;
		ctransform.position=target.TransformPoint(this.relativePosition);
		// Overrides any aircraft set in the Inspector. pointToTarget mode reads it every step, so
		// the target must carry AirCraftController2 for that mode.
		this.aircraft=target.GetComponent<AirCraftController2>();
		yield return 0;
		ctransform.position=target.TransformPoint(this.relativePosition);
		yield return 0;
		ctransform.position=target.TransformPoint(this.relativePosition);
		
	}
	
	public void FixedUpdate() {
		if (target==null) return;
		//searching for a good position 
		Vector3[] positions=new Vector3[5];
		
		
		positions[0]=target.TransformPoint(this.relativePosition);
		
		Vector3 tp=target.position;
		// The four alternates sit 2 units above, below, right and left of the main offset point,
		// along the target's own axes.
		positions[1]=positions[0]+target.up * 2.0f;
		positions[2]=positions[0]-target.up * 2.0f;
		
		positions[3]=positions[0]+target.right * 2.0f;
		positions[4]=positions[0]-target.right * 2.0f;
		
		RaycastHit[] rhs=new RaycastHit[5];
		
		float maxDist=(positions[0]-tp).magnitude;
		
		Ray r=new Ray(tp, positions[0]-tp);
		// Each candidate is probed with a ray from the target's centre. Position 0 uses its own
		// length, and positions 1 to 4 all reuse the length to position 1.
		LineUtils.findMinLinearContactGlobalGlobalExcept(ref rhs[0], r, maxDist, -5);
		
		
		maxDist=(positions[1]-tp).magnitude;
		r=new Ray(tp, positions[1]-tp);
		LineUtils.findMinLinearContactGlobalGlobalExcept(ref rhs[1], r, maxDist, -5);
		
		r=new Ray(tp, positions[2]-tp);
		LineUtils.findMinLinearContactGlobalGlobalExcept(ref rhs[2], r, maxDist, -5);
		
		r=new Ray(tp, positions[3]-tp);
		LineUtils.findMinLinearContactGlobalGlobalExcept(ref rhs[3], r, maxDist, -5);
		
		r=new Ray(tp, positions[4]-tp);
		LineUtils.findMinLinearContactGlobalGlobalExcept(ref rhs[4], r, maxDist, -5);
		

		
		for (int i=0; i<5; i++) {
			if (toDebug) {
				Debug.DrawLine(tp, positions[i], Color.red);
				Utils.drawBound(positions[i],4, Color.green);
			}
		}
		//chose the point of visibility
		
		bool[] blocked=new bool[5];
		for (int i=0; i<5; i++) {
			// CheckSphere returns true on overlap; a blocked position is skipped below.
			blocked[i]=Physics.CheckSphere(positions[i], 2.0f, -3072);
		}
		
		
		int chosen=-1;
		Vector3 goodfinalpos=Vector3.zero;
		
		// Takes the first unblocked candidate whose probe distance is negative. If none has one,
		// chosen ends as the last unblocked index.
		for (int i=0; i<5; i++) {
			if (blocked[i]) continue;
				chosen=i;
				if (rhs[i].distance < 0)  {
					chosen=i;
					break;
				}
				
				
		}
		
		// When every sphere check overlapped, falls back to the first candidate with a negative
		// probe distance.
		if (chosen==-1) {
			for (int i=0; i<5; i++) {
				if (rhs[i].distance < 0) {
					chosen=i;
					break;
				}
			}
		
		}
		
		if (chosen==-1) {
			//best at the ring
			goodfinalpos=positions[0];
		} else {
			goodfinalpos= positions[chosen];
		}
		goodfinalpos=positions[0];
		// Moves lerpCoeff of the way from the current position to positions[0] on each step.
		this.ctransform.position=Vector3.Lerp(ctransform.position, goodfinalpos, lerpCoeff);
		
		if (!pointToTarget) {
				// In this mode the camera takes the target's orientation outright each step.
				ctransform.rotation=target.rotation;
		} else {
		
			Quaternion rot=Quaternion.FromToRotation(ctransform.forward, target.position + target.forward * 15.0f- ctransform.position);
			rot=rot*ctransform.rotation;
		
		Vector3 updir;
		float angleupY;
		
		// The next three blocks measure how far the camera's up vector is from each world axis,
		// using the axis sign that matches that component of up.
		if (ctransform.up.y < 0) {
			 angleupY=Vector3.Distance(ctransform.up, -Vector3.up);
		} else {
			 angleupY=Vector3.Distance(ctransform.up, Vector3.up);
			
		}
		
		
		float angleupX;
		
		if (ctransform.up.x < 0) {
			 angleupX=Vector3.Distance(ctransform.up, -Vector3.right);
		} else {
			 angleupX=Vector3.Distance(ctransform.up, Vector3.right);
			
		}
		
		float angleupZ;
		if (ctransform.up.z < 0) {
			 angleupZ=Vector3.Distance(ctransform.up, -Vector3.forward);
		} else {
			 angleupZ=Vector3.Distance(ctransform.up, Vector3.forward);
			
		}
		
		// updir becomes the signed world axis nearest the camera's up. Ties fall to the last
		// branch, so equal Y and X distances pick Z. Example: up (0.1, 0.9, 0.4) gives +Y.
		if (angleupY< angleupX && angleupY<angleupZ) {
				if (ctransform.up.y < 0) {
			 	updir=-Vector3.up;
				} else {
			 		updir=Vector3.up;
				}
			} else if (angleupX < angleupY && angleupX<angleupZ) {
			if (ctransform.up.x < 0) {
			 	updir=-Vector3.right;
				} else {
			 		updir=Vector3.right;
				}
			
			} else {
			if (ctransform.up.z < 0) {
			 	updir=-Vector3.forward;
				} else {
			 		updir=Vector3.forward;
				}
			
			}
		
		
		
		rot=Quaternion.LookRotation(target.forward,  updir);
		
		
		Quaternion rot2=Quaternion.LookRotation(target.forward, ctransform.up);
		
		Quaternion rot3=Quaternion.LookRotation(target.forward, updir);
		
		// Both rotations face the target's forward. Blending 10% from the current up toward updir,
		// then slerping the camera 10% toward that, makes the roll settle over many steps.
		rot=Quaternion.Slerp(rot2, rot3, 0.1f);
		
		this.ctransform.rotation=Quaternion.Slerp(this.ctransform.rotation,rot, 0.1f);
		
		// The camera's up in the target's frame, with its forward part removed, gives the lateral
		// tilt. Tilt toward local +x is made negative, so 10 degrees to the right gives -10.
		Vector3 laterals=target.InverseTransformDirection(ctransform.up);
		laterals.z=0;
		float angleUpLateral=Vector3.Angle(Vector3.up, laterals);
		if (laterals.x > 0) angleUpLateral=-angleUpLateral;
		
		Vector3 targetrot=aircraft.aircraftUpdateRotation.eulerAngles;
		// A left yaw comes back near 360 degrees; it is taken as the negative angle it is.
		if (targetrot.y > 180) targetrot.y-=360;
		// Yaw is scaled by angSpeed. A yaw of 350 becomes -10 and, with angSpeed 10, targetLRot is
		// 1, so 45 degrees of roll is requested before the tilt is added.
		float targetLRot=-targetrot.y/aircraft.angSpeed;
		
		
		
		Quaternion rotLateralMod=Quaternion.AngleAxis(targetLRot*45 + angleUpLateral, Vector3.forward);
		
		// The target itself is rolled about its forward axis by 5% of the combined angle each
		// step.
		target.rotation=target.rotation * (Quaternion.Slerp(Quaternion.identity, rotLateralMod, 0.05f));
		
		}
		
		
		
	}
	
	
	
	
}
