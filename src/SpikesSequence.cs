/*
 * In Awake, before the spikes' own Start runs, every MovingSpikes in the array gets the same on
 * and off durations and a staggered startTime. The order counts from startIndex and wraps around
 * the array.
 */
using UnityEngine;

/// <summary>
/// Sets up spikes so they rise one after another, each overlapping the next by overlapTime.
/// </summary>
public class SpikesSequence : MonoBehaviour
{
    public MovingSpikes[] spikes;
    public int startIndex;
    public bool startOn;

    public float stepTime = 1.3f;
    public float overlapTime = 0.3f;

    void Awake()
    {
        // With 4 spikes, stepTime 1.3, overlapTime 0.3 and startOn true, timeOn is 1.0 and timeOff
        // is 4.2, a cycle of 5.2 seconds, which is 4 × stepTime.
        float timeOn = startOn ? stepTime - overlapTime : stepTime * (spikes.Length - 1) - overlapTime;
        float timeOff = startOn ? stepTime * (spikes.Length - 1) + overlapTime : stepTime + overlapTime;
        
        spikes[startIndex].startOn = startOn;
        spikes[startIndex].startTime = startOn ? 0 : overlapTime;
        spikes[startIndex].timeOn = timeOn;
        spikes[startIndex].timeOff = timeOff;

        int currentIndex;

        for (int i = 1; i < spikes.Length; i++) {
            currentIndex = (i + startIndex + spikes.Length) % spikes.Length;
            
            spikes[currentIndex].startOn = !startOn;
            // In the same example, the spike one step after the start gets 2.6 + 0.3 = 2.9 and the
            // spike three steps after gets 0.3.
            spikes[currentIndex].startTime = (spikes.Length - 1 - i) * stepTime + (startOn ? overlapTime : 0);
            spikes[currentIndex].timeOn = timeOn;
            spikes[currentIndex].timeOff = timeOff;
        }
    }
}
