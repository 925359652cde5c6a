/*
 * Bridges to an Android payment plugin through JNI. Start fetches the current Unity activity and
 * passes it, with the app, merchant and key values from ZendaRaData, to the plugin's static Init,
 * keeping the returned object. PayFunction allows one payment at a time and remembers the product
 * id and callback. RecallFunction receives the plugin's reply, clears the busy flag and reports
 * success.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ZendaRa
{
    [Serializable]
    public class WXPayConfig
    {
        public string appId;
        public string mchId;
        public string apiKey;
    }

    public class WXPayInterface : MonoBehaviour
    {
        public static WXPayInterface Instance;

        private AndroidJavaObject wxpObject;

        private bool isPaying;

        private string goodsID;

        private Action<string, bool> successAction;

        private string describe = "desc";

        void Awake()
        {
            Instance = this;
        }

        void Destroy()
        {
            Instance = null;
        }

        // Use this for initialization
        void Start()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ac = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass wxp = new AndroidJavaClass("com.tencent.tmgp.com.quanevel.zyqpyx.WXPay");
            WXPayConfig wxConfig = ZendaRaData.Instance.wxConfig;
            // Needs ZendaRaData.Instance, which is set during framework start-up.
            wxpObject = wxp.CallStatic<AndroidJavaObject>("Init", ac, wxConfig.appId, wxConfig.mchId, wxConfig.apiKey);
        }

        public void PayFunction(string id, float money, Action<string, bool> success, string describe_ = "应用内购买")
        {
            if (isPaying)
            {
                return;
            }
            isPaying = true;
            goodsID = id;
            successAction = success;
            // This GameObject's name and the method name let the plugin route its reply to
            // RecallFunction.
            object[] parm = new object[] { money.ToString(), describe, "https://www.baidu.com", gameObject.name, "RecallFunction" };
            wxpObject.Call("LocationPayReq", parm); 
        }

        public void RecallFunction(string s)
        {
            isPaying = false;
            // Only a reply of "0" calls the callback; any other reply just ends the payment.
            if (s == "0")
            {
                successAction(goodsID, true);
            }
        }
    }
}
