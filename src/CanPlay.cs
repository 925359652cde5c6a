/*
 * Lets a trigger zone switch racing actors on and off: an actor entering gets isCanPlay true and
 * its Rigidbody2D woken, and an actor leaving gets false and its body put to sleep. An actor
 * flagged isSelf is left as it is.
 */
using UnityEngine;

public class CanPlay : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}

    public void OnTriggerEnter2D(Collider2D collision)
    {
        IsCanPlay(collision, true);
    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        IsCanPlay(collision, false);
    }

    private void IsCanPlay(Collider2D collision,bool isCanPlay)
    {
        ZendaRa.Racing.ActorController actor = collision.gameObject.GetComponent<ZendaRa.Racing.ActorController>();
        if (actor != null)
        {
            if (actor.isSelf == true)
            {
                return;
            }
            // An actor without a Rigidbody2D only has its flag changed.
            actor.isCanPlay = isCanPlay;
            Rigidbody2D rgd = collision.gameObject.GetComponent<Rigidbody2D>();
            if (rgd != null)
            {
                if (isCanPlay)
                {
                    rgd.WakeUp();
                }
                else
                {
                    rgd.Sleep();
                }
            }
        }
    }
}
