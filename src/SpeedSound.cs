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
		// Speed as a fraction of maxSpeed, clamped to 0..1, so pitch runs from 0.5 at rest to 3 at
		// or above maxSpeed.
		float a = Mathf.Abs(crigidbody.velocity.magnitude / maxSpeed);
		a = Mathf.Clamp(a, 0, 1);
		
		audio.pitch = 0.5f + a * 2.5f;
	}
}
