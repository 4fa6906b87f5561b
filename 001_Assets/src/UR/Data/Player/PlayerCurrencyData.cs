/*
 * Serializable wallet holding gold, diamond and ticket amounts, a latest update timestamp, and a
 * separate change-since-update counter for each currency, all in obscured types.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

namespace UR.Data.Player
{
    [Serializable]
    public class PlayerCurrencyData
    {		
        public ObscuredInt goldAmount;
        public ObscuredInt diamondAmount;
        public ObscuredInt ticketAmount;
        public ObscuredLong latestUpdateTimeUTC;
        public ObscuredInt diffGoldSinceUpdate;
        public ObscuredInt diffDiamondsSinceUpdate;
        public ObscuredInt diffTicketsSinceUpdate;
    }
}
