using UnityEngine;
using System.Collections;

// Attach this script as a parent to some game objects. The script will then combine the meshes at startup.
// This is useful as a performance optimization since it reduces the number of objects in the scene, so the
// rendering can be done faster.
//
// The children will be combined into a new GameObject which gets this script attached.
//
// You can also use this script as a performance filter if you know, that a lot of objects in the scene
// are using the same material. Then all meshes can be combined to reduce the number of draw calls, resulting
// in faster rendering.
//
// This version does wash out animations, so use it only for static objects.

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	/// This option has a far longer preprocessing time at startup but leads to better runtime performance.
	/// When combining meshes, index buffers transformed into the format that fits fastest for GPU rendering.
	public bool generateTriangleStrips = true;
	
	void Start () {
		Component[] filters  = GetComponentsInChildren(typeof(MeshFilter));
		// Each instance matrix is this object's world-to-local times the child's local-to-world,
		// so combined vertices land in this object's space.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		System.Collections.Hashtable materialToMesh = new System.Collections.Hashtable();
		
		// Combine by material index
		for (int i=0;i<filters.Length;i++)
		{
			MeshFilter filter  = (MeshFilter) filters[i];
			Renderer curRenderer = filters[i].renderer;		
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the mesh's submesh count reuse the last submesh; e.g. 3
					// materials and 2 submeshes give indices 0, 1, 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					// Groups instances by material; one combined mesh is built per material.
					ArrayList objects = (ArrayList)materialToMesh[ materials[m] ];
					if (objects != null) {
						objects.Add (instance);
					}
					else {					
						objects = new ArrayList ();
						objects.Add (instance);
						materialToMesh.Add ( materials[m], objects );
					}				
				}
				
				// Only renderers whose meshes were collected are hidden, so nothing is drawn
				// twice.
				curRenderer.enabled = false;
			}
		}
		
		foreach (System.Collections.DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
						gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");
				
				MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
				meshFilter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				// The renderer may have been disabled above, since GetComponentsInChildren
				// includes this object's own filter.
				renderer.enabled = true;
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else 
			{
				GameObject go = new GameObject("Combined mesh");
				// An identity local transform keeps vertices already in this object's space lined
				// up.
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
