using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// One character's stages: Stage ids (above 0 unlocked and the key into the stage table, 0 or
    /// below locked) and the best time of each in seconds (140 or more is no record).
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        public string[] Stage;
        public string[] MinTime;
    }

    [Serializable]
    public class StageData
    {
        public string ID;
        public string SceneName;
    }

    [Serializable]
    public class DataTable<T>
    {
        public List<T> rows;
    }

    /// <summary>
    /// 游戏数据表，读取 Resources/GameData 下的表格
    /// </summary>
    public class GameData : MonoBehaviour
    {
        public static GameData Instance;

        public List<CharacterData> characterDataList;
        public Dictionary<string, StageData> stageDataDictionary;

        void Awake()
        {
            Instance = this;
        }

        public void Init()
        {
            characterDataList = LoadTable<CharacterData>("GameData/CharacterData");
            stageDataDictionary = LoadTable<StageData>("GameData/StageData").ToDictionary(stage => stage.ID);
        }

        private List<T> LoadTable<T>(string path)
        {
            return JsonUtility.FromJson<DataTable<T>>(Resources.Load<TextAsset>(path).text).rows;
        }
    }
}
