using System.Collections.Generic;
using Poker.UniversalPokerInterface.Scripting;

namespace Poker.UniversalSolver.Scripting
{
    public class ScriptConfiguration
    {
        /// <summary>
        /// The accuracy the solver stops at, as a percent of the starting pot: the default 0.5 stops
        /// at 0.5% of the pot.
        /// </summary>
        public float Accuracy { get; set; } = 0.5f;

        /// <summary>
        /// Bet sizing options for the tree.
        /// </summary>
        public List<BettingConfiguration> BettingConfigurations { get; set; }

        /// <summary>
        /// Range for the out of position player. Set all values to 1 to have a full range.
        /// </summary>
        public float[] OopRange { get; set; }

        /// <summary>
        /// Range for the in position player. Set all values to 1 to have a full range.
        /// </summary>
        public float[] IpRange { get; set; }

        /// <summary>
        /// Each inner list is one board to solve.
        /// </summary>
        public List<List<string>> Boards { get; set; }

        /// <summary>
        /// The starting pot, measured in chips.
        /// </summary>
        public float StartingPot { get; set; }

        /// <summary>
        /// The starting stack, , measured in chips.
        /// </summary>
        public float StartingEffStack { get; set; }

        /// <summary>
        /// Smallest bet allowed in the tree, in chips.
        /// </summary>
        public float MinBetInChips { get; set; }

        /// <summary>
        /// Rake is taken as this fraction of the pot, up to RakeCapInChips.
        /// </summary>
        public float RakePercentOfPot { get; set; }

        public float RakeCapInChips { get; set; }

        public SaveType SaveType { get; set; }

        /// <summary>
        /// Worker thread count handed to the solver.
        /// </summary>
        public int Threads { get; set; }

        /// <summary>
        /// Empty by default, meaning no directory is set.
        /// </summary>
        public string SaveDirectory { get; set; } = string.Empty;

        /// <summary>
        /// For flop trees it's useful to denote the first bet as a donk so it can be stored separately. Things get a little confusing 
        /// otherwise since this isn't doable purely by parsing otherwise.
        /// </summary>
        public bool IsFirstBetADonk { get; set; }

        /// <summary>
        /// This is the ONLY setting that is changeable after script parsing, and will only affect
        /// the number of seconds that a solve will run for.
        /// </summary>
        public float GoSeconds { get; set; } = -1f;

        /// <summary>
        /// Defaults to 12%, the minimum relative gap between two bet sizes for both to be kept.
        /// </summary>
        public float MinPercentBetSizeDiff { get; set; } = 12f;
    }
}
