using UnityEngine;
using System.Collections;

/// <summary>
/// Same pool and sweep as ScreenInfo2d, with its own static list and counter.
/// </summary>
public class ScreenInfo3d : MonoBehaviour
{
	public Transform info;
	
	
	static public TransfromList pool = new TransfromList();
	static public int usedTransform = 0;
	
	static public bool updated;
	
	static public ScreenInfo3d instance = null;
	
	
	/// <summary>
	/// Set by showMessage and cleared by a sweep; an entry is hidden on the first sweep that finds
	/// it false.
	/// </summary>
	public bool used = true;
	
	IEnumerator cleanData ()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			
			if (!updated)
				continue;
			
			updated = false;
			usedTransform = 0;
			
			foreach(Transform t in ScreenInfo3d.pool)
			{
				ScreenInfo3d c = (ScreenInfo3d)t.GetComponent(typeof(ScreenInfo3d));
				if (c.used)
				{
					c.used = false;
					continue;
				}
				
				else
				{
					t.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			StartCoroutine(cleanData());
		}
	}
	
	/// <summary>
	/// Shows the message.
	/// </summary>
	/// <returns>
	/// True if the message was shown, False if there is no instance to show it
	/// </returns>
	static public bool showMessage(Vector3 p, string s)
	{
		if (instance == null)
			return false;
		Transform t;
		
		// Reuse goes in list order from usedTransform, which each sweep resets to 0.
		if (usedTransform < pool.Count)
		{
			t = ScreenInfo3d.pool[usedTransform];
			usedTransform ++;
			
		}
		else
		{	
			// A created entry advances usedTransform as well, so a later call in the same frame
			// does not reuse an entry already handed out.
			t = (Transform) Instantiate(instance.info, p, Quaternion.identity);	
			ScreenInfo3d.pool.Add(t);
			usedTransform ++;
		}
		
		t.gameObject.SetActiveRecursively(true);
		
		t.position = p;
		t.parent = instance.transform;
		t.name = s;
		
		TextMesh tm = (TextMesh)t.GetComponent(typeof(TextMesh));
		tm.text = s;
		
		ScreenInfo3d si = (ScreenInfo3d)t.GetComponent(typeof(ScreenInfo3d));
		si.used = true;
		
		return true;
	}
	
	void OnWillRenderObject()
	{
		// Only pooled messages turn to face the camera.
		if (instance == this)
			return;
		
		transform.LookAt(Camera.main.transform.position, Camera.main.transform.up);
	}
	
	// Update is called once per frame
	void Update ()
	{
		updated = true;
	}
}
