using UnityEngine;
using System.Collections;

/// <summary>
/// Pools TextMesh messages under one instance; each frame with an Update, entries not reused since
/// the last sweep are deactivated and reuse starts again from index 0.
/// </summary>
public class ScreenInfo2d : MonoBehaviour
{
	public Transform info;
	
	
	static public TransfromList pool = new TransfromList();
	static public int usedTransform = 0;
	
	static public bool updated;
	
	static public ScreenInfo2d instance = null;
	
	
	public bool used = true;
	
	IEnumerator cleanData ()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			
			// updated is set by any instance's Update, so sweeps happen only on frames where such
			// an instance was active.
			if (!updated)
				continue;
			
			updated = false;
			usedTransform = 0;
			
			foreach(Transform t in ScreenInfo2d.pool)
			{
				ScreenInfo2d c = (ScreenInfo2d)t.GetComponent(typeof(ScreenInfo2d));
				// used is cleared rather than the entry hidden, so a message stays for one extra
				// sweep after its last showMessage.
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
		// The first instance to wake owns the pool and runs the sweep; later ones are pooled
		// messages.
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
		
		// Reuses pooled entries in order before creating new ones.
		if (usedTransform < pool.Count)
		{
			t = ScreenInfo2d.pool[usedTransform];
			usedTransform ++;
			
		}
		else
		{	
			// A newly created entry is counted as used too, so the next call in the same frame
			// does not hand it out again.
			t = (Transform) Instantiate(instance.info, p, Quaternion.identity);	
			ScreenInfo2d.pool.Add(t);
			usedTransform ++;
		}
		
		t.gameObject.SetActiveRecursively(true);
		
		t.position = p;
		t.parent = instance.transform;
		t.name = s;
		
		TextMesh tm = (TextMesh)t.GetComponent(typeof(TextMesh));
		tm.text = s;
		
		ScreenInfo2d si = (ScreenInfo2d)t.GetComponent(typeof(ScreenInfo2d));
		si.used = true;
		
		return true;
	}
	
	void OnWillRenderObject()
	{
		// The owner is not a billboard; only the pooled messages face the camera.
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

public class TransfromList : System.Collections.Generic.List<Transform>
{
	
}
