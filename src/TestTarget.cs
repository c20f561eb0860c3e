/*
 * Each frame, predicts where a shot fired at shooterVelocity from this object meets a target
 * moving along its forward axis at targetVelocityInput, then draws debug lines to that point from
 * both shooter and target.
 */
using UnityEngine;

public class TestTarget : MonoBehaviour {
	
	public Transform target;
	public float shooterVelocity = 1;
	
	public float targetVelocityInput = 1;
	// Use this for initialization
	void Start () {
	}
	
	void Update () {
		
		Vector3 pointH = target.position;
		Vector3 displacementH = pointH - transform.position; 
		Vector3 targetVelocityH =target.forward * targetVelocityInput;
		
		
		// θ is the angle at the target, between its motion and the line back to the shooter.
		var targetMoveAngleH=  Vector3.Angle(targetVelocityH, -displacementH);
		var c=Mathf.Cos (Mathf.Deg2Rad*targetMoveAngleH);
		float a=displacementH.magnitude;
		float b=targetVelocityH.magnitude;
		float v=shooterVelocity;
		
		// The law of cosines for the meeting time t gives (v t)^2 = a^2 + (b t)^2 - 2ab t cos θ,
		// rearranged to (b^2-v^2)t^2 - 2abc t + a^2 = 0. Equal speeds reduce this to t = a/(2bc).
		float av = -2*a*b*c;
		
		float bv = b*b - v*v;
		
		float cv = a*a;
		
		float x, y;
		
		if( Mathf.Abs( bv ) < 0.0001f){
			if( Mathf.Abs( av ) < 0.0001f){
				return;
			}else{
				x=y= (-cv)/av;
			}
		}else{
			float sq = Mathf.Sqrt ( av*av - 4*bv*cv);
			float ts = 2*bv;
			x = (-av+sq)/ts;
			y = (-av-sq)/ts;
			
			
		}
		
		if( Mathf.Abs(x) < Mathf.Abs(y)){
		}else{
			float t = x; x = y; y = t;
		}
		if( Mathf.Abs( targetMoveAngleH)<90){
			pointH+=targetVelocityH*x;
			
		}else{
			pointH+=targetVelocityH*y;
		}
		
		Debug.DrawLine(transform.position, pointH, Color.red);
		Debug.DrawLine(target.position, pointH, Color.green);
		
	}
}
