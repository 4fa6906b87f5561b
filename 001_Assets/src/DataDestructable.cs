/*
 * Holds a destructable object read from the raw sheet: its identifier, a readable name, the
 * strength needed to break it and the score it gives.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataDestructable
{
    public string identifier;

    // ReSharper disable once InconsistentNaming
    public ObscuredString nameReadabilityOnly;
    public ObscuredInt strengthToBreak;
    public ObscuredInt score;

    public DataDestructable(RawDataSheet.RawDataDestructable data)
    {
        identifier = data.identifier;
        nameReadabilityOnly = data.nameReadabilityOnly;
        strengthToBreak = data.strengthToBreak;
        score = data.score;
    }
}
