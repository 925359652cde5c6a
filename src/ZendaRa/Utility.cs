using UnityEngine;

namespace ZendaRa
{
    public static class Utility
    {
        /// <summary>
        /// 屏幕宽高比，由框架启动时设置
        /// </summary>
        public static float DeviceAspect;

        /// <summary>
        /// Puts the object and all its children on the layer.
        /// </summary>
        public static void SetLayerId(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform)
            {
                SetLayerId(child, layer);
            }
        }

        public static bool HasComponent<T>(this Transform transform)
        {
            return transform.GetComponent<T>() != null;
        }
    }
}
