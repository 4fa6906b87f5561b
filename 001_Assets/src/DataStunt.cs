/*
 * Copies one raw stunt row into a stunt entry, storing name and score as obscured values but the
 * identifier as a plain string.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStunt
{
    public string identifier;
    public ObscuredString nameReadabilityOnly;
    public ObscuredInt score;

    public DataStunt(RawDataSheet.RawDataStunt data)
    {
        this.identifier = data.identifier;
        this.nameReadabilityOnly = data.nameReadabilityOnly;
        this.score = data.score;
    }
}
