/*
 * Switches looped sounds on while a collider tagged "mainPart" is inside this trigger area and off
 * when it leaves. The flag goes to every object in objs through whichever of TK2DRootObject or
 * ActorController it carries.
 */
using UnityEngine;

/// <summary>
/// 播放声音表，预留个入口，可以添加其他场景情绪
/// </summary>
public class AudioLister : MonoBehaviour {

    [Tooltip("'objs' can't be sounded in this area")]
    public GameObject[] objs;

	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayMusic(collision,true);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        PlayMusic(collision, false);
    }

    private void PlayMusic(Collider2D collision,bool isPlay)
    {
        // Other colliders entering or leaving have no effect.
        if (collision.gameObject.tag != "mainPart")
        {
            return;
        }

        for (int i = 0; i < objs.Length; i++)
        {
            GameObject go = objs[i];

            // An object may carry both components, and then both are told.
            TK2DRootObject root = go.GetComponent<TK2DRootObject>();
            if(root != null)
            {
                root.OnPlayAudio(isPlay);
            }

            //播放声音
            ZendaRa.Racing.ActorController component = go.GetComponent<ZendaRa.Racing.ActorController>();
            if (component != null)
            {
                component.OnPlayAudio(isPlay);
            }
        }
    }
}
