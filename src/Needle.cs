/*
 * Pins bodies that touch a spike. Each Rigidbody2D entering the trigger gets its own copy of the
 * needle template, whose Joint2D is hooked to that body, and the body's TK2DRootObject receives
 * the inherited damage and an OnNeedle call. Leaving the trigger unhooks and destroys that copy.
 */
using UnityEngine;
using System.Collections.Generic;
public class Needle : TK2DRootObject
{
    public Transform needle;
    /// <summary>
    /// The key is the pinned object's transform and the value is the needle copy holding it.
    /// Entries are added on enter and removed on exit, so a body is pinned only once.
    /// </summary>
    private Dictionary<Transform, Transform> itemDic;


	public string attackTouchAudio = "TouchNeedle";

    void Start()
    {
        itemDic = new Dictionary<Transform, Transform>();
    }

    void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Rigidbody2D rgd = collision.GetComponent<Rigidbody2D>();
        if (rgd != null)
        {
			// The touch sound plays on every entry, before the duplicate check, so a body that is
			// already pinned still makes the sound.
			if(attackTouchAudio != null && attackTouchAudio != string.Empty)
				ZendaRa.AudioManager.Instance.PlayTone(attackTouchAudio);
            if (itemDic.ContainsKey(collision.transform))
                return;
            GameObject o = Instantiate(needle.gameObject);
            Joint2D hj = o.GetComponent<Joint2D>();
            if (hj != null)
            {
                hj.connectedBody = rgd;
                o.transform.position = collision.transform.position;
                // SetActive(true) runs after the joint and position are set, so the copy becomes
                // active already attached, whatever the template's active state.
                o.SetActive(true);
				if(!itemDic.ContainsKey(collision.transform))
				{
					TK2DRootObject obj = collision.GetComponent<TK2DRootObject>();
	                if (obj != null)
	                {
	                    obj.OnDamage(damage);
	                    obj.OnNeedle(transform);
	                }
					itemDic.Add(collision.transform, o.transform);
				}
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        GameObject o = collision.gameObject;
        if (itemDic.ContainsKey(o.transform))
        {
            Transform tf = null;
            itemDic.TryGetValue(o.transform, out tf);
            if (tf != null)
            {
                Joint2D hj = tf.GetComponent<Joint2D>();
                if (hj != null)
                {
                    // The joint is cleared before the copy is destroyed.
                    hj.connectedBody = null;
                    itemDic.Remove(o.transform);
                    GameObject.Destroy(tf.gameObject);
                }
            }
        }
    }
}
