/*
 * Plays looping music on one AudioSource and overlapping one-shot sounds on another, both added in
 * Awake. A name loads from Resources/Audio only if it is in ZendaRaData's music or tone list;
 * otherwise a warning is logged and nothing plays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 声音管理：背景音乐与音效，音频名称配置在 ZendaRaData 中
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance;

        private AudioSource musicSource;
        private AudioSource toneSource;

        void Awake()
        {
            Instance = this;
            musicSource = gameObject.AddComponent<AudioSource>();
            musicSource.loop = true;
            toneSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlayMusic(string name)
        {
            AudioClip clip = LoadClip(ZendaRaData.Instance.musicNameList, name);
            if (clip != null)
            {
                musicSource.clip = clip;
                musicSource.Play();
            }
        }

        public void PlayTone(string name)
        {
            AudioClip clip = LoadClip(ZendaRaData.Instance.toneNameList, name);
            if (clip != null)
            {
                // PlayOneShot lets sounds overlap and leaves the source's clip alone, while
                // PlayMusic replaces the clip and restarts it.
                toneSource.PlayOneShot(clip);
            }
        }

        private AudioClip LoadClip(List<string> nameList, string name)
        {
            if (!nameList.Contains(name))
            {
                Debugx.LogWarning("未配置此音频: " + name);
                return null;
            }
            return Resources.Load<AudioClip>("Audio/" + name);
        }
    }
}
