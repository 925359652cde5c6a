using UnityEngine;
using ZendaRa;

/// <summary>
/// While the object is moving, plays audioName once every loopTime seconds.
/// </summary>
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
        // prePos is set only in Start, so this measures distance from the start point, not speed;
        // past 0.2 units the sound repeats even when the object is at rest.
        if((transform.position - prePos).magnitude >= 0.2f)
        {
            audioTimer += Time.fixedDeltaTime;
            if (audioTimer >= loopTime)
            {
				if(audioName != null && audioName != string.Empty)
					AudioManager.Instance.PlayTone(audioName);
                audioTimer = 0;
            }
        }
	}
}
