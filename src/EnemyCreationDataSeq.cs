/*
 * Builds each level as an ordered list of EnemyCreationData steps through chained add overloads,
 * then runs the levels as coroutines. standardLevelsExecution starts executeLevelSequence for the
 * current level and polls the static levelCompleted and levelFailed flags, which only that
 * sequence sets. On completion it moves to the next level, wrapping round; on failure it starts
 * endOfGame. A level fails as soon as team 0 has no players, and completes after its last step
 * once team 1 is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyCreationDataSeq  {
	public string levelName;
	public int levelSeq;

	/// <summary>
	/// Static, so one pair of flags tracks whichever level sequence is running.
	/// </summary>
	static bool levelCompleted=false;
	static bool levelFailed=false;
	public List<EnemyCreationData> seq=new List<EnemyCreationData>();
	public EnemyCreationDataSeq(int levelSeqV, string levelNameV) {
		levelSeq=levelSeqV; levelName=levelNameV;
	}
	static public int currentLevel=0;

	/// <summary>
	/// Each add appends one step and returns this, so the calls chain.
	/// </summary>
	public EnemyCreationDataSeq add(string m, ObjectToCreateType o,int q,int t) {
		EnemyCreationData ne=new EnemyCreationData();
		ne.message=m;ne.toCreate.obj=o;ne.quantity=q;ne.timeToWait=t;
		seq.Add(ne);
		return this;
	}
	public EnemyCreationDataSeq add(string m, ObjectToCreateData o,int q,int t) {
		EnemyCreationData ne=new EnemyCreationData();
		ne.message=m;ne.toCreate=o;ne.quantity=q;ne.timeToWait=t;
		seq.Add(ne);
		return this;
	}
	public EnemyCreationDataSeq add(string m,int t) {
		return add(m,ObjectToCreateType.NoEnemy,0,t);
	}
	/// <summary>
	/// A message-only step that spawns nothing and then waits 20 seconds.
	/// </summary>
	public EnemyCreationDataSeq add(string m) {
		return add(m,20);
	}
	/// <summary>
	/// One object with its message, and no wait after it.
	/// </summary>
	public EnemyCreationDataSeq add(string m, ObjectToCreateType o) {
		return add(m,o,1,0);
	}
	/// <summary>
	/// One object with its message, then a wait of t seconds (level 7 opens with a 2 s pause).
	/// </summary>
	public EnemyCreationDataSeq add(string m, ObjectToCreateType o,int t) {
		return add(m,o,1,t);
	}
	public EnemyCreationDataSeq add(EnemyCreationData data) {
		seq.Add(data);
		return this;
	}
	public EnemyCreationDataSeq add(ObjectToCreateData o,int q,int t) {
		return add(string.Empty,o,q,t);
	}
	public EnemyCreationDataSeq add(ObjectToCreateType o,int q,int t) {
		return add(string.Empty,o,q,t);
	}

	public EnemyCreationDataSeq add(EnemyCreationData.SpotOperation op) {
		EnemyCreationData ne=new EnemyCreationData();
		ne.opSpot=op;
		seq.Add(ne);
		return this;
	}
	public EnemyCreationDataSeq add(IEnumerable op) {
		EnemyCreationData ne=new EnemyCreationData();
		ne.op=op;
		seq.Add(ne);
		return this;
	}
	public delegate void CreateElement(EnemyCreationData data);
	static IEnumerator executeLevelSequence(EnemyCreationDataSeq level,CreateElement createFunction) {
		WaitFor w=new WaitFor(); 
		ObjGameBase.TeamPlayers enemies=ObjGameBase.playersPerTeam[1];
		ObjGameBase.TeamPlayers friends=ObjGameBase.playersPerTeam[0];	

		// Reset before the first yield, so both flags are already false when StartCoroutine
		// returns to standardLevelsExecution's polling loop.
		levelCompleted=levelFailed=false;
		yield return 0;
		while (!w.wait(1)) yield return 0;
		int index=0;

		InPlayMovingUpInfo.showMovingUpInfoLocal(level.levelName);
		while (!w.wait(.3f)) yield return 0;

		

		while (true) {
			// Checked at the top of every pass, including each repeat of a WaitForEnemyNumber
			// step.
			if (friends.Count==0) {
				levelFailed=true;
				yield break;
			}

			EnemyCreationData step=level.seq[index];
			// Step kinds are tried in this order: enemy-count wait, then op, then opSpot, then
			// creation with message and wait.
			if (step.toCreate.obj==ObjectToCreateType.WaitForEnemyNumber) {
				while (!w.wait (2)) yield return 0;
				// Example: quantity 2 with 5 enemies left keeps index unchanged, so the same step
				// re-checks after further waits until at most 2 remain.
				if (enemies.Count>step.quantity) {
					while (!w.wait (2)) yield return 0; continue;
				}
				
				Debug.Log("W"+"quantity "+enemies.Count + " "+step.quantity);
			} else if (step.op!=null) {
				// Each element is yielded from this coroutine, so Unity handles it as if the step
				// had yielded it itself.
				foreach(object i in step.op) yield return i;
			} else if (step.opSpot!=null) {
				step.opSpot();
			} else {
				if (step.toCreate.obj!=ObjectToCreateType.NoEnemy) createFunction(step);
				if (step.message!=null && step.message!=string.Empty) InPlayMovingUpInfo.showMovingUpInfoLocal(step.message);
				while (!w.wait (step.timeToWait)) yield return 0;
			}
			// Leaves the loop after the last step; remaining enemies are awaited below.
			index++; if (index>=level.seq.Count) break;
		}

		// Polls every frame; losing all friends here still fails the level.
		while (true) {
			yield return 0;
			if (friends.Count==0) {
					levelFailed=true;
					yield break;
			}
			if (enemies.Count==0 ) break;

		}
		while(!w.wait(3)) yield return 0;
		InPlayMovingUpInfo.showMovingUpInfoLocal("Well done!");
		while(!w.wait(5)) yield return 0;
		InPlayMovingUpInfo.showMovingUpInfoLocal("Prepare for next level");

		levelCompleted=true;
	}

	static public IEnumerator endOfGame() {
		WaitFor w=new WaitFor(); 
		while(!w.wait(1)) yield return 0;
		// Shows the message ten times with a w.wait(0.1f) pause between, then removes
		// BaseController.c's object and loads the Intro scene.
		for (int i=0; i<10; i++) {
			while(!w.wait(0.1f)) yield return 0;
			InPlayMovingUpInfo.showMovingUpInfoLocal("Sorry you are dead");
		}

		while(!w.wait(2f)) yield return 0;
		Object.Destroy(BaseController.c.gameObject);
		Application.LoadLevel("Intro");
	}


	static public IEnumerator standardLevelsExecution(EnemyCreationDataSeq[] levels,int actualLevel,CreateElement createFunction, MonoBehaviour helper) {
		currentLevel=actualLevel;
		yield return 0;
		while (true) {
			currentLevel=actualLevel; if (currentLevel>2) AntiCopy.doCheck();
			LevelData.afterCreation=null;
			helper.StartCoroutine( executeLevelSequence(levels[actualLevel],createFunction));
			// Polls twice a second for the outcome of the running sequence.
			while(!levelCompleted && !levelFailed) 
			{yield return new WaitForSeconds(0.5f);
			}
			if (levelFailed) break;
			actualLevel++;
			// Example: with 4 levels, finishing index 3 wraps to 0. The saved "level" preference
			// only rises, so it stays at 3.
			actualLevel%=levels.Length;
			if (actualLevel>PlayerPrefs.GetInt("level",0)) PlayerPrefs.SetInt("level",actualLevel);
			
		}
		if (levelFailed) helper.StartCoroutine(endOfGame());
	}


	


}
