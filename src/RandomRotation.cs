/*
 * Turns the object by a small rotation step every frame. The step eases from one random axis to
 * the next over each timeToWaitForNextChange interval, and then a fresh axis is picked.
 */
using UnityEngine;
using System;

public class RandomRotation : MonoBehaviour {
	public float speed;
	public float timeToWaitForNextChange;
	
	private Vector3 directionOfRotation;
	private Quaternion currentRotation;
	private Quaternion nextRotation;
	private float nextChangeTime;




	// Use this for initialization
	void Start () {
		this.directionOfRotation = UnityEngine.Random.insideUnitSphere;
		// The step angle is speed times the frame time when the step is built, so later frame
		// times do not change it.
		this.currentRotation = Quaternion.AngleAxis(this.speed * Time.deltaTime, this.directionOfRotation);

		this.directionOfRotation = UnityEngine.Random.insideUnitSphere;
		this.nextRotation = Quaternion.AngleAxis(this.speed * Time.deltaTime, this.directionOfRotation);

		this.nextChangeTime = Time.time + this.timeToWaitForNextChange;
	}
	
	// Update is called once per frame
	void Update () {
		// This is the fraction of the interval gone: with 4 s, one second in gives (4 - 3) / 4 =
		// 0.25.
		float timeBetweenOrientationChanges = timeToWaitForNextChange - (this.nextChangeTime - Time.time);
		timeBetweenOrientationChanges /= this.timeToWaitForNextChange;
		Quaternion toRotation = Quaternion.Slerp(this.currentRotation, this.nextRotation, timeBetweenOrientationChanges);
		transform.rotation = transform.rotation * toRotation;
		
		if (this.nextChangeTime < Time.time) {
			this.currentRotation = this.nextRotation;
			
			this.directionOfRotation = UnityEngine.Random.insideUnitSphere;
			this.nextRotation = Quaternion.AngleAxis(this.speed * Time.deltaTime, this.directionOfRotation);
		

			this.nextChangeTime = Time.time + this.timeToWaitForNextChange;
		}

	}
}
