/*
 * Keeps a rigidbody in step across the network through the object's NetworkView. The owner writes
 * position, rotation and velocity on each serialization. Receivers store these values and set
 * doAllign. Each received packet eases rotation and velocity 10% toward the sent values.
 * FixedUpdate eases position 10% per step toward the received position, extrapolated by velocity
 * times the time since the packet arrived.
 */
using UnityEngine;

public class NetworkAllignPos : MonoBehaviour
{

	[HideInInspector]
	public float readTime;

	[HideInInspector]
	public bool doAllign;

	[HideInInspector]
	public Quaternion q = Quaternion.identity;

	[HideInInspector]
	public Vector3 position = Vector3.zero,
	velocity = Vector3.zero;

	public Transform ctransform;
	public Rigidbody crigidbody;

	// Use this for initialization
	void Start()
	{
		// Makes this component's OnSerializeNetworkView the one the NetworkView calls.
		networkView.observed = this;
		ctransform = transform;
		crigidbody = rigidbody;
	}

	// Update is called once per frame
	void FixedUpdate()
	{
		if (doAllign) {
			ctransform.position = Vector3.Lerp(ctransform.position, position + (Time.time - readTime) * velocity, 0.1f);
		}

	}

	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting) {
			position = ctransform.position;
			q = ctransform.rotation;
			velocity = crigidbody.velocity;

			stream.Serialize(ref position);
			stream.Serialize(ref q);
			stream.Serialize(ref velocity);
		} else {
			doAllign = true;
			readTime = Time.time;		
			// The read order must match the write order: position, rotation, velocity.
			stream.Serialize(ref position);
			stream.Serialize(ref q);
			stream.Serialize(ref velocity);			
			ctransform.rotation = Quaternion.Slerp(ctransform.rotation, q, 0.1f);
			crigidbody.velocity = Vector3.Lerp(crigidbody.velocity, velocity, 0.1f);
		}
	}
}
