/*
 * One-shot timer: wait returns false until the delay set on its first call passes, then returns
 * true once and rearms.
 */
using UnityEngine;

public class WaitFor {

    private float timeToWait = -1;
    public WaitFor() {
    }

    public bool wait(float ammountToWait) {
        if (timeToWait < 0) timeToWait = Time.time + ammountToWait;
        if (Time.time < timeToWait) return false;
        timeToWait = -1;
        return true;
    }

    public void clear() {
        timeToWait = -1;
    }
}
