/*
 * Copies one raw track piece row column for column, converting each plain string, bool and int
 * into its obscured counterpart on assignment.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataTrackPiece
{
    public ObscuredString identifier;
    public ObscuredBool unlockedAtStart;
    public ObscuredBool unlockable;
    public ObscuredInt amount;

    public DataTrackPiece(RawDataSheet.RawDataTrackPiece data)
    {
        this.identifier = data.identifier;
        this.unlockedAtStart = data.unlockedAtStart;
        this.unlockable = data.unlockable;
        this.amount = data.amount;
    }
}
