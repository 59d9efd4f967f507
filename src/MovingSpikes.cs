/*
 * Spikes alternate between active for timeOn and inactive for timeOff while the Respawnable base
 * reports isMoving, and they play part of a clip on each switch. Respawn restores the starting
 * phase and the elapsed time.
 */
using UnityEngine;

public class MovingSpikes : Respawnable {
	public bool startOn = true;
	public float startTime;
	public float timeOn = 3;
	public float timeOff = 3;

	protected bool isOn = false;
	protected float currentTime = 0;
	protected Animator myAnim;
	protected AudioSource myAudio;

	protected override void Start() {
		myAnim = GetComponent<Animator>();
		myAudio = GetComponent<AudioSource>();
		base.Start();
	}

	protected override void Update() {
		base.Update();
		if (isMoving) {
			currentTime += Time.deltaTime;
			if (currentTime >= (isOn ? timeOn : timeOff)) {
				// Subtracting keeps any overshoot so the cycle does not drift; with timeOn 3 and
				// currentTime 3.02, the off phase starts already 0.02 in.
				currentTime -= (isOn ? timeOn : timeOff);
				isOn = !isOn;
				myAnim.SetBool("Active", isOn);
				if (myAudio.volume > 0) {
					myAudio.time = isOn ? 0.9f : 0.8f;
					myAudio.Play();
				}
			}
		}
	}

	public override void Respawn(bool forceRespawn = false) {
		base.Respawn(forceRespawn);
		currentTime = startTime;
		isOn = startOn;
		myAnim.SetBool("Active", isOn);
		myAnim.SetTrigger(startOn ? "StartOn" : "StartOff");
		// The animator is stepped 0.5 seconds at once so the chosen start state shows without
		// waiting for normal playback.
		myAnim.Update(0.5f);
		
		if (!isOn) GetComponent<SpriteRenderer>().sprite = null;
	}
}
