/*
 * Spawns a prefab from the Resources Effect folder at a world position, optionally under a parent,
 * and destroys the copy three seconds later.
 */
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 特效管理：特效在 Resources/Effect 下
    /// </summary>
    public class ParticleManager : Singleton<ParticleManager>
    {
        private const float EFFECT_LIFE_TIME = 3f;

        public void PlayEffect(string name, Vector3 position, Transform parent = null)
        {
            GameObject effect = Object.Instantiate(Resources.Load<GameObject>("Effect/" + name), parent);
            // This is a world position, so the parent does not offset it.
            effect.transform.position = position;
            Object.Destroy(effect, EFFECT_LIFE_TIME);
        }
    }
}
