/*
 * Game-specific data asset that, once initialised, exposes itself statically and holds the
 * selected character, the main character and the current scene name.
 */
using UnityEngine;
using ZendaRa;
using System;

namespace ZendaRa
{
    [Serializable]
    public class DataUnion
    {
        //玩家对应的角色
        public string currSelectCharacter;
        //角色类，用于场景判断主角和敌人
        public Character mainCharacter;
        //当前场景
        public string currEnterScene;
    }

    public class CustomGamedata : XJScriptableObject
    {
        public static CustomGamedata Instance;

        [SerializeField]
        public DataUnion dataUnion;

        public override void Init()
        {
            Instance = this;
            // Replaces any serialized value with an empty instance.
            dataUnion = new DataUnion();
        }
    }
}
