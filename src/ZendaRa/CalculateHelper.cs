using UnityEngine;

namespace ZendaRa
{
    public static class CalculateHelper
    {
        /// <summary>
        /// The velocity of the given size from one point toward another.
        /// </summary>
        public static Vector3 GetSpeed(Vector3 from, Vector3 to, float speed)
        {
            return (to - from).normalized * speed;
        }
    }
}
