/*
 * A serializable record of stage data, a gem count and hero names.
 */
using System;
using Wisdom;

[Serializable]
public class WorldData
{
    public StageData[] Stages;
    public int Gems;
    public string[] Heroes;
}
