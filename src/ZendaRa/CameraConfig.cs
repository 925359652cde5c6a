/*
 * Serializable camera settings and a mode enum. They only hold values and have no behaviour.
 */
using System;

namespace ZendaRa
{
    public enum CameraMode
    {
        FollowTarget,
        Shake,
        Zoom,
    }

    [Serializable]
    public class CameraShakeConfig
    {
        public float shakeTime;
    }

    [Serializable]
    public class CameraMoveToPlayerConfig
    {
        public float orthogMin;
        public float orthogMax;
    }

    [Serializable]
    public class ZoomConfig
    {
        public float zoomTime;
    }
}
