/*
 * Drives an orthographic main camera through three modes: following a target, shaking for a
 * configured time, and a timed zoom that restores normal time scale. Awake caches the camera,
 * fixes its size at 3.9, and derives the visible world width, height and horizontal bounds; Start
 * repeats the size calculation. Shake and zoom are coroutines that switch back to following when
 * their wait ends, reusing the target stored by the last follow or zoom call. A static Instance
 * points at the live component between Awake and OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    public class CameraMove : MonoBehaviour
    {
        public static CameraMove Instance;

        CameraMode cameraMode;
        public CameraMode CameraMode
        {
            get { return cameraMode; }
        }

        private Vector2 screenLimitation;
        public Vector2 ScreenLimitation
        {
            get { return screenLimitation; }
        }

        private Transform targetTransform;
        //对手的信息
        private Transform opponentTransform;

        #region 数据存储
        private Camera mainCamera;
        public Camera MainCamera
        {
            get { return mainCamera; }
        }
        private float cameraPositionZ;
        private float orthSize; // 摄像机正交大小
        private float orthFactor; // 参与摄像机缩放的系数
        // 摄像机震动
        private Vector3 shakeStartPosition;  //震动开始位置　
        private float shakeTime;  //震动时间
        private Vector3 shakeShift; //震动偏移矩阵
        private CameraShakeConfig cameraShakeConfig;  //震动的参数
        #endregion

        #region other
        private float screenWidthInWorld;
        public float ScreenWidthInWorld
        {
            get { return screenWidthInWorld; }
        }
        private float screenHeightInWorld;
        public float ScreenHeightInWorld
        {
            get { return screenHeightInWorld; }
        }
        private float goldDividingLine;
        public float GoldDividingLine
        {
            get { return goldDividingLine; }
        }
        private float cameraDistance;
        public float CameraDistance
        {
            get { return cameraDistance; }
        }
        #endregion

        #region 配置参数
        public CameraMoveToPlayerConfig moveToPlayerConfig;
        public CameraShakeConfig smallCameraShakeConfig;
        public CameraShakeConfig bigCameraShakeConfig;
        public ZoomConfig zoomConfig;
        #endregion


        void Awake()
        {
            Instance = this;
            mainCamera = GetComponent<Camera>();
            mainCamera.orthographicSize = 3.9f;
            cameraPositionZ = transform.localPosition.z;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, cameraPositionZ);
            // Half the screen's height-to-width ratio; a 1920x1080 landscape screen gives
            // 1080/1920*0.5 = 0.28125.
            orthFactor = ((float)Screen.height / (float)Screen.width) * 0.5f;
            screenHeightInWorld = 2.0f * mainCamera.orthographicSize;
            screenWidthInWorld = screenHeightInWorld * mainCamera.aspect;
            goldDividingLine = 1.5f;
            // Horizontal range inset by 0.5 from each visible edge: with size 3.9 the view is 7.8
            // high and about 13.87 wide at 16:9, so a camera at x=0 gives roughly (-6.43, 6.43).
            screenLimitation = new Vector2(transform.position.x - screenWidthInWorld / 2f + 0.5f,
                transform.position.x + screenWidthInWorld / 2f - 0.5f);
        }

        void OnDestroy()
        {
            Instance = null;
        }

        void Start()
        {
            // Recomputed from the current size and aspect, so changes made after Awake are
            // reflected.
            screenHeightInWorld = 2.0f * mainCamera.orthographicSize;
            screenWidthInWorld = screenHeightInWorld * mainCamera.aspect;
        }

       
        public void SetCameraSmallShake()
        {
            // The config must be assigned before the coroutine starts, because
            // SetCameraMode(Shake) and the wait both read its shakeTime.
            cameraShakeConfig = smallCameraShakeConfig;
            StartCoroutine(SetCameraShake());
        }
        public void SetCameraBigShake()
        {
            cameraShakeConfig = bigCameraShakeConfig;
            StartCoroutine(SetCameraShake());
        }

        IEnumerator SetCameraShake()
        {
            SetCameraMode(CameraMode.Shake);
            yield return new WaitForSeconds(cameraShakeConfig.shakeTime);
            // Returns to following the last stored target, which also resets orthSize to
            // orthogMin.
            SetCameraMode(CameraMode.FollowTarget, targetTransform);
        }

        public void SetCameraMode(CameraMode mode,Transform target = null)
        {
            cameraMode = mode;
                switch (mode)
                {
                    case CameraMode.FollowTarget:
                        orthSize = moveToPlayerConfig.orthogMin;
                        targetTransform = target;
                        break;
                    case CameraMode.Shake:
                        shakeStartPosition = transform.position;
                        shakeTime = cameraShakeConfig.shakeTime;
                        break;
                    case CameraMode.Zoom:
                        targetTransform = target;
                        StartCoroutine(StartZoom());
                        break;
                }
        }

       

        public void SetOrthSize(float size)
        {
            if (cameraMode == CameraMode.FollowTarget)
            {
                // Scales size by orthogMax, then clamps: with min 3 and max 5, size 0.8 gives 4,
                // and size 0.5 gives 2.5, clamped to 3. Calls made outside follow mode are
                // ignored.
                orthSize = Mathf.Clamp(size * moveToPlayerConfig.orthogMax, moveToPlayerConfig.orthogMin, moveToPlayerConfig.orthogMax);
            }
        }


        IEnumerator StartZoom()
        { 
            // WaitForSeconds counts scaled time, so the wait stretches while a slower time scale
            // is in effect.
            yield return new WaitForSeconds(zoomConfig.zoomTime);
            TimeManager.Instance.SetTimeScale(1.0f);
            // Sets the field directly instead of calling SetCameraMode, so orthSize and the target
            // are left unchanged.
            cameraMode = CameraMode.FollowTarget;
        }
    }
}
