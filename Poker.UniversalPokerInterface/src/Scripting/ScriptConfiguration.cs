/*
 * Carries the settings for one scripted run as plain settable properties; only accuracy,
 * go-seconds, save directory and the three merge thresholds get defaults, so everything else
 * starts null, zero or false.
 */
using System.Collections.Generic;

namespace Poker.UniversalPokerInterface.Scripting {
    public class ScriptConfiguration {
        /// <summary>
        /// No initializer, so this list, both range arrays and the boards list are null until
        /// assigned.
        /// </summary>
        public List<BettingConfiguration> BettingConfigurations { get; set; }
        public float[] OopRange { get; set; }
        public float[] IpRange { get; set; }
        public List<List<string>> Boards { get; set; }
        public float StartingPot { get; set; }
        public float StartingEffStack { get; set; }
        public float MinBetInChips { get; set; }
        public float RakePercentOfPot { get; set; }
        public float RakeCapInChips { get; set; }
        public float Accuracy { get; set; } = 0.5f;
        public float GoSeconds { get; set; } = -1;
        public string SaveDirectory { get; set; } = string.Empty;
        public SaveType SaveType { get; set; }
        public int Threads { get; set; }
        /// <summary>
        /// Bet merging defaults lower (0.12) than the raise and 3-bet-plus thresholds (0.20); no
        /// range checks apply here.
        /// </summary>
        public float MergeThresholdBet { get; set; } = 0.12f;
        public float MergeThresholdRaise { get; set; } = 0.20f;
        public float MergeThreshold3betPlus { get; set; } = 0.20f;
        public bool IsFirstBetADonk { get; set; }
    }
}
