/*
 * Persistent bootstrap component that loads the central data asset, establishes the current
 * timestamp and then attaches the game's manager components to its own GameObject. Start launches
 * DoInitFramework, which can fetch server time with a 20-second limit and reports through
 * loadEvent. A timeout or server error ends start-up early; otherwise SUCCESS is raised after all
 * managers exist. The rate-us and notification flags are mirrored in PlayerPrefs: the setters
 * write through, and the init methods read the stored values back, creating defaults on first run.
 */
using System;
using System.Collections;
using UnityEngine;


namespace ZendaRa
{
    public class ZendaRaFramework : MonoBehaviour
    {
        private const int NETWORK_TIMEOUT = 20;

        private static ZendaRaFramework instance;
        public static ZendaRaFramework Instance
        {
            get { return instance; }
        }
        #region Property

        [HideInInspector]
        public float progress;

        [Tooltip("使用服务器时间，发布的时候选中")]
        public bool useServerTime = false;

        private WWW wwwTime;

        public string[] gameDataToLoad;

        private bool allowRateusPopup;


        public static string KEY_ALLOW_RATE_US = "allow_rate_us";


        private bool notificationSwitch;

        //加载事件的监听，可以是多个函数。
        public Action<LoadEvenetType> loadEvent;

        #endregion


        #region Awake

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Caps rendering at 45 frames per second for the whole app.
            Application.targetFrameRate = 45;
        }

        public static ZendaRaFramework Create(string path)
        {
            if (instance == null)
            {
                // The instantiated prefab's Awake assigns instance, so later calls return it
                // instead of loading again.
                GameObject prefab = Resources.Load<GameObject>(path);
                GameObject go = Instantiate(prefab);
                DontDestroyOnLoad(go);
                return go.GetComponent<ZendaRaFramework>();
            }
            else
            {
                return instance;
            }
        }

        #endregion

        public bool AllowRateusPopup
        {
            get { return allowRateusPopup; }
            set
            {
                if (value == true)
                {
                    PlayerPrefs.SetInt(KEY_ALLOW_RATE_US, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(KEY_ALLOW_RATE_US, 0);
                }
                allowRateusPopup = value;
            }
        }

        void Start()
        {
            StartCoroutine(DoInitFramework());
            Utility.DeviceAspect = (float)Screen.width / (float)Screen.height;
        }


        public void InitGlobalValue()
        {
            // On first run the popup defaults to allowed.
            if (!PlayerPrefs.HasKey(KEY_ALLOW_RATE_US))
            {
                PlayerPrefs.SetInt(KEY_ALLOW_RATE_US, 1);
            }
            int i = PlayerPrefs.GetInt(KEY_ALLOW_RATE_US);
            if (i == 0)
            {
                allowRateusPopup = false;
            }
            else
            {
                // A stored 1 only enables the popup after at least four continuing DailyGift
                // periods; below that the field keeps its current value, which is false on a fresh
                // start. ClaimTimerHelper must already be attached, as DoInitFramework arranges.
                ClaimTimerObject claimTimer = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
                if (claimTimer.ContinuePeriods >= 4)
                {
                    allowRateusPopup = true;
                }
            }
        }

        public bool NotificationSwitch
        {
            get { return notificationSwitch; }
            set
            {
                notificationSwitch = value;
                if (notificationSwitch)
                {
                    PlayerPrefs.SetInt("notification", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("notification", 0);
                }
            }
        }
        private void InitNotificationStatus()
        {
            if (!PlayerPrefs.HasKey("notification"))
            {
                PlayerPrefs.SetInt("notification", 1);
                notificationSwitch = true;
            }
            else
            {
                // Any nonzero stored value counts as enabled.
                notificationSwitch = PlayerPrefs.GetInt("notification") != 0;
            }
        }




        IEnumerator GetLoadProgress()
        {
            // Progress is read after each yield, so the final value is also captured on the frame
            // the request completes.
            while (!wwwTime.isDone)
            {
                yield return null;
                progress = wwwTime.progress;
            }
        }
        public bool WWWTimeIsDown()
        {
            if (wwwTime != null)
            {
                return wwwTime.isDone;
            }
            else
            {
                // Returns false before a time request exists, for example when server time is off.
                return false;
            }
        }
        /// <summary>
        /// 初始化框架，启动加载框架的协程
        /// </summary>
        IEnumerator DoInitFramework()
        {
            string zendaRaDataPath = "GameData/ZendaRaData";
            ResourceRequest request = Resources.LoadAsync(zendaRaDataPath);
            yield return request;
            // Assumes the asset at that path is a ZendaRaData; Init must run before XJEventManager
            // or WXPayInterface read its Instance.
            ZendaRaData zendaRaData = request.asset as ZendaRaData;
            zendaRaData.Init();
            Resources.UnloadUnusedAssets();

            GameData gd = gameObject.AddComponent<GameData>();
            gd.Init();

            //初始化时间信息
            TimeManager timeManager = gameObject.AddComponent<TimeManager>();
            if (useServerTime)
            {
                float networkTimer = 0;
                bool timeOut = false;


                //开始获取时间戳
                wwwTime = Singleton<WebServerConnecter>.Instance.GetTimeStamp();
                StartCoroutine(GetLoadProgress());

                while (!wwwTime.isDone)
                {
                    // The timer accumulates scaled frame time and is checked before adding, so the
                    // timeout fires on the first frame after more than 20 seconds have passed.
                    if (networkTimer > NETWORK_TIMEOUT)
                    {
                        timeOut = true;
                        break;
                    }
                    networkTimer += Time.deltaTime;
                    yield return null;
                }

                if (timeOut)
                {
                    // After a timeout or server error the coroutine stops, so none of the managers
                    // below are added and SUCCESS is never raised.
                    wwwTime.Dispose();
                    loadEvent(LoadEvenetType.NETWORK_TIMEOUT);
                    yield break;
                }

                if (!string.IsNullOrEmpty(wwwTime.error) || string.IsNullOrEmpty(wwwTime.text))
                {
                    wwwTime.Dispose();
                    loadEvent(LoadEvenetType.SERVER_ERROR);
                    yield break;
                }

                WebDataModel.TimestampModel timeModel = JsonUtility.FromJson<WebDataModel.TimestampModel>(wwwTime.text);
                // A parsed reply whose status is false falls back to the local clock.
                if (timeModel.status)
                {
                    timeManager.TimeStamp = timeModel.time;
                }
                else//使用本地时间
                {
                    // Whole seconds since TimeManager.TimeZeroPoint; Convert.ToInt32 rounds the
                    // double to the nearest integer.
                    timeManager.TimeStamp = System.Convert.ToInt32((DateTime.Now - TimeManager.TimeZeroPoint).TotalSeconds);
                }

            }
            else
            {
                timeManager.TimeStamp = System.Convert.ToInt32((DateTime.Now - TimeManager.TimeZeroPoint).TotalSeconds);
            }

            gameObject.AddComponent<AudioManager>();

            // Must be added before InitGlobalValue runs, because that method reads the DailyGift
            // claim timer.
            gameObject.AddComponent<ClaimTimerHelper>();

            gameObject.AddComponent<PluginManager>();

            gameObject.AddComponent<SMSceneManager>();

            gameObject.AddComponent<XJIAPManager>();

            // Its OnEnable subscribes to the event manager, whose constructor needs the
            // ZendaRaData.Instance set above.
            gameObject.AddComponent<IapResultManager>();

            InitGlobalValue();
            InitNotificationStatus();

            yield return new WaitForEndOfFrame();
            if (loadEvent != null)
            {
                loadEvent(LoadEvenetType.SUCCESS);
                Debugx.Log("SUCCESS");
            }
        }
    }
}
