/*
 * Central configuration asset. Init publishes it as the static Instance and initialises its scene
 * transition, font, sprite collection and game config sub-objects, which must all be assigned in
 * the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    public class ZendaRaData : ScriptableObject
    {
        public static ZendaRaData Instance;

        public NetworkConfig networkConfig;
        public ClaimTimerObject[] claimTimerArray;
        public SceneTransitionConfig sceneTransitionConfig;
        public PluginManagerConfig pluginManagerConfig;
        public FontConfig fontConfig;
        public List<string> toneNameList;
        public List<string> musicNameList;
        public SpriteCollectionConfig spriteCollectionConfig;
        public List<string> eventKeyList;

        public WXPayConfig wxConfig;

        public XJScriptableObject gameConfig;

        public void Init()
        {
            Instance = this;

            sceneTransitionConfig.Init();
            fontConfig.Init();
            spriteCollectionConfig.Init();
            // gameConfig may be a CustomGamedata, whose Init publishes its own Instance.
            gameConfig.Init();
        }
    }
}
