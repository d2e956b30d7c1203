/*
 * Reads colon-separated solver node ids and replays them seat by seat to answer questions about a
 * node. Each token is a root marker (r, 0), a fold, a call or check, a bet written as b plus an
 * amount, or a card token. Each replay starts from PokerHelper.GetAbsolutePositions for the table
 * size and straddle. On a fold it drops the seat without advancing the turn index, and it wraps
 * the index at the end of the list. Most replays also put the survivors in postflop order with
 * GetPostflopOrder at the flop and restart at the first seat on each card token. The chip tables
 * from GetPlayersChipsOutPreflop, GetPlayersChipsOutPostflop and GetPlayersChipsOut2 map action
 * prefixes to per-seat snapshots, which the label, last-action and pot methods look up, while
 * GetNodeType tracks stacks in big blinds.
 */
using Poker.Enums;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Poker.UniversalSolver
{
    /// <summary>
    /// Holds only static helpers; every method works from the node id string and table settings
    /// passed in and keeps no state between calls.
    /// </summary>
    public class NodeId
    {
        /// <summary>
        /// Rewrites bet tokens from chip amounts into big blinds and leaves every other token
        /// unchanged, so later arithmetic can compare amounts against stacks given in big blinds.
        /// </summary>
        public static string ConvertNodeIdToBbs(string nodeId, float bbChipsPre, float bbChipsPost)
        {
            var nodeActions = nodeId.Split(':');
            var newNodeActions = new List<string>();

            bool isPreflop = true;
            foreach (var nodeAction in nodeActions)
            {
                // The first card token switches all later bets to the postflop big blind; the card
                // token itself is kept as written.
                if (PokerHelper.CARD_REGEX.IsMatch(nodeAction))
                {
                    isPreflop = false;
                    newNodeActions.Add(nodeAction);
                    continue;
                }
                // Non-bet tokens such as r, 0, c and f pass through; only a lowercase b marks a
                // bet here, and an empty token would make the [0] index throw.
                if (nodeAction[0] != 'b')
                {
                    newNodeActions.Add(nodeAction);
                    continue;
                }
                var bbChips = isPreflop ? bbChipsPre : bbChipsPost;
                // Example: b250 with bbChipsPre 100 becomes b2.5, and after the flop b330 with
                // bbChipsPost 50 becomes b6.6; InvariantCulture keeps the decimal point a dot both
                // when parsing and when writing.
                var size = Math.Round(float.Parse(nodeAction[1..], CultureInfo.InvariantCulture) / bbChips, 2);
                newNodeActions.Add($"b{size.ToString(CultureInfo.InvariantCulture)}");
            }
            return string.Join(':', newNodeActions);
        }

        /// <summary>
        /// Produces one label per preflop action, "FOLD", "CHECK", "CALL" or "RAISE &lt;chips&gt;",
        /// by replaying the id over the preflop seat order, with raise amounts read from the
        /// GetPlayersChipsOutPreflop table.
        /// </summary>
        public static List<string> GetActionLabelsFromPreflopNodeId(string nodeId, int tableSize, float sbChips, float bbChips, float ante, StraddleType straddleType)
        {
            // Upper-casing makes the prefix keys built below match the upper-cased keys of the
            // chip table.
            nodeId = nodeId.ToUpperInvariant();
            var playersChipsOut = GetPlayersChipsOutPreflop(nodeId, tableSize, sbChips, bbChips, ante, straddleType);
            var positions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);

            var actions = new List<string>();
            int positionIndex = 0;
            string nodeSoFar = "";
            // The id is cut at card tokens and each segment is replayed in turn; nodeSoFar joins
            // tokens across segments but leaves the cards out.
            foreach (var streetNodeId in PokerHelper.CARD_REGEX.Split(nodeId).Where(x => !string.IsNullOrEmpty(x)).ToList().Select(x => x.Trim(':')))
            {
                // raiseDetected is kept per segment and decides whether the big blind's C is a
                // check, when no raise has happened yet, or a call.
                bool raiseDetected = false;
                foreach (var id in streetNodeId.Split(':'))
                {
                    nodeSoFar += nodeSoFar.Length == 0 ? id : ":" + id;
                    // R and 0 are root markers, not seat actions, so they neither produce a label
                    // nor move the turn.
                    if (id == "R" || id == "0")
                        continue;
                    if (positionIndex >= positions.Count)
                        positionIndex = 0;
                    var position = positions[positionIndex];
                    if (id == "F")
                    {
                        actions.Add("FOLD");
                        // Removing the folder slides the next seat into the same index, so the
                        // index is not advanced.
                        positions.RemoveAt(positionIndex);
                        continue;
                    }
                    else if (id == "C")
                    {
                        actions.Add(position == AbsolutePosition.BigBlind && !raiseDetected ? "CHECK" : "CALL");
                    }
                    else if (id[0] == 'B')
                    {
                        var actionType = "RAISE";
                        // Column 0 of the snapshot is the raise size plus the ante, e.g. B2.5 with
                        // ante 0.1 gives "RAISE 2.6".
                        var size = playersChipsOut[nodeSoFar][positions[positionIndex]][0];
                        actions.Add($"{actionType} {size}");
                        raiseDetected = true;
                    }
                    // Every non-fold token, including an unrecognized one, passes the turn to the
                    // next seat, wrapping to the first.
                    positionIndex++;
                    if (positionIndex >= positions.Count)
                        positionIndex = 0;
                }
            }
            return actions;
        }

        /// <summary>
        /// Postflop order follows the enum's numeric values, except heads-up, where the big blind
        /// acts first.
        /// </summary>
        private static List<AbsolutePosition> GetPostflopOrder(IEnumerable<AbsolutePosition> positions, int tableSize) =>
            [.. tableSize == 2 ? positions.OrderByDescending(x => (int)x) : positions.OrderBy(x => (int)x)];

        /// <summary>
        /// Labels postflop actions: C is CHECK until someone bets on the street and CALL after
        /// that, and B is BET for the first bet on a street and RAISE after it; amounts are the
        /// chips added by that action, taken from GetPlayersChipsOutPostflop.
        /// </summary>
        public static List<string> GetActionLabelsFromPostflopNodeId(string nodeId, List<AbsolutePosition> positions, StraddleType straddleType, int tableSize = 0)
        {
            nodeId = nodeId.ToUpperInvariant();
            // The collection expression in GetPostflopOrder builds a new list, so the removals
            // below do not change the caller's list.
            positions = GetPostflopOrder(positions, tableSize);
            var playersChipsOut = GetPlayersChipsOutPostflop(nodeId, positions, straddleType, tableSize);
            var actions = new List<string>();
            int positionIndex = 0;
            string nodeSoFar = "";
            var isOpenDetected = false;
            foreach (var id in nodeId.Split(':'))
            {
                nodeSoFar += nodeSoFar.Length == 0 ? id : ":" + id;
                // The seat is read before the token is classified, so positions must not be empty
                // at this point.
                var position = positions[positionIndex];
                if (id == "F")
                {
                    actions.Add("FOLD");
                    // After the removal the index wraps to the first seat if the folder was last
                    // in the order.
                    positions.RemoveAt(positionIndex);
                    if (positionIndex >= positions.Count)
                        positionIndex = 0;
                    continue;
                }
                else if (id == "C")
                {
                    actions.Add(isOpenDetected ? "CALL" : "CHECK");
                }
                else if (id[0] == 'B')
                {
                    var actionType = isOpenDetected ? "RAISE" : "BET";
                    // Column 0 is the chips added by this action, not the street total: after one
                    // seat bets B2, a seat with nothing in that raises with B6 is labelled 6, but
                    // the first bettor re-raising with B10 is labelled 8.
                    var size = playersChipsOut[nodeSoFar][positions[positionIndex]][0];
                    actions.Add($"{actionType} {size}");
                    isOpenDetected = true;
                }
                else
                {
                    // Any other token, such as a turn or river card, starts a new betting round,
                    // so no bet is open and the first seat in postflop order acts.
                    isOpenDetected = false;
                    positionIndex = 0;
                    continue;
                }
                positionIndex++;
                if (positionIndex >= positions.Count)
                    positionIndex = 0;
            }
            return actions;
        }

        /// <summary>
        /// Replays only the preflop segment and returns the seats that have not folded, still in
        /// preflop order; the callers put them in postflop order themselves.
        /// </summary>
        private static List<AbsolutePosition> RemovePreflopFoldedPlayers(string nodeId, int tableSize, StraddleType straddleType = StraddleType.None)
        {
            nodeId = nodeId.ToUpperInvariant();
            var cardExpression = "[AKQJTakqjt98765432][SDHCsdhc]";
            // The split happens where three card patterns occur back to back, so element 0 is
            // everything before the flop cards.
            var preflopStreetNodes = Regex.Split(nodeId, cardExpression + cardExpression + cardExpression, RegexOptions.IgnoreCase).
                Where(x => !string.IsNullOrEmpty(x)).ToList().Select(x => x.Trim(':')).ToList();
            var positions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);
            int positionIndex = 0;
            foreach (var id in preflopStreetNodes[0].Split(':'))
            {
                if (id == "R" || id == "0")
                    continue;
                if (positionIndex >= positions.Count)
                    positionIndex = 0;
                if (id == "F")
                {
                    // As in the label replay, removing the folder brings the next seat to the same
                    // index.
                    positions.RemoveAt(positionIndex);
                    continue;
                }
                positionIndex++;
                if (positionIndex >= positions.Count)
                    positionIndex = 0;
            }
            return positions;
        }

        /// <summary>
        /// Node ids are in the format of 'r:0:b0.33:c:7c:6h:5d:c:c:c:b0.5:c:Kd:th:Js:8s:7d:7h:b2.0:f', for example
        /// </summary>
        public static List<string> GetActionLabelsFromNodeId(string nodeId, int tableSize, float sbPreChips, float bbPreChips,
            float ante, StraddleType straddleType)
        {
            var preflopCardExpression = "[AKQJTakqjt98765432][SDHCsdhc]";
            var postflopCardExpression = "[AKQJTakqjt98765432][SDHCsdhc]";
            // Uses the same three-card split as RemovePreflopFoldedPlayers, so streets[0] is the
            // preflop part and streets[1] is everything after the flop cards, later card tokens
            // included.
            var streets = Regex.Split(nodeId, preflopCardExpression + postflopCardExpression + postflopCardExpression, RegexOptions.IgnoreCase).Where(x => !string.IsNullOrEmpty(x)).ToList().Select(x => x.Trim(':')).ToList();
            var preflopNodeId = streets[0];


            // When a flop is present only the postflop actions are labelled, and the preflop
            // labels are not part of the result.
            if (streets.Count > 1)
            {
                var postflopNodeId = streets[1];
                // Only preflop folds are replayed here, in the straddle's preflop seat order.
                var positions = RemovePreflopFoldedPlayers(preflopNodeId, tableSize, straddleType);

                return GetActionLabelsFromPostflopNodeId(postflopNodeId, positions, straddleType, tableSize);
            }
            // Without a flop the whole id is labelled as preflop.
            return GetActionLabelsFromPreflopNodeId(preflopNodeId, tableSize, sbPreChips, bbPreChips, ante, straddleType);

        }

        /// <summary>
        /// Builds, for every prefix of the id, a copy of each seat's chips on the current street
        /// and in total, covering all streets in one pass; unlike the other tables, keys keep the
        /// id's original casing and action tokens are matched in lowercase.
        /// </summary>
        public static Dictionary<string, Dictionary<AbsolutePosition, ChipsOut>> GetPlayersChipsOut2(string nodeId,
            int tableSize, float sbChipsPre, float bbChipsPre, float ante, StraddleType straddleType, float bbChipsPost = 0)
        {
            var chips = new Dictionary<string, Dictionary<AbsolutePosition, ChipsOut>>();
            var runningChipsOut = new Dictionary<AbsolutePosition, ChipsOut>();
            // The preflop, flop and turn amounts per seat are saved as each street closes, so
            // Total on a later street can be rebuilt as the current amount plus the earlier ones.
            var preflopChipsOut = new Dictionary<AbsolutePosition, float>();
            var flopChipsOut = new Dictionary<AbsolutePosition, float>();
            var turnChipsOut = new Dictionary<AbsolutePosition, float>();
            var positions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);
            // With a single straddle the last seat in the preflop order posts 2 big blinds; with a
            // double straddle the last two seats post 4 and 2 big blinds.
            var straddle1Position = positions.ElementAtOrDefault(positions.Count - 2);
            var straddle2Position = positions.Last();
            foreach (var position in positions)
            {
                flopChipsOut.Add(position, 0);

                var playerInitialChips = position switch
                {
                    AbsolutePosition.SmallBlind => sbChipsPre,
                    AbsolutePosition.BigBlind => bbChipsPre,
                    _ => 0
                };
                // Every seat starts with the ante in both its street amount and its total.
                playerInitialChips += ante;

                if (straddleType == StraddleType.Straddle1 && position == straddle2Position)
                {
                    playerInitialChips += bbChipsPre * 2;
                }
                if (straddleType == StraddleType.Straddle2)
                {
                    if (position == straddle2Position)
                    {
                        playerInitialChips += bbChipsPre * 4;
                    }
                    else if (position == straddle1Position)
                    {
                        playerInitialChips += bbChipsPre * 2;
                    }
                }
                // The blitz straddle is posted by the WitOrFifthPosition seat, whatever its place
                // in the order.
                if (position == AbsolutePosition.WitOrFifthPosition && straddleType == StraddleType.BlitzStraddle)
                {
                    playerInitialChips += bbChipsPre * 2;
                }

                runningChipsOut.Add(position, new ChipsOut(playerInitialChips, playerInitialChips));
            }


            // Bet sizes are scaled by bbChipsPost / bbChipsPre when a postflop big blind is given,
            // e.g. bbChipsPre 1 and bbChipsPost 2 turn b3 into 6 chips; with bbChipsPost 0 the
            // factor is 1.
            var bbChipsPostRelativeToPre = bbChipsPost > 0 ? (bbChipsPost / bbChipsPre) : 1;
            // Starting lastAction at the big blind lets a preflop c before any bet be booked as a
            // call of the big blind.
            var lastAction = bbChipsPre * bbChipsPostRelativeToPre;
            var nodeSoFar = new List<string>();
            var ids = nodeId.Split(':');
            var i = 0;
            bool streetCompleted = false;
            foreach (var id in ids)
            {
                nodeSoFar.Add(id);
                var key = string.Join(':', nodeSoFar);

                // The index wraps here, before use, because the fold branch removes seats without
                // advancing it.
                if (i >= positions.Count)
                    i = 0;
                var position = positions[i];

                // The first card token marks the end of preflop: each seat's preflop amount is
                // saved, seats are reordered for postflop, and current-street chips are cleared.
                if (!streetCompleted && PokerHelper.CARD_REGEX.IsMatch(id))
                {
                    foreach (var seat in positions)
                        preflopChipsOut[seat] = runningChipsOut[seat].CurrentStreet;
                    streetCompleted = true;
                    positions = GetPostflopOrder(positions, tableSize);
                    i = 0;
                    lastAction = 0;
                    ResetCurrentStreetChips(runningChipsOut);
                    chips[key] = runningChipsOut.Select(x => x).ToDictionary(x => x.Key, x => new ChipsOut(x.Value.CurrentStreet, x.Value.Total));
                    continue;
                }

                // GetStreet counts card matches in the whole prefix, so the turn card gives Turn
                // and the river card gives River; a prefix whose card count is not 0, 3, 4 or 5
                // throws.
                var street = GetStreet(key);
                if (PokerHelper.CARD_REGEX.IsMatch(id))
                {
                    // On reaching the turn the finished flop's amounts are saved; on reaching the
                    // river the turn's amounts are saved.
                    if (street == Street.Turn)
                    {
                        foreach (var seat in positions)
                        {
                            flopChipsOut[seat] = runningChipsOut[seat].CurrentStreet;
                        }
                    }
                    if (street == Street.River)
                    {
                        foreach (var seat in positions)
                        {
                            turnChipsOut[seat] = runningChipsOut[seat].CurrentStreet;
                        }
                    }
                    // A new street has no open bet and starts at the first seat; CurrentStreet is
                    // cleared while Total is kept.
                    lastAction = 0;
                    i = 0;
                    ResetCurrentStreetChips(runningChipsOut);
                    chips[key] = runningChipsOut.Select(x => x).ToDictionary(x => x.Key, x => new ChipsOut(x.Value.CurrentStreet, x.Value.Total));
                }
                else if (id == "f")
                {
                    // The folder's chips stay in runningChipsOut, so snapshots and pot sums keep
                    // counting them; only the turn order drops the seat.
                    positions.RemoveAt(i);
                    chips[key] = runningChipsOut.Select(x => x).ToDictionary(x => x.Key, x => new ChipsOut(x.Value.CurrentStreet, x.Value.Total));
                    continue;
                }
                else
                {
                    // A c while lastAction is 0 is a check and changes no chips.
                    if (id == "c" && lastAction > 0)
                    {
                        if (!streetCompleted)
                        {
                            runningChipsOut[positions[i]].CurrentStreet = lastAction;
                            runningChipsOut[positions[i]].Total = lastAction + ante;
                        }
                        else if (street == Street.Flop)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            // Total is rebuilt from the street amount plus the saved earlier
                            // amounts, e.g. a flop call of 5 after 3 preflop gives CurrentStreet 5
                            // and Total 8.
                            runningChipsOut[position].Total = lastAction + preflopChipsOut[position];
                        }
                        else if (street == Street.Turn)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + preflopChipsOut[position] + flopChipsOut[position];
                        }
                        else if (street == Street.River)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + turnChipsOut[position] + flopChipsOut[position] + preflopChipsOut[position];
                        }
                    }
                    else if (id[0] == 'b')
                    {
                        var size = id[1..];
                        // A b amount is the seat's total for the street, not an increment, so it
                        // replaces CurrentStreet rather than adding to it.
                        lastAction = float.Parse(size, CultureInfo.InvariantCulture) * bbChipsPostRelativeToPre;

                        if (!streetCompleted)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + ante;
                        }
                        else if (street == Street.Flop)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + preflopChipsOut[position];
                        }
                        else if (street == Street.Turn)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + preflopChipsOut[position] + flopChipsOut[position];
                        }
                        else if (street == Street.River)
                        {
                            runningChipsOut[position].CurrentStreet = lastAction;
                            runningChipsOut[position].Total = lastAction + turnChipsOut[position] + flopChipsOut[position] + preflopChipsOut[position];
                        }
                    }
                    // The r and 0 root tokens get a snapshot but do not move the turn.
                    if (id != "r" && id != "0")
                        i++;
                    // Each snapshot builds new ChipsOut objects, so later changes to
                    // runningChipsOut do not alter prefixes already stored.
                    chips[key] = runningChipsOut.Select(x => x).ToDictionary(x => x.Key, x => new ChipsOut(x.Value.CurrentStreet, x.Value.Total));
                }
            }

            return chips;
        }

        /// <summary>
        /// Sets only the CurrentStreet property on each existing object; no dictionary entry is
        /// replaced, so writing while enumerating is allowed, and Total is untouched.
        /// </summary>
        private static void ResetCurrentStreetChips(Dictionary<AbsolutePosition, ChipsOut> chipsOut)
        {
            foreach (var kvp in chipsOut)
            {
                chipsOut[kvp.Key].CurrentStreet = 0;
            }
        }

        /// <summary>
        /// Builds the preflop table keyed by upper-cased prefixes. Each seat maps to a two-element
        /// list whose entries are kept equal here: first its blind, straddle and ante posts, and
        /// later its latest amount to match plus the ante.
        /// </summary>
        private static Dictionary<string, Dictionary<AbsolutePosition, List<float>>> GetPlayersChipsOutPreflop(string nodeId,
            int tableSize, float sbChips, float bbChips, float ante, StraddleType straddleType)
        {
            var chips = new Dictionary<string, Dictionary<AbsolutePosition, List<float>>>();
            nodeId = nodeId.ToUpperInvariant();
            var positions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);
            var dictionary = new Dictionary<AbsolutePosition, List<float>>();
            var straddle1Position = positions.ElementAtOrDefault(positions.Count - 2);
            var straddle2Position = positions.Last();
            foreach (var position in positions)
            {
                var chipsOut = position switch
                {
                    AbsolutePosition.SmallBlind => sbChips,
                    AbsolutePosition.BigBlind => bbChips,
                    _ => 0
                };
                chipsOut += ante;

                if (straddleType == StraddleType.Straddle1 && position == straddle2Position)
                {
                    chipsOut += bbChips * 2;
                }
                if (straddleType == StraddleType.Straddle2)
                {
                    if (position == straddle2Position)
                    {
                        chipsOut += bbChips * 4;
                    }
                    else if (position == straddle1Position)
                    {
                        chipsOut += bbChips * 2;
                    }
                }
                if (position == AbsolutePosition.WitOrFifthPosition && straddleType == StraddleType.BlitzStraddle)
                {
                    chipsOut += bbChips * 2;
                }

                dictionary.Add(position, [chipsOut, chipsOut]);
            }

            // The bare root returns only the posted blinds, straddles and antes under the key R:0;
            // for longer ids no R or R:0 key is written.
            if (nodeId == "R:0")
            {
                chips[nodeId] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
                return chips;
            }

            int i = 0;
            // raiseSize starts at the big blind, so a call before any raise matches the big blind.
            float raiseSize = bbChips;
            string nodeSoFar = "";
            var ids = nodeId.Split(':');
            for (var j = 0; j < ids.Length; j++)
            {
                var id = ids[j];
                nodeSoFar += j == 0 ? id : ":" + id;

                if (id == "R" || id == "0")
                    continue;
                if (i >= positions.Count)
                    i = 0;
                var position = positions[i];
                if (id == "F")
                {
                    positions.RemoveAt(i);
                    // A fold stores a snapshot without advancing the index, and the folder keeps
                    // its last values in the table.
                    chips[nodeSoFar] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
                    continue;
                }
                else if (id == "C")
                {
                    // A call sets the seat to the amount to match plus the ante, e.g. with bbChips
                    // 1 and ante 0.1 an unraised call gives [1.1, 1.1].
                    dictionary[position][0] = raiseSize + ante;
                    dictionary[position][1] = raiseSize + ante;
                }
                else if (id[0] == 'B')
                {
                    // Example: after B2.5 with ante 0.1 the raiser holds [2.6, 2.6], and later
                    // callers are also set to 2.6.
                    raiseSize = float.Parse(id[1..], CultureInfo.InvariantCulture);
                    dictionary[position][0] = raiseSize + ante;
                    dictionary[position][1] = raiseSize + ante;
                }
                // The index advances here but wraps only at the top of the next iteration.
                i++;
                // ToList copies each list, so stored snapshots are not changed by later writes.
                chips[nodeSoFar] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
            }

            return chips;
        }

        /// <summary>
        /// Builds the postflop table for the given seats: column 0 is the chips the seat added with
        /// its latest action and column 1 its running total on the current street.
        /// </summary>
        private static Dictionary<string, Dictionary<AbsolutePosition, List<float>>> GetPlayersChipsOutPostflop(string postflopNodeId, List<AbsolutePosition> positions, StraddleType straddleType, int tableSize)
        {
            var chips = new Dictionary<string, Dictionary<AbsolutePosition, List<float>>>();
            postflopNodeId = postflopNodeId.ToUpperInvariant();
            // Reordering produces a new list, so removing folders here does not affect the
            // caller's list.
            positions = GetPostflopOrder(positions, tableSize);
            var dictionary = new Dictionary<AbsolutePosition, List<float>>();
            foreach (var position in positions)
            {
                dictionary.Add(position, [0, 0]);
            }

            int i = 0;
            string nodeSoFar = "";
            float raiseSize = 0;
            foreach (var id in postflopNodeId.Split(':'))
            {
                nodeSoFar += nodeSoFar.Length == 0 ? id : ":" + id;
                var position = positions[i];

                if (id == "F")
                {
                    // The fold snapshot is taken before the removal, and the folder remains in the
                    // dictionary with its last values.
                    chips[nodeSoFar] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
                    positions.RemoveAt(i);
                    if (i >= positions.Count)
                        i = 0;
                    continue;
                }
                if (id == "C")
                {
                    // A check, with no open bet, leaves the seat as it was.
                    if (raiseSize > 0)
                    {
                        // Example: a seat that bet 2 and now faces a raise to 6 adds 6 − 2 = 4
                        // with its call and reaches a total of 6.
                        dictionary[position][0] = raiseSize - dictionary[position][1];
                        dictionary[position][1] = raiseSize;
                    }
                }
                else if (id[0] == 'B')
                {
                    raiseSize = float.Parse(id[1..], CultureInfo.InvariantCulture);
                    // A seat that already has chips in adds only the difference, e.g. 2 in and
                    // then B10 gives [8, 10].
                    dictionary[position][0] = raiseSize - dictionary[position][1];
                    dictionary[position][1] = raiseSize;
                }
                else
                {
                    // A card token starts a new street: the raise and the per-seat street totals reset
                    // and the first seat acts.
                    raiseSize = 0;
                    i = 0;
                    // Column 0 is left as it was, so until a seat acts on the new street it still
                    // shows its last addition from the previous one.
                    foreach (var seatChips in dictionary.Values)
                        seatChips[1] = 0;
                    chips[nodeSoFar] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
                    continue;
                }
                i++;
                // The turn wraps back to the first seat after the last one.
                if (i > (positions.Count - 1))
                    i = 0;

                chips[nodeSoFar] = dictionary.ToDictionary(x => x.Key, x => x.Value.ToList());
            }

            return chips;
        }

        /// <summary>
        /// Node ids are in the format of 'r:0:b0.33:c:7c:6h:5d:c:c:c:b0.5:c:Kd:th:Js:8s:7d:7h:b2.0:f', for example
        /// </summary>
        public static Dictionary<string, Dictionary<AbsolutePosition, List<float>>> GetPlayersChipsOut(string nodeId, int tableSize,
            float sbPreflopChips, float bbPreflopChips, float ante, StraddleType straddleType)
        {
            // Returns the chip table for the node: the preflop table for ids without a flop, and
            // otherwise the postflop table with each key rewritten to include the preflop part.
            nodeId = nodeId.ToUpperInvariant();
            var preflopCardExpression = "[AKQJTakqjt98765432][SDHCsdhc]";
            var postflopCardExpression = "[AKQJTakqjt98765432][SDHCsdhc]";
            var allCardExpression = preflopCardExpression + postflopCardExpression + postflopCardExpression;
            var streets = Regex.Split(nodeId, allCardExpression, RegexOptions.IgnoreCase).Where(x => !string.IsNullOrEmpty(x)).ToList().Select(x => x.Trim(':')).ToList();
            var preflopNodeId = streets[0];
            // A single segment together with a card match means the id ends at the flop cards; the
            // result then holds only that id, with every seat still in the hand at [0, 0].
            if (streets.Count == 1 && PokerHelper.CARD_REGEX.IsMatch(nodeId))
            {
                var positions = RemovePreflopFoldedPlayers(preflopNodeId, tableSize, straddleType);

                return new Dictionary<string, Dictionary<AbsolutePosition, List<float>>>
                {
                    { nodeId, positions.ToDictionary(x => x, x => new List<float> { 0, 0 }) }
                };
            }

            if (streets.Count > 1)
            {
                var postflopNodeId = streets[1];
                var positions = RemovePreflopFoldedPlayers(preflopNodeId, tableSize, straddleType);

                var results = GetPlayersChipsOutPostflop(postflopNodeId, positions, straddleType, tableSize);
                // The greedy .+ takes everything up to the last colon that is followed by three
                // card patterns, i.e. the prefix ending with the flop cards, which is then put in
                // front of every postflop key.
                var preflopNodeIdFull = Regex.Match(nodeId, $".+:{allCardExpression}", RegexOptions.IgnoreCase).Value;
                var newResults = new Dictionary<string, Dictionary<AbsolutePosition, List<float>>>();
                foreach (var result in results)
                {
                    var postFlopStrippedNodeIdKey = preflopNodeIdFull + ":" + result.Key;
                    // Keys are upper-cased to match the rest of the table.
                    newResults[postFlopStrippedNodeIdKey.ToUpperInvariant()] = result.Value;
                }
                return newResults;
            }
            // Without a flop the preflop table is returned unchanged.
            return GetPlayersChipsOutPreflop(preflopNodeId, tableSize, sbPreflopChips, bbPreflopChips, ante, straddleType);
        }

        /// <summary>
        /// Seats still in the hand after every token has been replayed.
        /// </summary>
        public static List<AbsolutePosition> GetActivePlayersAtNode(string nodeId, int tableSize, StraddleType straddleType)
        {
            return GetPositionInfoFromNodeId(nodeId, tableSize, straddleType).activeAbsolutePositions;
        }

        /// <summary>
        /// The next seat by turn rotation, or null when at most one seat remains; whether the
        /// betting round is closed is not checked.
        /// </summary>
        public static AbsolutePosition? GetActingPlayerPosition(string nodeId, int tableSize, StraddleType straddleType)
        {
            return GetPositionInfoFromNodeId(nodeId, tableSize, straddleType).actingAbsolutePosition;
        }

        /// <summary>
        /// Replays the whole id over the preflop seat order, removing folders, and returns the
        /// survivors together with the seat at the current turn index.
        /// </summary>
        private static (List<AbsolutePosition> activeAbsolutePositions, AbsolutePosition? actingAbsolutePosition)
            GetPositionInfoFromNodeId(string nodeId, int tableSize, StraddleType straddleType)
        {
            var allAbsPositions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);
            nodeId = nodeId.ToUpperInvariant();
            var nodeIds = nodeId.Split(':');
            var positionIndex = 0;

            foreach (var id in nodeIds)
            {
                if (id == "R" || id == "0")
                    continue;
                // A token with more than one card match is the flop, where the order switches to
                // postflop; single-card tokens only reset the index.
                var matches = PokerHelper.CARD_REGEX.Matches(id).Count;

                // Heads-up the order becomes big blind then small blind; with more seats the
                // survivors are sorted by enum value.
                if (matches > 1)
                    if (tableSize == 2)
                        allAbsPositions = [AbsolutePosition.BigBlind, AbsolutePosition.SmallBlind];//special behavior heads up preflop
                    else
                        allAbsPositions = allAbsPositions.OrderBy(x => (int)x).ToList();
                // Any card token restarts the turn at the first seat.
                if (matches > 0)
                {
                    positionIndex = 0;
                    continue;
                }

                if (positionIndex >= allAbsPositions.Count)
                    positionIndex = 0;
                if (id == "F")
                {
                    // The folder is removed and the next seat takes the same index, so the index
                    // is not advanced.
                    allAbsPositions.RemoveAt(positionIndex);
                    continue;
                }
                else
                {
                    positionIndex++;
                }
            }
            if (positionIndex >= allAbsPositions.Count)
                positionIndex = 0;

            // With one seat left, or none, there is no acting seat.
            var actingAbsolutePosition = allAbsPositions.Count <= 1 ? null : (AbsolutePosition?)allAbsPositions[positionIndex];

            return (allAbsPositions, actingAbsolutePosition);
        }

        /// <summary>
        /// Lists the seat behind each preflop action in order and stops at the first card token;
        /// folds are included and a seat appears once per action, so a seat that acts twice is
        /// listed twice.
        /// </summary>
        public static List<AbsolutePosition> PlayersWithActions(string nodeId, int tableSize, StraddleType straddleType)
        {
            var positions = PokerHelper.GetAbsolutePositions(tableSize, straddleType);
            var players = new List<AbsolutePosition>();

            nodeId = nodeId.ToUpperInvariant();
            var nodes = nodeId.Split(':');
            var positionIndex = 0;
            foreach (var node in nodes)
            {
                if (node == "R" || node == "0")
                    continue;
                if (PokerHelper.CARD_REGEX.IsMatch(node))
                    break;
                if (positionIndex >= positions.Count)
                    positionIndex = 0;
                players.Add(positions[positionIndex]);
                if (node == "F")
                {
                    positions.RemoveAt(positionIndex);
                    continue;
                }
                else
                {
                    positionIndex++;
                }
            }
            return players;
        }

        /// <summary>
        /// Classifies the node: End when only one seat remains, all remaining stacks are zero or
        /// the river betting is closed; Decision when some seat still has to act; otherwise Split,
        /// meaning the next board card is due.
        /// </summary>
        public static NodeType GetNodeType(string nodeId, IList<float> startingStacks, float bbChipsPre, float bbChipsPost, StraddleType straddleType)
        {
            // Bet sizes are converted to big blinds first, so the stacks and every lastAction
            // comparison must be in big-blind units.
            nodeId = ConvertNodeIdToBbs(nodeId, bbChipsPre, bbChipsPost);

            // Stacks are matched to seats by index, so startingStacks must follow the order
            // GetAbsolutePositions returns.
            var positions = PokerHelper.GetAbsolutePositions(startingStacks.Count, straddleType);
            var ids = nodeId.Split(':');
            var chipsRemaining = new Dictionary<AbsolutePosition, float>();
            for (int i = 0; i < positions.Count; i++)
            {
                chipsRemaining.Add(positions[i], startingStacks[i]);
            }

            // chipsRemaining holds the stacks at the start of the current street, and
            // finalChipsRemaining the stacks after the latest action.
            var finalChipsRemaining = chipsRemaining.ToDictionary(x => x.Key, x => x.Value);
            var hasActed = new Dictionary<AbsolutePosition, bool>();
            foreach (var position in positions)
            {
                hasActed.Add(position, false);
            }

            int positionIndex = 0;
            var isPreflop = true;
            // lastAction starts at 1, the big blind in big-blind units, as the amount to call
            // before any preflop bet.
            var lastAction = 1f;
            // remainingActions counts the seats that must still respond before the round closes; a
            // bet resets it to everyone else.
            var remainingActions = positions.Count - 1;
            foreach (var id in ids)
            {
                if (id[0] == 'r' || id[0] == '0')
                    continue;

                // A single remaining seat ends the hand at once, even if more tokens follow.
                if (positions.Count == 1)
                    return NodeType.End;

                if (positionIndex > positions.Count - 1)
                    positionIndex = 0;

                if (PokerHelper.CARD_REGEX.IsMatch(id))
                {
                    positionIndex = 0;
                    lastAction = 0;
                    isPreflop = false;
                    // Each street's amounts are street totals, so they come off what was left
                    // when the street began.
                    chipsRemaining = finalChipsRemaining.ToDictionary(x => x.Key, x => x.Value);
                    positions = GetPostflopOrder(positions, startingStacks.Count);
                    foreach (var position in positions)
                    {
                        // hasActed is cleared for each new street.
                        hasActed[position] = false;
                    }
                    continue;
                }
                if (id[0] == 'f')
                {
                    // The folder leaves the seat list, the stacks and hasActed, and the next seat
                    // takes its index.
                    remainingActions--;
                    var position = positions[positionIndex];
                    finalChipsRemaining.Remove(position);
                    positions.RemoveAt(positionIndex);
                    hasActed.Remove(position);
                    continue;
                }
                if (id[0] == 'b')
                {
                    lastAction = float.Parse(id[1..], CultureInfo.InvariantCulture);
                    // Example: with a 100 bb stack, b2.5 and then b8 by the same seat on one
                    // street leave 92, not 89.5.
                    var unbetChips = chipsRemaining[positions[positionIndex]];
                    finalChipsRemaining[positions[positionIndex]] = unbetChips - lastAction;
                    hasActed[positions[positionIndex]] = true;
                    remainingActions = positions.Count - 1;
                }
                else if (id[0] == 'c')
                {
                    var position = positions[positionIndex];

                    remainingActions--;
                    hasActed[position] = true;
                    // While the preflop bet is still the 1 bb blind, the big blind's c is a check
                    // that closes the round: it pays the blind, nobody else has to act, and the
                    // turn index does not move.
                    if (isPreflop && position == AbsolutePosition.BigBlind && lastAction == 1)
                    {
                        finalChipsRemaining[position] = chipsRemaining[position] - lastAction;
                        remainingActions = 0;
                        continue;
                    }
                    // A call pays the street total from the street-start stack; a postflop check
                    // leaves the stack unchanged.
                    if (lastAction > 0)
                    {
                        var unbetChips = chipsRemaining[position];
                        finalChipsRemaining[position] = unbetChips - lastAction;
                    }
                }
                positionIndex++;
            }
            if (positions.Count == 1)
                return NodeType.End;

            // A seat that has not yet acted on this street means a decision is still pending.
            if (hasActed.Any(x => x.Value == false))
                return NodeType.Decision;
            if (remainingActions > 0)
                return NodeType.Decision;
            // All remaining stacks at zero means no more betting is possible, and a closed river
            // leaves no card to deal, so the node is terminal; otherwise the round is closed and
            // the next card is dealt.
            if (finalChipsRemaining.All(x => x.Value == 0) || GetBoardCards(nodeId).Length == 5)
                return NodeType.End;

            // Example with bbChipsPre 1 and stacks of 100 and 100: r:0:b2.5:c leaves both seats
            // acted, remainingActions at 0, stacks of 97.5 and no board cards, so the result is
            // Split.
            return NodeType.Split;
        }

        /// <summary>
        /// Node ids are in the format of 'r:0:b0.33:c:7c:6h:5d:c:c:c:b0.5:c:Kd:th:Js:8s:7d:7h:b2.0:f', for example
        /// </summary>
        public static Street GetStreet(string nodeId)
        {
            // Counts card matches in the whole id: none is preflop, 3 is the flop, 4 the turn and
            // 5 the river; any other count throws.
            return PokerHelper.CARD_REGEX.Matches(nodeId).Count switch
            {
                0 => Street.Preflop,
                3 => Street.Flop,
                4 => Street.Turn,
                5 => Street.River,
                _ => throw new Exception("Invalid node id"),
            };
        }

        /// <summary>
        /// Turns the final label of the id into a PlayerAction. Folds, checks and calls carry no
        /// amount, while bets and raises also carry a size relative to the pot; the result is null
        /// when the id has no labelled action.
        /// </summary>
        public static PlayerAction GetLastAction(string nodeId, int tableSize, float sbChips, float bbChips,
            float ante, StraddleType straddleType)
        {
            var actionLabels = GetActionLabelsFromNodeId(nodeId, tableSize, sbChips, bbChips, ante, straddleType);
            var actionLabel = actionLabels.LastOrDefault();
            if (actionLabel == null)
            {
                return null;
            }
            if (actionLabel[0] == 'F')
            {
                return new PlayerAction(ActionType.Fold, 0, 0, false);
            }
            if (actionLabel == "CHECK")
            {
                return new PlayerAction(ActionType.Check, 0, 0, false);
            }
            else if (actionLabel == "CALL")
            {
                return new PlayerAction(ActionType.Call, 0, 0, false);
            }
            // The amount is the number after the space in "BET x" or "RAISE x".
            var amount = float.Parse(actionLabel.Split(' ')[1]);

            // The actor is the seat to act at the parent id, and chips are read from the snapshot
            // just before the last action, so they show the state the actor faced.
            var parentId = nodeId[..nodeId.LastIndexOf(':')];
            var actingPosition = GetActingPlayerPosition(parentId, tableSize, straddleType).Value;
            // GetPlayersChipsOut2 keys keep the id's casing, so the parent id cut from the same
            // string finds its snapshot.
            var chipsOut = GetPlayersChipsOut2(nodeId, tableSize, sbChips, bbChips, ante, straddleType)[parentId];
            var currentBet = chipsOut[actingPosition].CurrentStreet;
            // Despite its name this is the amount the actor must add to match the largest street
            // commitment among the other seats.
            var playersRemainingStack = chipsOut.Where(p => p.Key != actingPosition).Max(p => p.Value.CurrentStreet) - currentBet;
            var opponentsChipsOut = chipsOut.Sum(p => p.Value.CurrentStreet);
            // This is the raise beyond a call divided by the street pot after calling, e.g. the
            // actor has 0 in, an opponent bet 10 and the actor raises to 40: (40 − 0 − 10) / (10 +
            // 10) = 1.5; only current-street chips are counted.
            var relativePot = ((amount - currentBet - playersRemainingStack) / (opponentsChipsOut + playersRemainingStack));

            // Only a "RAISE" label contains an uppercase R; "BET" does not.
            if (actionLabel.Contains('R'))
            {

                return new PlayerAction(ActionType.Raise, amount, relativePot, false);
            }
            return new PlayerAction(ActionType.Bet, amount, relativePot, false);
        }

        /// <summary>
        /// Each card match in the id becomes one entry, in order, so the count equals the one
        /// GetStreet uses.
        /// </summary>
        public static string[] GetBoardCards(string nodeId)
        {
            var matches = PokerHelper.CARD_REGEX.Matches(nodeId);
            var boardCards = new List<string>();
            foreach (Match match in matches)
            {
                boardCards.Add(match.Groups[0].Value);
            }
            return [.. boardCards];
        }

        /// <summary>
        /// Returns the pot as it stood when the node's street began: the posted blinds, antes and
        /// straddles for a preflop node, and otherwise the sum of all seats' totals at the first
        /// prefix of the current street.
        /// </summary>
        public static float GetMainPot(string nodeId, int tableSize, float sbPreflopChips, float bbPreflopChips,
            float ante, StraddleType straddleType)
        {
            // Straddle2 adds 6 big blinds because the two straddles post 4 and 2; the switch has
            // no default arm, so any other value throws SwitchExpressionException.
            float straddleSize = straddleType switch
            {
                StraddleType.None => 0,
                StraddleType.Straddle1 => bbPreflopChips * 2,
                StraddleType.Straddle2 => bbPreflopChips * 6,
                StraddleType.BlitzStraddle => bbPreflopChips * 2,
            };
            // Every seat posts the ante.
            var totalPot = sbPreflopChips + bbPreflopChips + ante * tableSize + straddleSize;
            if (GetStreet(nodeId) == Street.Preflop)
            {
                return totalPot;
            }
            var ids = nodeId.Split(':');
            // Prefix keys are rebuilt from r:0, so the id must begin with r:0 for them to match
            // the keys of GetPlayersChipsOut2.
            var key = "r:0";
            Street previousStreet = Street.Preflop;
            var chipsOut = GetPlayersChipsOut2(nodeId, tableSize, sbPreflopChips, bbPreflopChips, ante, straddleType, 0);
            foreach (var id in ids)
            {
                if (id == "r" || id == "0")
                    continue;
                key = key + ":" + id;
                var street = GetStreet(key);

                if (street == Street.Preflop)
                    continue;
                // Folded seats stay in the snapshot, so their chips count toward the pot.
                var chipsForCurrStage = chipsOut[key].Values.Sum(x => x.Total);
                // Only the first prefix of each street updates the pot, so bets on the current
                // street are not included.
                if (street != previousStreet)
                {
                    totalPot = chipsForCurrStage;
                    previousStreet = street;
                }
            }

            return totalPot;
        }
    }
}
