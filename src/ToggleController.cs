/*
 * A switch pad that reacts to colliders tagged "mainPart". On entry it posts triggerEvent through
 * XJEventManager with commands, and it sends OnMessage with commands to each target's
 * TK2DRootObject. On exit it sends leftCommands to the same targets. The sender passed to targets
 * is the colliding object's own TK2DRootObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;

/// <summary>
/// 开关
/// </summary>
public class ToggleController : MonoBehaviour
{
    [Tooltip ("Trigger Event Name")]
    public string triggerEvent;
    public float delayTime;
    [Tooltip ("Trigger Commands")]
    public List<MyArgs> commands;
    [Tooltip ("Leave Commands")]
    public List<MyArgs> leftCommands;
    [Tooltip ("Trigger Targets")]
    public List<GameObject> targets = new List<GameObject> ();


    void Start ()
    {
    }

    void Update ()
    {
    }
    IEnumerator DelayTrigger ()
    {
        yield return new WaitForSeconds(delayTime);
    }

    private void OnTriggerEnter2D (Collider2D collision)
    {
        if (collision.tag != "mainPart") return;
        // The event is skipped when the name is empty or the character is dead, but the target
        // messages below are still sent.
        if (triggerEvent != null && triggerEvent != string.Empty && !Character.Instance.CharacterDead)
        {           
            Singleton<XJEventManager>.Instance.PostNotification (triggerEvent, this, new MyEventParameter(commands));
        }
        // Null entries and targets without a TK2DRootObject are skipped.
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                TK2DRootObject target = targets[i].GetComponent<TK2DRootObject> ();
                if (target != null)
                {
                    TK2DRootObject collisionTarget = collision.GetComponent <TK2DRootObject>();
                    // collisionTarget is null if the collider has no TK2DRootObject, and it is
                    // passed on as is.
                    target.OnMessage (collisionTarget, new MyEventParameter(commands));
                }
            }
        }
    }


    private void OnTriggerExit2D (Collider2D collision)
    {
        if (collision.tag != "mainPart") return;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                TK2DRootObject target = targets[i].GetComponent<TK2DRootObject>();
                if (target != null)
                {
                    TK2DRootObject collisionTarget = collision.GetComponent<TK2DRootObject>();
                    // Exit messages carry leftCommands instead of commands, and no event is posted
                    // on exit.
                    target.OnMessage(collisionTarget, new MyEventParameter(leftCommands));
                }
            }
        }
    }
}
