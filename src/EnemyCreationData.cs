/*
 * One step of a level script: a message with a batch of objects and a wait, or an IEnumerable to
 * run through, or a callback to call once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class EnemyCreationData  {
	public delegate void SpotOperation();
	public string message;
	public ObjectToCreateData toCreate;
	
	public int quantity;
	public int timeToWait;
	public IEnumerable op;
	public SpotOperation opSpot;

	public EnemyCreationData() {
	}

	public EnemyCreationData(string message, ObjectToCreateType obj, int quantity, int timeToWait) {
		this.message=message;
		toCreate.obj=obj;
		this.quantity=quantity;
		this.timeToWait=timeToWait;
	}
}
