/*
 * Raises an audio source's pitch with a rigidbody's speed, finding either reference on this object
 * or its children when unset.
 */
using UnityEngine;

public class SpeedSound : MonoBehaviour {
	public AudioSource audio;
	public float maxSpeed;
	public Rigidbody crigidbody;
	
	void Start () {
		if(audio == null){
			audio = GetComponent<AudioSource>();
		}
		
		if(crigidbody == null){
			crigidbody = GetComponentInChildren<Rigidbody>();
		}
	}
	
	void Update () {
		if(!BaseController.c.soundActive)return;
		float speedFraction = Mathf.Abs(crigidbody.velocity.magnitude / maxSpeed);
		speedFraction = Mathf.Clamp(speedFraction, 0, 1);
		
		// Pitch spans 0.5 to 3; at half maxSpeed it is 1.75.
		audio.pitch = 0.5f + speedFraction * 2.5f;
	}
}
