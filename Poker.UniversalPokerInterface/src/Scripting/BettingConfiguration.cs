/*
 * Plain settings holder with no logic of its own. Numbers and flags default to zero and false, and
 * every size list starts empty, so a band only needs the values it changes. Lists are kept per
 * seat, street and bet kind, and the OOP side has a donk list per street that the IP side lacks.
 * Bands reach the script generator as a list; the console example passes a single band.
 */
using System.Collections.Generic;

namespace Poker.UniversalPokerInterface.Scripting {
    /// <summary>
    /// Bet sizes and all-in rules used while the stack-to-pot ratio lies between MinSpr and
    /// MaxSpr. Sizes use the generator's syntax (pot percent, or a number ending in m, x, c, e or g);
    /// all-in thresholds and AddAllinIfLessThanPercentOfPot are percents; a betting cap of 0 means none.
    /// </summary>
    public class BettingConfiguration {
        /// <summary>
        /// With MinSpr left at 0, a band that sets only MaxSpr spans every ratio from 0 up to that
        /// value; the console example does this with 100.
        /// </summary>
        public float MinSpr { get; set; }
        public float MaxSpr { get; set; }
        public int BettingCapFlop { get; set; }
        public int BettingCapTurn { get; set; }
        public int BettingCapRiver { get; set; }
        public float AllinThresholdStartingStack { get; set; }
        public float AllinThresholdCurrentStack { get; set; }
        public float AddAllinIfLessThanPercentOfPot { get; set; }
        /// <summary>
        /// These are six separate add-all-in flags, one per seat and street, and each stays false
        /// unless set.
        /// </summary>
        public bool OopAddAllinFlop { get; set; }
        public bool OopAddAllinTurn { get; set; }
        public bool OopAddAllinRiver { get; set; }
        public bool IpAddAllinFlop { get; set; }
        public bool IpAddAllinTurn { get; set; }
        public bool IpAddAllinRiver { get; set; }

        /// <summary>
        /// Each list holds size strings, such as the "50" and "75" the console example uses for
        /// bets.
        /// </summary>
        public List<string> OopFlopBetSizes { get; set; } = new();
        public List<string> OopFlopRaiseSizes { get; set; } = new();
        public List<string> OopFlop3BetSizes { get; set; } = new();
        public List<string> OopFlop4BetPlusSizes { get; set; } = new();
        public List<string> OopFlopDonkSizes { get; set; } = new();
        public List<string> OopTurnBetSizes { get; set; } = new();
        public List<string> OopTurnRaiseSizes { get; set; } = new();
        public List<string> OopTurn3BetSizes { get; set; } = new();
        public List<string> OopTurn4BetPlusSizes { get; set; } = new();
        public List<string> OopTurnDonkSizes { get; set; } = new();
        public List<string> OopRiverBetSizes { get; set; } = new();
        public List<string> OopRiverRaiseSizes { get; set; } = new();
        public List<string> OopRiver3BetSizes { get; set; } = new();
        public List<string> OopRiver4BetPlusSizes { get; set; } = new();
        public List<string> OopRiverDonkSizes { get; set; } = new();

        /// <summary>
        /// The IP lists mirror the OOP ones except that they have no donk sizes.
        /// </summary>
        public List<string> IpFlopBetSizes { get; set; } = new();
        public List<string> IpFlopRaiseSizes { get; set; } = new();
        public List<string> IpFlop3BetSizes { get; set; } = new();
        public List<string> IpFlop4BetPlusSizes { get; set; } = new();
        public List<string> IpTurnBetSizes { get; set; } = new();
        public List<string> IpTurnRaiseSizes { get; set; } = new();
        public List<string> IpTurn3BetSizes { get; set; } = new();
        public List<string> IpTurn4BetPlusSizes { get; set; } = new();
        public List<string> IpRiverBetSizes { get; set; } = new();
        public List<string> IpRiverRaiseSizes { get; set; } = new();
        public List<string> IpRiver3BetSizes { get; set; } = new();
        public List<string> IpRiver4BetPlusSizes { get; set; } = new();
    }
}
