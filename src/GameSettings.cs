/*
 * Game-wide data: the levels in order with display and scene names, the default character and the
 * hats.
 */
using System;
using CharacterCreator;
using UnityEngine;

public class GameSettings : ScriptableObject
{
    public Level[] levels;
    public SerializeableChosenOptions defaultChara;
    public HatSO[] hats;

    [Serializable]
    public class Level
    {
        public string displayName, loadName;
    }
}
