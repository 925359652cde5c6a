/*
 * Subscribes two handlers to the shared event manager while enabled and removes them when
 * disabled, so they receive purchase and restore events only during that span.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using System;
using DG.Tweening;

public class IapResultManager : MonoBehaviour {

    void OnEnable()
    {
        // Keys missing from ZendaRaData's eventKeyList are logged and not registered.
        Singleton<XJEventManager>.Instance.AddListener("iap_event", ProcessIapResult);
        Singleton<XJEventManager>.Instance.AddListener("non_consumable_restore", ProcessNonConsumableRestore);
    }

    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("iap_event", ProcessIapResult);
		Singleton<XJEventManager>.Instance.RemoveListener("non_consumable_restore", ProcessNonConsumableRestore);
    }

    public void ProcessIapResult(object sender, EventArgs args)
    {
    }

    public void ProcessNonConsumableRestore(object sender, EventArgs args)
    {
    }

}
