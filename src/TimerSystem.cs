using UnityEngine;

public class TimerSystem : MonoBehaviour {

    private int iter;
    public System.Collections.Generic.List<Timer> timers = new System.Collections.Generic.List<Timer>();

    private void Update() {
        iter = 0;
        // Count is re-read on every pass, so a timer added during an update still runs this frame.
        while (iter < this.timers.Count) {
            this.timers[this.iter].Update();
            this.iter++;
        }
    }

    public void AddTimer(Timer t) {
        this.timers.Add(t);
    }

    public void RemoveTimer(Timer t) {
        this.timers.Remove(t);
    }
}
