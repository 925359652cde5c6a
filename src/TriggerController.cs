/*
 * A trigger that fires on colliders whose tag equals touchBody, or on any collider when touchBody
 * is empty. Each accepted contact messages every target at once, then after delayTriggerTime posts
 * triggerEvent with commands, unless the character is dead or the fight is won. triggerTime limits
 * the firings: -1 means unlimited, and a positive value counts down once per delayed firing and
 * destroys the object on reaching zero. isCanTrigger spaces accepted contacts by
 * delaySingleTriggerTime, and pendingTriggers counts delayed firings not yet finished.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 机关触发为(玩家j|敌人)
/// </summary>
public class TriggerController : MonoBehaviour
{
    /// <summary>
    /// -1 means unlimited, and a positive value is the number of firings left.
    /// </summary>
    public int triggerTime = 1;//触发次数
    public float delaySingleTriggerTime;//单次触发的触发的间隔时间
    public float delayTriggerTime;//触发时间间隔
    public string touchBody;//触发主形态
    public string triggerEvent;
    public List<MyArgs> commands;
    /// <summary>
    /// Cleared on each accepted contact and set again after delaySingleTriggerTime.
    /// </summary>
    bool isCanTrigger;
    int pendingTriggers;
    public List<GameObject> targets = new List<GameObject>();
    void Start ()
    {
        isCanTrigger = true;
    }

    void Update ()
    {
    }

    IEnumerator DelaySingleTrigger()
    {
        yield return new WaitForSeconds(delaySingleTriggerTime);
        isCanTrigger = true;
    }

    IEnumerator DelayTrigger ()
    {
        yield return new WaitForSeconds (delayTriggerTime);
        if (triggerEvent != null && triggerEvent != string.Empty && !Character.Instance.CharacterDead
            && !FightSceneManager.instance.isWin)
        {
            ZendaRa.Singleton<ZendaRa.XJEventManager>.Instance.PostNotification(triggerEvent, this, new MyEventParameter(commands));
        }
        //判断是否无限触发
         if (triggerTime == -1)
        {
        }
        else if (triggerTime == 0)
        {
            // At zero the delayed firing does nothing more.
            yield break;
        }
        else
        {
            triggerTime -= 1;
            // pendingTriggers is only decremented on the counted path; with -1 it keeps growing
            // but is never checked.
            pendingTriggers -= 1;
            if (triggerTime == 0)
            {
                // For example, with triggerTime 2 the second delayed firing brings it to 0, and
                // the object is destroyed.
                Destroy(this.gameObject);
            }
        }
    }

    private void OnTriggerStay2D (Collider2D collision)
    {
        if (!isCanTrigger) return;
        // A positive count also bounds the triggers still waiting for their delayed event.
        if (triggerTime > 0 && pendingTriggers >= triggerTime) return;
        // With touchBody "mainPart", for instance, colliders with any other tag are ignored.
        if (touchBody!=null && touchBody!=string.Empty &&collision.tag != touchBody)
        {
            return;
        }
        // Counted before the delay, so with triggerTime 1 a second contact is refused while the
        // first firing is still pending.
        pendingTriggers += 1;
        StartCoroutine(DelayTrigger());
        for (int i=0;i<targets.Count;++i)
        {
            if (targets[i] != null)
            {
                TK2DRootObject target = targets[i].GetComponent<TK2DRootObject> ();
                if (target != null)
                {
                    TK2DRootObject collisionTarget = collision.GetComponent<TK2DRootObject>();
                    target.OnMessage(collisionTarget,null);
                }
            }
        }
        // The lock is set after the targets are messaged, so a single contact messages them
        // exactly once.
        isCanTrigger = false;
        StartCoroutine(DelaySingleTrigger());
    }
}
