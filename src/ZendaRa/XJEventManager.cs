/*
 * Keyed event bus that only accepts event names listed in ZendaRaData's eventKeyList, each mapped
 * to a multicast EventHandler. Listeners are combined and removed with delegate arithmetic. Posts
 * invoke every handler for the name synchronously, optionally after a coroutine delay run on a
 * caller-supplied MonoBehaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace ZendaRa
{
    public class XJEventManager : Singleton<XJEventManager>
    {
        private Dictionary<string, EventHandler> xjEventDictionary;
        private HashSet<string> eventKeyHashSet;

        public XJEventManager()
        {
            xjEventDictionary = new Dictionary<string, EventHandler>();
            eventKeyHashSet = new HashSet<string>();
            // ZendaRaData.Init must have run before the singleton is first created, or this read
            // has no instance to use.
            List<string> eventKeyList = ZendaRaData.Instance.eventKeyList;
            for (int i = 0; i < eventKeyList.Count; i++)
            {
                eventKeyHashSet.Add(eventKeyList[i]);
            }
        }

        public void AddListener(string eventName, EventHandler callback)
        {
            // Unlisted names are logged as errors and ignored.
            if (!eventKeyHashSet.Contains(eventName))
            {
                Debugx.LogError("未配置此事件类型: " + eventName);
                return;
            }
            if (xjEventDictionary.ContainsKey(eventName))
            {
                xjEventDictionary[eventName] += callback;
            }
            else
            {
                xjEventDictionary.Add(eventName, callback);
            }
        }

        public void RemoveListener(string eventName, EventHandler callback)
        {

            if (!eventKeyHashSet.Contains(eventName))
            {
                Debugx.LogError("未配置此事件类型: " + eventName);
                return;
            }
            if (xjEventDictionary.ContainsKey(eventName))
            {
                // Removing the last handler leaves the key mapped to null, which PostNotification
                // checks for.
                xjEventDictionary[eventName] -= callback;
            }
            else
            {
                Debugx.LogWarning("移除时间回调失败，字典中无此类型事件");
            }
        }

        public void PostNotification(string eventName, object sender, EventArgs args)
        {
            if (!eventKeyHashSet.Contains(eventName))
            {
                Debugx.LogError("未配置此事件类型: " + eventName);
                return;
            }
            // Handlers run in subscription order; an exception in one stops the rest.
            if (xjEventDictionary.ContainsKey(eventName) && xjEventDictionary[eventName] != null)
            {
                xjEventDictionary[eventName](sender, args);
            }
            else
            {
                Debugx.LogWarning("发送事件： " + eventName + " 通知失败，无监听者");
            }
        }

        public void PostNotificationDelay(string eventName, object sender, EventArgs args, MonoBehaviour owner, float delayTime)
        {
            // The coroutine lives on owner, so disabling or destroying owner cancels a pending
            // post.
            owner.StartCoroutine(PostNotification(eventName, sender, args, delayTime));
        }

        IEnumerator PostNotification(string eventName, object sender, EventArgs args, float delayTime)
        {
            // With a zero or negative delay there is no yield, so the post happens during
            // StartCoroutine itself.
            if (delayTime > 0)
                yield return new WaitForSeconds(delayTime);
            PostNotification(eventName, sender, args);
        }

        public void RemoveAllListener(string eventName)
        {
            if (!eventKeyHashSet.Contains(eventName))
            {
                Debugx.LogError("未配置此事件类型: " + eventName);
                return;
            }
            // Drops the key entirely; unlike removing handlers one by one, this leaves no null
            // entry behind.
            xjEventDictionary.Remove(eventName);
        }
    }
}
