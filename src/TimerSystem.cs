/*
 * Each frame Update advances every registered Timer in list order, re-reading timers.Count on each
 * pass; AddTimer and RemoveTimer change that shared list.
 */
using UnityEngine;

public class TimerSystem : MonoBehaviour {

    private int iter;
    public System.Collections.Generic.List<Timer> timers = new System.Collections.Generic.List<Timer>();

    private void Update() {
        iter = 0;
        while (iter < timers.Count) {
            timers[iter].Update();
            iter++;
        }
    }

    public void AddTimer(Timer t) {
        timers.Add(t);
    }

    public void RemoveTimer(Timer t) {
        timers.Remove(t);
    }
}
