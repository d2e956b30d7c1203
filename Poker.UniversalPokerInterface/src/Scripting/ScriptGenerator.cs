/*
 * Turns betting settings, ranges and boards into a text script of solver commands. GenerateScript
 * walks the betting tree through the recursive AddScriptLines, which writes each line of play as
 * space-separated cumulative chip totals. At each step AddScriptLines picks a BettingConfiguration
 * by stack-to-pot ratio and converts the acting side's size syntax to chips with GetSizesInChips
 * and ConvertSyntaxSizeToChips. It may then merge near-equal sizes. Every recursion level adds to
 * one shared list. The kept lines become add_line commands after the setup commands, followed by a
 * build, solve and optional dump block for each board.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Poker.Enums;

namespace Poker.UniversalPokerInterface.Scripting
{
    public static class ScriptGenerator
    {
        /// <summary>
        /// Passes each configuration property to the matching argument of the full overload, so
        /// none of that overload's defaults apply here.
        /// </summary>
        public static string GenerateScript(ScriptConfiguration configuration)
        {
            return GenerateScript(
                configuration.BettingConfigurations,
                configuration.OopRange,
                configuration.IpRange,
                configuration.Boards,
                configuration.StartingPot,
                configuration.StartingEffStack,
                configuration.MinBetInChips,
                configuration.RakePercentOfPot,
                configuration.RakeCapInChips,
                configuration.SaveType,
                configuration.Threads,
                configuration.Accuracy,
                configuration.GoSeconds,
                configuration.SaveDirectory,
                configuration.IsFirstBetADonk,
                configuration.MergeThresholdBet,
                configuration.MergeThresholdRaise,
                configuration.MergeThreshold3betPlus);
        }

        /// <summary>
        /// Only boards[0] sets the starting street and the tree shape. The add_line commands are
        /// emitted once, and later boards only swap the board before building. An empty boards list
        /// fails on the boards[0] read.
        /// </summary>
        public static string GenerateScript(List<BettingConfiguration> bettingConfigurations,
            float[] oopRange,
            float[] ipRange,
            List<List<string>> boards,
            float startingPot,
            float startingEffStack,
            float minBetInChips,
            float rakePercentOfPot,
            float rakeCapInChips,
            SaveType saveType,
            int threads = 0,
            float accuracy = 0.5f,
            float goSeconds = -1,
            string saveDirectory = "",
            bool isFirstBetADonk = false,
            float mergeThresholdBet = 0,
            float mergeThresholdRaise = 0,
            float mergeThreshold3betPlus = 0)
        {

            Poker.Enums.Street startingStreet;
            // The first board's card count picks the street: 0 is preflop, 3 flop, 4 turn and 5
            // river. Any other count throws.
            if (boards[0].Count == 0) startingStreet = Street.PREFLOP;
            else if (boards[0].Count == 3) startingStreet = Street.FLOP;
            else if (boards[0].Count == 4) startingStreet = Street.TURN;
            else if (boards[0].Count == 5) startingStreet = Street.RIVER;
            else throw new ApplicationException();

            List<string> oopAllCommands = new List<string>();

            // Starts with OOP to act, no chips in and an empty line. isFirstBetADonk fills the
            // wasIpLastToBetPreviousStreet slot, so when it is true, OOP's opening bet draws on
            // the donk sizes.
            AddScriptLines(oopAllCommands,
                bettingConfigurations,
                startingStreet,
                startingPot,
                0,
                0,
                startingEffStack,
                minBetInChips,
                "",
                RelativePosition.OOP,
                isFirstBetADonk,
                hasBetOnCurrentStreet: false,
                0,
                0,
                0,
                0,
                mergeThresholdBet,
                mergeThresholdRaise,
                mergeThreshold3betPlus);


            // only keep commands that end with the startingEffStack, or with a call or check-down, so a bet that no all-in follows keeps its line; a fold line repeats the sizes of its call line
            var oopNonIpCommands = oopAllCommands.Where(l => l.EndsWith($"{startingEffStack}") || l.Split(' ').TakeLast(2).Distinct().Count() == 1).ToList();

            // Accuracy is a percent of the starting pot: a pot of 100 with accuracy 0.5 gives
            // set_accuracy 0.5. Range weights are written with the invariant culture, so decimals
            // use a dot.
            List<string> allCommands = new List<string>
            {
                $"set_threads {threads}",
                FormattableString.Invariant($"set_accuracy {startingPot * (accuracy / 100)}"),
                "set_range OOP " + string.Join(" ", oopRange.Select(f => f.ToString(CultureInfo.InvariantCulture))),
                "set_range IP " + string.Join(" ", ipRange.Select(f => f.ToString(CultureInfo.InvariantCulture))),
                "set_board " + string.Join("", boards[0]),
                $"set_eff_stack {startingEffStack}",
                "set_isomorphism 1 0",
                $"set_pot 0 0 {startingPot}",
                "clear_lines"
            };

            // Only lines ending all-in or in a call are passed in, so the solver gets the longest
            // lines and can infer the shorter ones as their prefixes.
            foreach (string action in oopNonIpCommands) allCommands.Add("add_line " + action);

            // One block per board. The first board was already set in the setup commands, so
            // set_board is repeated only from the second board on.
            for (int i = 0; i < boards.Count; i++)
            {
                var runout = string.Join("", boards[i]);
                if (saveType != SaveType.NONE)
                {

                    var saveLocation = System.IO.Path.Combine(saveDirectory, runout + ".cfr");
                    // Names this board's dump file and the label next, which the LABEL: next line
                    // at the end of the same block supplies.
                    allCommands.Add("skip_if_done \"" + saveLocation + "\" next");
                }
                if (i > 0)
                    allCommands.Add("set_board " + string.Join("", new string[] { runout }));
                allCommands.Add("build_tree");
                // The rake percent is passed as a fraction, with its cap in chips: 5 percent with
                // a cap of 3 becomes set_rake 0.05 3. No rake line is written when the percent is
                // zero or below.
                if (rakePercentOfPot > 0f) { allCommands.Add(FormattableString.Invariant($"set_rake {rakePercentOfPot / 100} {rakeCapInChips}")); }
                // A goSeconds of -1 or less writes go with no time limit.
                allCommands.Add(goSeconds > -1 ? $"go {goSeconds} seconds" : "go");
                allCommands.Add("wait_for_solver");
                if (saveType != SaveType.NONE)
                {
                    var saveLocation = System.IO.Path.Combine(saveDirectory, runout + ".cfr");
                    // TURNS maps to no_rivers, FLOPS to no_turns, and RIVERS or PREFLOP to full.
                    var rangeOption = saveType == SaveType.TURNS ? "no_rivers" : saveType == SaveType.FLOPS ? "no_turns" : "full";
                    allCommands.Add("dump_tree \"" + saveLocation + "\" " + rangeOption);
                }
                allCommands.Add("LABEL: next");
                allCommands.Add($"echo \"{i + 1} out of {boards.Count} done\"");
                allCommands.Add("solver_time");
            }

            allCommands.Add("echo \"This script has completed. You can close this window.\"");
            // The directory note needs both a save type other than NONE and a non-blank directory.
            if (saveType != SaveType.NONE && !string.IsNullOrWhiteSpace(saveDirectory))
                allCommands.Add("echo \"Saved files are in the " + saveDirectory + " directory\"");
            // Commands are joined with the platform's newline.
            return string.Join(Environment.NewLine, allCommands);
        }

        /// <summary>
        /// Depth-first walk of the betting tree. currentLine holds each action so far as the
        /// actor's cumulative chips for the hand: "50 150" means OOP bet 50 and IP raised to 150. A
        /// line that ends in an all-in, a fold or a closed river is added to lines once. Every
        /// other action recurses with updated chips, actor, street and counters.
        /// </summary>
        private static void AddScriptLines(List<string> lines,
            List<BettingConfiguration> bettingConfigurations,
            Poker.Enums.Street street,
            float startingPot,
            float oopChipsOut,
            float ipChipsOut,
            float startingEffStack,
            float minBetInChips,
            string currentLine,
            RelativePosition actingPosition,
            bool wasIpLastToBetPreviousStreet,
            bool hasBetOnCurrentStreet,
            int streetActionCount,
            int streetBetCount,
            float lastBetSize,
            float lastBetOnCurrentStreet,
            float mergeThresholdBet = 0,
            float mergeThresholdRaise = 0,
            float mergeThreshold3BetPlus = 0)
        {
            ArgumentNullException.ThrowIfNull(lines);


            // SPR compares the pot plus both players' chips with the smaller stack behind. Stack
            // 100, pot 10 and 20 out each gives 80 / 50 = 1.6, which rounds to 2.
            int spr = GetSpr(startingEffStack, startingPot + ipChipsOut + oopChipsOut, ipChipsOut, oopChipsOut);

            // A donk is OOP leading into the player who bet last on the previous street, before
            // anyone has bet on this one.
            bool isDonkBet = actingPosition == RelativePosition.OOP
                                  && wasIpLastToBetPreviousStreet
                                  && !hasBetOnCurrentStreet;

            BettingConfiguration betConfig = null;

            // Every config whose MinSpr..MaxSpr range holds the SPR matches, and the last match in
            // list order wins.
            foreach (BettingConfiguration item in bettingConfigurations)
            {
                if (spr >= item.MinSpr && spr <= item.MaxSpr)
                {
                    betConfig = item;
                }
            }

            // If no config covers this SPR, generation stops with an exception.
            if (betConfig == null) throw new ArgumentNullException(nameof(betConfig));


            List<string> sizesInSyntaxFormat = actingPosition == RelativePosition.OOP
                ? GetOopSizes(betConfig, street, streetBetCount, isDonkBet).ToList()
                : GetIpSizes(betConfig, street, streetBetCount).ToList();

            List<float> sizesInChips = GetSizesInChips(betConfig,
                                                       actingPosition,
                                                       startingPot,
                                                       oopChipsOut,
                                                       ipChipsOut,
                                                       minBetInChips,
                                                       startingEffStack,
                                                       sizesInSyntaxFormat,
                                                       street,
                                                       streetBetCount,
                                                       lastBetSize,
                                                       isDonkBet: isDonkBet,
                                                       lastBetOnCurrentStreet);

            // Protects one candidate from merging. It is the line's last chip total when that
            // total is offered again (matching it is a call or a check). A candidate of 0 takes
            // precedence.
            float? existingChipsOut = null;

            if (!string.IsNullOrWhiteSpace(currentLine))
            {
                float previousChipsOut = float.Parse(currentLine.Split(' ').Last());
                if (sizesInChips.Contains(previousChipsOut)) existingChipsOut = previousChipsOut;
            }

            if (sizesInChips.Contains(0)) existingChipsOut = 0;

            // A bet count of 0 uses the greedy bet merge, 1 uses the raise merge, and 2 or more
            // use the raise merge with the 3-bet-plus threshold. All three scale sizes against the
            // pot after calling, measured from the lower chips out.
            if (streetBetCount == 0) //merge bet sizes
                sizesInChips = MergeBetSizes(sizesInChips, mergeThresholdBet, GetPotSize(startingPot, oopChipsOut, ipChipsOut), Math.Min(oopChipsOut, ipChipsOut), existingChipsOut);
            else if (streetBetCount == 1) //merge raise sizes
                sizesInChips = MergeRaiseSizes(sizesInChips, mergeThresholdRaise, GetPotSize(startingPot, oopChipsOut, ipChipsOut), Math.Min(oopChipsOut, ipChipsOut), existingChipsOut);
            else if (streetBetCount > 1) //merge 3+bet sizes
                sizesInChips = MergeRaiseSizes(sizesInChips, mergeThreshold3BetPlus, GetPotSize(startingPot, oopChipsOut, ipChipsOut), Math.Min(oopChipsOut, ipChipsOut), existingChipsOut);

            // Without merging, the order is: own current chips (a check, or a fold when facing a
            // bet), the opponent's chips as a call if different, then the converted sizes, then an
            // all-in. With merging, the candidates come back sorted ascending.
            foreach (float newChipsOut in sizesInChips)
            {
                // Trim drops the leading space that the first action at the root would otherwise
                // get.
                var newCurrentLine = $"{currentLine} {newChipsOut}".Trim();

                RelativePosition newActingPosition = actingPosition;
                Poker.Enums.Street newStreet = street;
                int newStreetActionCount = streetActionCount;
                int newStreetBetCount = streetBetCount;
                float newLastBetSize = lastBetSize;
                float newLastBetOnCurrentStreet = lastBetOnCurrentStreet;

                // An all-in ends the line here and the opponent's reply is not expanded. This is
                // why the filter in GenerateScript keeps lines ending in the starting stack.
                if (newChipsOut == startingEffStack)
                {
                    if (!lines.Contains(newCurrentLine)) { lines.Add(newCurrentLine); }
                    continue;
                }
                else if (hasBetOnCurrentStreet && actingPosition == RelativePosition.IP && newChipsOut == ipChipsOut
                    || hasBetOnCurrentStreet && actingPosition == RelativePosition.OOP && newChipsOut == oopChipsOut)
                {
                    // Staying at one's own chips while a bet is out on this street is a fold. It
                    // is recorded and not expanded.
                    if (!lines.Contains(newCurrentLine)) { lines.Add(newCurrentLine); } // skip call
                    continue;
                }
                else
                {
                    // Any other choice is a check, call, bet or raise, so the actor switches and
                    // the street's action count rises.
                    newStreetActionCount = streetActionCount + 1;
                    if (actingPosition == RelativePosition.IP)
                    {
                        ipChipsOut = newChipsOut;
                        newActingPosition = RelativePosition.OOP;

                        // Going above the opponent makes this a bet or raise. The increment
                        // becomes lastBetSize and is added to the street's running total. After an
                        // OOP bet of 50, an IP raise to 150 gives lastBetSize 100 and a street
                        // total of 150.
                        if (ipChipsOut > oopChipsOut)
                        {
                            newStreetBetCount = streetBetCount + 1;
                            hasBetOnCurrentStreet = true;
                            wasIpLastToBetPreviousStreet = true;
                            newLastBetSize = ipChipsOut - oopChipsOut;
                            newLastBetOnCurrentStreet += newLastBetSize;
                        }
                        else
                        {
                            // IP checking back or calling clears the flag, so OOP's next lead on a
                            // later street is not treated as a donk.
                            wasIpLastToBetPreviousStreet = false;
                        }
                    }
                    else
                    {
                        oopChipsOut = newChipsOut;
                        newActingPosition = RelativePosition.IP;

                        if (oopChipsOut > ipChipsOut)
                        {
                            newStreetBetCount = streetBetCount + 1;
                            hasBetOnCurrentStreet = true;
                            // An OOP bet or raise makes OOP the last aggressor, which rules out a
                            // donk on the next street.
                            wasIpLastToBetPreviousStreet = false;
                            newLastBetSize = oopChipsOut - ipChipsOut;
                            newLastBetOnCurrentStreet += newLastBetSize;
                        }
                    }

                    // A street closes once at least two actions have been taken and the chips are
                    // level, as after check-check or a call. A lone OOP check has a count of 1 and
                    // does not close it.
                    if (newStreetActionCount > 1 && ipChipsOut == oopChipsOut)
                    {
                        // A closed river ends the line.
                        if (street == Poker.Enums.Street.RIVER)
                        {
                            if (!lines.Contains(newCurrentLine)) lines.Add(newCurrentLine);
                            continue;
                        }
                        else
                        {
                            // The flop moves to the turn and any other street to the river. OOP
                            // acts first and the per-street counters reset, while
                            // wasIpLastToBetPreviousStreet carries over for the donk check.
                            newStreet = street == Poker.Enums.Street.FLOP ? Poker.Enums.Street.TURN : Poker.Enums.Street.RIVER;
                            newActingPosition = RelativePosition.OOP;
                            hasBetOnCurrentStreet = false;
                            newStreetActionCount = 0;
                            newStreetBetCount = 0;
                            newLastBetSize = 0;
                            newLastBetOnCurrentStreet = 0;
                        }
                    }

                    // Recurses with the updated state; lines is the single list shared by every
                    // level.
                    AddScriptLines(lines,
                        bettingConfigurations,
                        newStreet,
                        startingPot,
                        oopChipsOut,
                        ipChipsOut,
                        startingEffStack,
                        minBetInChips,
                        newCurrentLine,
                        newActingPosition,
                        wasIpLastToBetPreviousStreet,
                        hasBetOnCurrentStreet,
                        newStreetActionCount,
                        newStreetBetCount,
                        newLastBetSize,
                        newLastBetOnCurrentStreet,
                        mergeThresholdBet,
                        mergeThresholdRaise,
                        mergeThreshold3BetPlus);
                }
            }
        }

        /// <summary>
        /// Returns the pot once the outstanding bet is called. Pot 10 with 50 and 150 out gives 10
        /// + 150 + 50 + 100 = 310, which is the pot plus twice the higher amount.
        /// </summary>
        private static float GetPotSize(float startingPot, float chipsOut1, float chipsOut2)
        {
            float higherChipsOut = chipsOut1 > chipsOut2 ? chipsOut1 : chipsOut2;
            float lowerChipsOut = chipsOut1 < chipsOut2 ? chipsOut1 : chipsOut2;
            float betToCall = Math.Abs(higherChipsOut - lowerChipsOut);
            return startingPot + higherChipsOut + lowerChipsOut + betToCall;
        }

        /// <summary>
        /// With a threshold of 0, returns the input list itself. Otherwise it removes ignoreSize
        /// from the caller's list and sorts that list in place. Sizes are compared as a percent of
        /// pot above chipsOut. Two sizes share a group while (100 + higher) / (100 + lower) stays
        /// under 1 + threshold / 100.
        /// </summary>
        public static List<float> MergeRaiseSizes(List<float> raiseSizes, float mergingThreshold, float pot, float chipsOut, float? ignoreSize = null)
        {
            if (mergingThreshold == 0f) return raiseSizes;

            if (ignoreSize != null)
                raiseSizes.Remove((float)ignoreSize);

            List<float> mergedSizes = new List<float>();
            List<float> currentGroup = new List<float>();

            raiseSizes.Sort((float a, float b) => b.CompareTo(a));

            foreach (float size in raiseSizes)
            {
                // The first size opens a group.
                if (currentGroup.Count == 0)
                {
                    currentGroup.Add(size);
                    continue;
                }

                // Each size is compared with the previous group member, not the first, so a chain
                // of close steps can widen a group past the threshold. Example: pot 100, chipsOut
                // 0, threshold 10: 60 and 50 give 160 / 150 = 1.07 < 1.1, so they group.
                float lastSize = ((currentGroup.Last() - chipsOut) / pot) * 100;
                float thisSize = ((size - chipsOut) / pot) * 100;

                float higherSize = Math.Max(lastSize, thisSize);
                float lowerSize = Math.Min(lastSize, thisSize);

                if ((100 + higherSize) / (100 + lowerSize) < 1 + (mergingThreshold * 0.01))
                {
                    currentGroup.Add(size);
                    continue;
                }

                if (currentGroup.Count > 0)
                {
                    // A closed group becomes the midpoint of its largest and smallest size,
                    // rounded to whole chips: 60 and 50 give 55.
                    float midPoint = (float)Math.Round((currentGroup.Max() + currentGroup.Min()) / 2);
                    mergedSizes.Add(midPoint);
                    currentGroup.Clear();
                }
                currentGroup.Add(size);
            }

            // The last group collapses to its midpoint if it has two or more sizes; a lone size is
            // kept as it is.
            if (currentGroup.Count > 1)
            {
                mergedSizes.Add((currentGroup.Max() + currentGroup.Min()) / 2);
                currentGroup.Clear();
            }
            else if (currentGroup.Count == 1)
            {
                mergedSizes.Add(currentGroup.First());
            }

            // The protected size is added back unmerged, and the result is sorted ascending.
            if (ignoreSize != null && !mergedSizes.Contains((float)ignoreSize))
                mergedSizes.Add((float)ignoreSize);

            mergedSizes.Sort();
            return mergedSizes;
        }

        /// <summary>
        /// Greedy merge from largest to smallest. A size is kept only if it is not within the
        /// threshold of any size already kept, so the larger size survives and close smaller ones
        /// are dropped rather than averaged. Example: pot 100, chipsOut 0, threshold 10: 50 is kept
        /// and 45 is dropped, since 150 / 145 = 1.03 &lt; 1.1. It has the same in-place effects on
        /// the input list as MergeRaiseSizes.
        /// </summary>
        public static List<float> MergeBetSizes(List<float> betSizes, float mergingThreshold, float pot, float chipsOut, float? ignoreSize = null)
        {
            if (mergingThreshold == 0f) return betSizes;

            if (ignoreSize != null)
                betSizes.Remove((float)ignoreSize);

            betSizes.Sort((float a, float b) => b.CompareTo(a));

            List<float> mergedSizes = new List<float>();

            foreach (var betSize in betSizes)
            {
                bool merge = false;

                foreach (var mergedSize in mergedSizes)
                {
                    float thisSize = ((betSize - chipsOut) / pot) * 100;
                    float lastSize = ((mergedSize - chipsOut) / pot) * 100;

                    float higherSize = Math.Max(thisSize, lastSize);
                    float lowerSize = Math.Min(thisSize, lastSize);

                    if ((100 + higherSize) / (100 + lowerSize) < 1 + (mergingThreshold * 0.01))
                    {
                        merge = true;
                        break;
                    }
                }

                if (!merge)
                    mergedSizes.Add(betSize);
            }

            if (ignoreSize != null && !mergedSizes.Contains((float)ignoreSize))
                mergedSizes.Add((float)ignoreSize);

            mergedSizes.Sort();
            return mergedSizes;
        }

        /// <summary>
        /// Builds the acting player's candidate chip totals: own current chips first, then the
        /// opponent's chips as a call when they differ, then the syntax sizes without duplicates,
        /// then an all-in.
        /// </summary>
        private static List<float> GetSizesInChips(BettingConfiguration betConfig,
            RelativePosition actingPosition,
            float startingPot,
            float oopChipsOut,
            float ipChipsOut,
            float minBetInChips,
            float startingEffStack,
            List<string> sizesInSyntaxFormat,
            Street street,
            int streetBetCount,
            float lastBetSize,
            bool isDonkBet,
            float lastBetOnCurrentStreet)
        {
            List<float> sizes = new List<float>();
            sizes.Add(actingPosition == RelativePosition.IP ? ipChipsOut : oopChipsOut);
            if (oopChipsOut != ipChipsOut) sizes.Add(actingPosition == RelativePosition.IP ? oopChipsOut : ipChipsOut);

            streetBetCount++; //if we're at 0, then this will set us to 1, meaning this is the first bet action

            // A cap of 0 means no cap on that street. Once the cap is reached, only the check or
            // fold, the call and the all-in are offered. With BettingCapFlop 3 and two flop bets
            // already made, the next bet is number 3 and can only be a jam.
            if (street == Poker.Enums.Street.FLOP && betConfig.BettingCapFlop > 0 && streetBetCount >= betConfig.BettingCapFlop ||
                street == Poker.Enums.Street.TURN && betConfig.BettingCapTurn > 0 && streetBetCount >= betConfig.BettingCapTurn ||
                street == Poker.Enums.Street.RIVER && betConfig.BettingCapRiver > 0 && streetBetCount >= betConfig.BettingCapRiver)
            {
                sizes.Add(startingEffStack); //jam it if we're at the betting cap
                return sizes;
            }

            //add sizes based on syntax
            foreach (string sizeInSyntax in sizesInSyntaxFormat)
            {
                // Blank entries in the size list are skipped.
                if (string.IsNullOrWhiteSpace(sizeInSyntax))
                    continue;

                float betSizeInChips = ConvertSyntaxSizeToChips(startingPot, oopChipsOut, ipChipsOut, sizeInSyntax,
                    startingEffStack, minBetInChips, betConfig.AllinThresholdStartingStack, betConfig.AllinThresholdCurrentStack, lastBetSize, lastBetOnCurrentStreet);

                if (!sizes.Contains(betSizeInChips))
                    sizes.Add(betSizeInChips);
            }

            //add all-in, if we're allowed and we haven't already added it
            if (CanAddAllin(betConfig, actingPosition, street, startingPot, oopChipsOut, ipChipsOut, startingEffStack)
                && !sizes.Contains(startingEffStack))
            {
                // The code withholds the all-in for a donk only when the donk list is empty or its
                // first entry is blank.
                if (!isDonkBet || !string.IsNullOrWhiteSpace(sizesInSyntaxFormat.FirstOrDefault())) //don't add if donk and it only has allin in the smallest bet sizes
                    sizes.Add(startingEffStack);
            }
            return sizes;
        }

        /// <summary>
        /// Compares the stack left after calling with the pot after calling. The lower amount plus
        /// the call equals the higher chips out, so remainingStack is the stack minus the higher
        /// amount. Stack 100, pot 10 and 40 out each gives 60 / 90 = 67 percent. A threshold of 100
        /// moves on to the flags below, while 50 returns false.
        /// </summary>
        private static bool CanAddAllin(BettingConfiguration betConfig, RelativePosition actingPosition, Poker.Enums.Street street, float startingPot, float oopChipsOut, float ipChipsOut, float startingEffStack)
        {
            float lowerChipsOut = ipChipsOut < oopChipsOut ? ipChipsOut : oopChipsOut;
            float higherChipsOut = ipChipsOut > oopChipsOut ? ipChipsOut : oopChipsOut;
            float betToCall = Math.Abs(higherChipsOut - lowerChipsOut);
            float potSize = startingPot + higherChipsOut + lowerChipsOut + betToCall;       
            float remainingStack = startingEffStack - lowerChipsOut - betToCall; // so if oop won't call an allin or the raise in consideration is allin, the remaining stack is the current stack
            
            if ((remainingStack / potSize) * 100 > betConfig.AddAllinIfLessThanPercentOfPot) return false;
            
            // Once the ratio test passes, the acting side's flag for the street decides. Any
            // street other than flop, turn or river returns false.
            if (actingPosition == RelativePosition.IP &&
                (street == Poker.Enums.Street.FLOP && betConfig.IpAddAllinFlop ||
                street == Poker.Enums.Street.TURN && betConfig.IpAddAllinTurn ||
                street == Poker.Enums.Street.RIVER && betConfig.IpAddAllinRiver))
            {
                return true;
            }
            if (actingPosition == RelativePosition.OOP &&
                (street == Poker.Enums.Street.FLOP && betConfig.OopAddAllinFlop ||
                street == Poker.Enums.Street.TURN && betConfig.OopAddAllinTurn ||
                street == Poker.Enums.Street.RIVER && betConfig.OopAddAllinRiver))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the actor's new cumulative chip total. Sizes are measured against the pot after
        /// calling (pot plus twice the higher chips out) and lastBet, the amount to call. The
        /// suffix picks the unit: m multiplies the street's bet total, x the last bet, c is plain
        /// chips, e is a geometric split over N bets, g is a pot percent snapped to a geometric
        /// count, and no suffix is a pot percent. Parsing uses the current culture, and bad syntax
        /// throws.
        /// </summary>
        public static float ConvertSyntaxSizeToChips(float startingPot, float chipsOut1, float chipsOut2, string sizeInSyntax, float startingStack, float minBetInChips, float allinThresholdStartingStack, float allinThresholdCurrentStack, float lastBetSize, float lastBetOnCurrentStreet)
        {
            float higherChipsOut = Math.Max(chipsOut1, chipsOut2);
            float lowerChipsOut = Math.Min(chipsOut1, chipsOut2);
            float lastBet = Math.Abs(higherChipsOut - lowerChipsOut);
            float potBeforeLastActionHappened = startingPot + (higherChipsOut * 2);
            float actionInChips;

            if (sizeInSyntax.EndsWith("m"))
            {
                // Example: both players had 20 before this street, OOP bet 30 to 50, and IP raised
                // to 150, so the street total is 130. 2m gives 260 - 100 - 30 = 130 of action, so
                // OOP's total is 130 + 100 + 50 = 280, which equals 20 + 2 × 130.
                if (!float.TryParse(sizeInSyntax.Replace("m", ""), out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                //some solvers don't allow raises below overbet last bet, so we need a dif way of calculating this. we use last bet action militplier
                // higherChipsOut less the last bet on the street is what each player had in
                // before this street.
                actionInChips = (lastBetOnCurrentStreet * multiplier) - lastBet - (lowerChipsOut - (higherChipsOut - lastBetOnCurrentStreet));
            }
            else if (sizeInSyntax.EndsWith("x"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("x", ""), out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // Raises to a multiple of the last bet: facing 50 with 0 in, 3x gives 100 of
                // action and a total of 150.
                actionInChips = (lastBet * multiplier) - lastBet;
            }
            else if (sizeInSyntax.EndsWith("c"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("c", ""), out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // The number is the chips added on top of the call.
                actionInChips = multiplier;
            }
            else if (sizeInSyntax.EndsWith("e")) //geometric sizing with X bets
            {
                if (!float.TryParse(sizeInSyntax.Replace("e", ""), out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);

                // The geometric size uses the pot after calling and the stack left behind the
                // higher chips out.
                float remainingStackBeforeLastAction = startingStack - higherChipsOut;
                actionInChips = GetGeometricSize(potBeforeLastActionHappened, remainingStackBeforeLastAction, multiplier);
            }
            else if (sizeInSyntax.EndsWith("g")) //desired size snapped to the nearest geometric sizing
            {
                if (!float.TryParse(sizeInSyntax[..^1], out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // Like a bare number, a "g" value is a pot percent.
                float desiredBetSize = potBeforeLastActionHappened * (multiplier / 100);
                // The desired size becomes a bet count against the full starting stack, rounded to
                // a whole count before sizing.
                double numGeoBets = Math.Round(GetGeoSizeNumBets(potBeforeLastActionHappened, startingStack, desiredBetSize));

                float remainingStackBeforeLastAction = startingStack - higherChipsOut;

                float betSizeHigh = GetGeometricSize(potBeforeLastActionHappened, remainingStackBeforeLastAction, (float)Math.Ceiling(numGeoBets));
                float betSizeLow = GetGeometricSize(potBeforeLastActionHappened, remainingStackBeforeLastAction, (float)Math.Floor(numGeoBets));
                actionInChips = Math.Abs(betSizeLow - desiredBetSize) < Math.Abs(betSizeHigh - desiredBetSize) ? betSizeLow : betSizeHigh;

            }
            else  //pot percentage
            {
                if (!float.TryParse(sizeInSyntax, out float multiplier))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // Pot 10 with nothing out and a size of 66 gives 6.6.
                actionInChips = potBeforeLastActionHappened * multiplier / 100;
            }

            //in some solvers, if we raise then we need to make sure that the raise is at least as big as the last bet
            if (actionInChips < lastBetSize) actionInChips = lastBetSize;
            // After the min-raise floor above, the action is also raised to at least
            // minBetInChips.
            if (actionInChips < minBetInChips) actionInChips = minBetInChips;
            // The total is the action plus the call plus the chips already in: 6.6 + 0 + 0 = 6.6
            // in the example above.
            float finalChipsOut = actionInChips + lastBet + lowerChipsOut;
            float remainingStack = startingStack - lowerChipsOut;
            // Jams when the action reaches allinThresholdCurrentStack percent of the stack behind
            // the lower chips out, or when the total reaches allinThresholdStartingStack percent
            // of the starting stack. With stack 100 and both thresholds at 67, 6.6 falls below
            // both, so there is no jam.
            if ((actionInChips) / (remainingStack) >= (allinThresholdCurrentStack / 100))
            {
                finalChipsOut = startingStack; //go allin if bet size is above x percent of stack.
            }
            else if (finalChipsOut >= startingStack * (allinThresholdStartingStack / 100))
            {
                finalChipsOut = startingStack; //go allin if action size puts us above x percent of our original stack
            }
            // Rounds to whole chips with Math.Round's default to-even rule, so 6.6 becomes 7.
            return (float)Math.Round(finalChipsOut);
        }

        /// <summary>
        /// Finds the pot fraction f such that numBets rounds of bet-and-call, each growing the pot
        /// by 1 + 2f, take the pot from potSize to potSize + 2 × efStack. Pot 10, stack 45, 2 bets:
        /// sqrt(100 / 10) = 3.162, f = 1.081, so the bet is 10.81. After the call the pot is 31.62,
        /// and the next 1.081-pot bet is the 34.19 left.
        /// </summary>
        public static float GetGeometricSize(float potSize, float efStack, float numBets)
        {
            float geosize = (float)(0.5f * (Math.Pow(((potSize + 2f * efStack) / potSize), (1f / numBets)) - 1));
            return potSize * geosize;
        }

        /// <summary>
        /// Inverse of GetGeometricSize: returns the bet count for which betSize is the geometric
        /// size. 10.81 into a pot of 10 with stack 45 gives 1 / log base 10 of 3.162 = 2. In
        /// general the result is fractional.
        /// </summary>
        public static float GetGeoSizeNumBets(float potSize, float efStack, float betSize)
        {
            float betSizeInPot = betSize / potSize;
            return 1f / (float)Math.Log(2 * betSizeInPot + 1, (potSize + 2f * efStack) / potSize);
        }

        /// <summary>
        /// Divides the smaller stack behind by the pot and rounds to an int with the to-even rule:
        /// stack 100, pot 20 and nothing out gives 5.
        /// </summary>
        private static int GetSpr(float startingEfStack, float pot, float chips1, float chips2)
        {
            float remainingStack1 = startingEfStack - chips1;
            float remainingStack2 = startingEfStack - chips2;
            return (int)Math.Round((remainingStack1 < remainingStack2 ? remainingStack1 : remainingStack2) / pot);
        }

        /// <summary>
        /// Donk sizes are used whenever isDonkBet is set, whatever the count. Otherwise 0 is a bet
        /// and 1 a raise. 2 is a 3-bet, falling back to raise sizes when empty. 3 or more is a
        /// 4-bet-plus, falling back to 3-bet and then raise sizes. Preflop and any other street
        /// throw.
        /// </summary>
        private static List<string> GetOopSizes(BettingConfiguration betConfig, Poker.Enums.Street street, int betCount, bool isDonkBet)
        {
            if (street == Poker.Enums.Street.FLOP)
            {
                if (isDonkBet)
                    return betConfig.OopFlopDonkSizes;
                else
                    return betCount switch
                    {
                        0 => betConfig.OopFlopBetSizes,
                        1 => betConfig.OopFlopRaiseSizes,
                        2 => betConfig.OopFlop3BetSizes.Any() ? betConfig.OopFlop3BetSizes : betConfig.OopFlopRaiseSizes,
                        _ => betConfig.OopFlop4BetPlusSizes.Any() ? betConfig.OopFlop4BetPlusSizes : betConfig.OopFlop3BetSizes.Any() ? betConfig.OopFlop3BetSizes : betConfig.OopFlopRaiseSizes,
                    };
            }
            else if (street == Poker.Enums.Street.TURN)
            {
                if (isDonkBet)
                    return betConfig.OopTurnDonkSizes;
                else
                    return betCount switch
                    {
                        0 => betConfig.OopTurnBetSizes,
                        1 => betConfig.OopTurnRaiseSizes,
                        2 => betConfig.OopTurn3BetSizes.Any() ? betConfig.OopTurn3BetSizes : betConfig.OopTurnRaiseSizes,
                        _ => betConfig.OopTurn4BetPlusSizes.Any() ? betConfig.OopTurn4BetPlusSizes : betConfig.OopTurn3BetSizes.Any() ? betConfig.OopTurn3BetSizes : betConfig.OopTurnRaiseSizes,
                    };
            }
            else if (street == Poker.Enums.Street.RIVER)
            {
                if (isDonkBet)
                    return betConfig.OopRiverDonkSizes;
                else
                    return betCount switch
                    {
                        0 => betConfig.OopRiverBetSizes,
                        1 => betConfig.OopRiverRaiseSizes,
                        2 => betConfig.OopRiver3BetSizes.Any() ? betConfig.OopRiver3BetSizes : betConfig.OopRiverRaiseSizes,
                        _ => betConfig.OopRiver4BetPlusSizes.Any() ? betConfig.OopRiver4BetPlusSizes : betConfig.OopRiver3BetSizes.Any() ? betConfig.OopRiver3BetSizes : betConfig.OopRiverRaiseSizes,
                    };
            }
            else
                throw new ApplicationException();
        }

        /// <summary>
        /// Uses the same count mapping and fallbacks as GetOopSizes, without donk sizes; streets
        /// other than flop, turn and river throw.
        /// </summary>
        private static List<string> GetIpSizes(BettingConfiguration betConfig, Poker.Enums.Street street, int betCount)
        {
            if (street == Poker.Enums.Street.FLOP)
            {
                return betCount switch
                {
                    0 => betConfig.IpFlopBetSizes,
                    1 => betConfig.IpFlopRaiseSizes,
                    2 => betConfig.IpFlop3BetSizes.Any() ? betConfig.IpFlop3BetSizes : betConfig.IpFlopRaiseSizes,
                    _ => betConfig.IpFlop4BetPlusSizes.Any() ? betConfig.IpFlop4BetPlusSizes : betConfig.IpFlop3BetSizes.Any() ? betConfig.IpFlop3BetSizes : betConfig.IpFlopRaiseSizes,
                };
            }
            else if (street == Poker.Enums.Street.TURN)
            {
                return betCount switch
                {
                    0 => betConfig.IpTurnBetSizes,
                    1 => betConfig.IpTurnRaiseSizes,
                    2 => betConfig.IpTurn3BetSizes.Any() ? betConfig.IpTurn3BetSizes : betConfig.IpTurnRaiseSizes,
                    _ => betConfig.IpTurn4BetPlusSizes.Any() ? betConfig.IpTurn4BetPlusSizes : betConfig.IpTurn3BetSizes.Any() ? betConfig.IpTurn3BetSizes : betConfig.IpTurnRaiseSizes,
                };
            }
            else if (street == Poker.Enums.Street.RIVER)
            {
                return betCount switch
                {
                    0 => betConfig.IpRiverBetSizes,
                    1 => betConfig.IpRiverRaiseSizes,
                    2 => betConfig.IpRiver3BetSizes.Any() ? betConfig.IpRiver3BetSizes : betConfig.IpRiverRaiseSizes,
                    _ => betConfig.IpRiver4BetPlusSizes.Any() ? betConfig.IpRiver4BetPlusSizes : betConfig.IpRiver3BetSizes.Any() ? betConfig.IpRiver3BetSizes : betConfig.IpRiverRaiseSizes,
                };
            }
            else
                throw new ApplicationException();
        }
    }
}
