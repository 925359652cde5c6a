/*
 * Plays the audioName tone at most once per loopTime seconds of physics time, while the object is
 * at least 0.2 units from where it stood when the last tone played.
 */
using UnityEngine;
using ZendaRa;

public class MoveAudioScript : MonoBehaviour {
    private bool isPlayAudio;
    private float audioTimer;
    private Vector3 prePos;


    public string audioName = "Stone";
    private float loopTime = 1.0f;
    void Start () {
        prePos = transform.position;
	}
	
	
	void FixedUpdate () {
        // The timer grows only on steps where the offset from prePos is at least 0.2, and it keeps
        // its value otherwise. prePos moves only when a tone plays, so an object that moves 0.2
        // away and stops still sounds once after 1 s and then falls silent.
        if((transform.position - prePos).magnitude >= 0.2f)
        {
            audioTimer += Time.fixedDeltaTime;
            if (audioTimer >= loopTime)
            {
				if(audioName != null && audioName != string.Empty)
					AudioManager.Instance.PlayTone(audioName);
                audioTimer = 0;
                prePos = transform.position;
            }
        }
	}
}
