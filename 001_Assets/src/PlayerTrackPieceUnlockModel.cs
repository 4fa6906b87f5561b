/*
 * Records which track pieces the player has unlocked and answers unlock checks against the data
 * sheet's rules. A piece counts as unlocked only if the sheet marks it unlockable and it is either
 * unlocked at start or recorded here with its flag set. Unlocks queue wallet inventory events.
 * Merge joins two copies by identifier and reports newly gained pieces as merge events.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerTrackPieceUnlockModel
{
    public List<PlayerTrackPieceUnlock> data = new List<PlayerTrackPieceUnlock>();

    public PlayerTrackPieceUnlockModel()
    {

    }

    public PlayerTrackPieceUnlockModel(List<PlayerTrackPieceUnlock> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Returns the first entry with the identifier, or null.
    /// </summary>
    public PlayerTrackPieceUnlock GetById(string identifier)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].identifier == identifier)
            {
                return data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The sheet decides first: a piece the sheet calls not unlockable is never unlocked even if
    /// recorded, and a start piece needs no entry.
    /// </summary>
    public bool IsPieceUnlocked(string identifier)
    {
        DataTrackPieceModel dataModel = GameController.DataSheet.TrackPieces;
        if (!dataModel.IsUnlockable(identifier))
        {
            return false;
        }

        if (dataModel.IsUnlockedAtStart(identifier))
        {
            return true;
        }

        PlayerTrackPieceUnlock unlock = GetById(identifier);

        if (unlock != null && unlock.isUnlocked == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the flag on an existing entry, or appends a new one if there is none. Pieces the sheet won't
    /// unlock return false with nothing added or queued.
    /// </summary>
    public bool UnlockPiece(string identifier, string reason, string location)
    {
        DataTrackPieceModel dataModel = GameController.DataSheet.TrackPieces;
        if (!dataModel.IsUnlockable(identifier))
        {
            return false;
        }

        PlayerTrackPieceUnlock unlock = GetById(identifier);
        if (unlock != null)
        {
            unlock.isUnlocked = true;
        }
        else
        {
            data.Add(new PlayerTrackPieceUnlock(identifier, true));
        }

        //Add temp wallet event - may be many, and not tied to server response.
        SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

        return true;
    }

    public void UnlockAllPieces(string reason, string location)
    {
        // Sends every sheet piece not yet unlocked through UnlockPiece, which skips pieces that are not unlockable.
        var pieces = GameController.DataSheet.TrackPieces.data;

        for (int i = 0; i < pieces.Count; i++)
        {
            if (!IsPieceUnlocked(pieces[i].identifier))
            {
                UnlockPiece(pieces[i].identifier, reason, location);
            }
        }
    }

    /// <summary>
    /// Starts from primary's own list, so additions also land in primary. A piece in both copies is
    /// unlocked if either copy unlocks it, with a merge event only when secondary supplies the
    /// unlock. A piece that only secondary has is appended and queued as a merge event whatever its
    /// flag.
    /// </summary>
    public static PlayerTrackPieceUnlockModel Merge(PlayerTrackPieceUnlockModel primary, PlayerTrackPieceUnlockModel secondary)
    {
        PlayerTrackPieceUnlockModel output = new PlayerTrackPieceUnlockModel(primary.data);
        for (int i = 0; i < secondary.data.Count; i++)
        {
            int j = 0;
            for (; j < output.data.Count; j++)
            {
                if (output.data[j].identifier == secondary.data[i].identifier)
                {
                    break;
                }
            }

            string merge_track_id = secondary.data[i].identifier; // Convert to normal string for wallet

            if (j < output.data.Count)
            {
                PlayerTrackPieceUnlock unlock_primary = output.data[j];
                PlayerTrackPieceUnlock unlock_secondary = secondary.data[i];
                if (unlock_primary.isUnlocked == false && unlock_secondary.isUnlocked == true)
                {
                    //Add temp wallet event - this is based on the queue wallet event, and really shouldn't be more than 1 ever really.
                    // Not being sure if it's best in terms of currency accuracy though.
                    SpilWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", merge_track_id, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);
                }

                unlock_primary.isUnlocked = unlock_primary.isUnlocked || unlock_secondary.isUnlocked;

            }
            else
            {
                output.data.Add(secondary.data[i]);

                //Add temp wallet event - this is based on the queue wallet event, and really shouldn't be more than 1 ever really.
                // Not being sure if it's best in terms of currency accuracy though.
                SpilWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", merge_track_id, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

            }
        }

        return output;
    }
}
