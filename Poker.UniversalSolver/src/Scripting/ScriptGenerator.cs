/*
 * Turns a betting-tree configuration into a text script for a command-driven solver.
 * GenerateScript picks the starting street from the first board's card count and has
 * AddScriptLines recursively enumerate every action line. It keeps only the lines that end the
 * hand, then writes settings, one add_line per kept line, and a build, solve and optional dump
 * block for each board. AddScriptLines chooses a BettingConfiguration by rounded stack-to-pot
 * ratio, converts the acting side's size strings to chips, thins near-duplicates with
 * MergeSimilarSizes and recurses on each remaining size. Every amount in a line is a player's
 * cumulative chips committed across all streets, and OOP acts first on each street.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Poker.Enums;
using Poker.UniversalPokerInterface.Scripting;

namespace Poker.UniversalSolver.Scripting
{
    public static class ScriptGenerator
    {
        /// <summary>
        /// Unpacks a ScriptConfiguration into the overload below; its MinPercentBetSizeDiff becomes
        /// the merge threshold.
        /// </summary>
        public static string GenerateScript(ScriptConfiguration configuration)
        {
            return GenerateScript(
                configuration.BettingConfigurations, configuration.OopRange, configuration.IpRange, 
                configuration.Boards, configuration.StartingPot, 
                configuration.StartingEffStack, configuration.MinBetInChips,
                configuration.RakePercentOfPot, configuration.RakeCapInChips,
                configuration.SaveType,
                configuration.Threads,
                configuration.Accuracy, configuration.GoSeconds,
                configuration.SaveDirectory,
                configuration.IsFirstBetADonk,
                configuration.MinPercentBetSizeDiff
            );
        }

        /// <summary>
        /// One line tree, built for the street of boards[0], is reused for every board, and
        /// boards[0] is read before anything else, so the list cannot be empty.
        /// </summary>
        public static string GenerateScript(List<BettingConfiguration> bettingConfigurations, float[] oopRange, float[] ipRange, List<List<string>> boards, 
            float startingPot, float startingEffStack, float minBetInChips,
            float rakePercentOfPot, float rakeCapInChips,
            SaveType saveType,
            int threads = 0,
            float accuracy = 0.5f, float goSeconds = -1.0f,
            string saveDirectory = "",
            bool isFirstBetADonk = false,
            float minimumPercentSizeDiff = 12.0f)
        {
            var startingStreet = boards[0].Count switch
            {
                0 => Street.Preflop,
                3 => Street.Flop,
                4 => Street.Turn,
                5 => Street.River,
                _ => throw new ApplicationException()
            };

            var allLines = new List<string>();
            // The root call starts with nothing committed, an empty line and OOP to act;
            // isFirstBetADonk is passed as the flag saying IP bet last, so OOP's opening bet on
            // the starting street is treated as a donk bet.
            AddScriptLines(allLines, bettingConfigurations, startingStreet, startingPot, 0, 0, startingEffStack, minBetInChips, "", RelativePosition.Oop, isFirstBetADonk, false, 0, 0, 0, 0, minimumPercentSizeDiff);
            // Lines whose last amount equals the effective stack, matched by text, or that end in a
            // call or check-down are kept, so the stack must format the same way here as in the
            // generated lines. Each kept line still carries every earlier size, so the whole tree is
            // rebuilt from these; a fold line repeats the sizes of its call line.
            var keptLines = allLines.Where(l => l.EndsWith(startingEffStack.ToString()) || l.Split(' ').TakeLast(2).Distinct().Count() == 1).ToList();

            var script = new List<string>();
            script.Add($"set_threads {threads}");
            // Accuracy is a percent of the starting pot turned into chips: pot 100 with accuracy
            // 0.5 writes set_accuracy 0.5.
            script.Add(FormattableString.Invariant($"set_accuracy {startingPot * (accuracy / 100.0f)}"));
            script.Add("set_range OOP " + string.Join(" ", oopRange.Select(f => f.ToString(CultureInfo.InvariantCulture))));
            script.Add("set_range IP " + string.Join(" ", ipRange.Select(f => f.ToString(CultureInfo.InvariantCulture))));
            script.Add("set_board " + string.Join("", boards[0]));
            script.Add($"set_eff_stack {startingEffStack}");
            script.Add("set_isomorphism 1 0");
            script.Add($"set_pot 0 0 {startingPot}");
            // clear_lines comes before the add_line commands so the tree is made only of the kept
            // lines.
            script.Add("clear_lines");
            foreach (var line in keptLines)
            {
                script.Add("add_line " + line);
            }

            // Each board gets its own block, while the ranges, stack, pot and lines set above
            // apply to all of them.
            for (var i =0; i < boards.Count; i++)
            {
                var board = string.Join("", boards[i]);
                if (saveType != SaveType.None)
                {
                    var filePath = Path.Combine(saveDirectory, $"{board}.cfr");
                    // skip_if_done names the label written at the end of this board's block, so a
                    // board whose save file already exists can jump past its solve.
                    script.Add($"skip_if_done \"{filePath}\" next");
                }

                // boards[0] was already set among the settings above, so only later boards need a
                // set_board here.
                if (i > 0)
                    script.Add($"set_board " + string.Join("", $"{board}"));

                // The tree is rebuilt for each board from the lines added above.
                script.Add("build_tree");

                if (rakePercentOfPot > 0)
                    script.Add(FormattableString.Invariant($"set_rake {rakePercentOfPot / 100} {rakeCapInChips}"));

                // The default goSeconds of -1 gives a plain go with no seconds.
                script.Add(goSeconds > -1.0f ? $"go {goSeconds} seconds" : "go");
                script.Add("wait_for_solver");

                if (saveType != SaveType.None)
                {
                    var filePath = Path.Combine(saveDirectory, $"{board}.cfr");
                    // Turn saves drop rivers, Flop saves drop turns, and every other type saves
                    // the full tree.
                    var dumpOption = saveType == SaveType.Turn ? "no_rivers" : (saveType == SaveType.Flop ? "no_turns" : "full");
                    script.Add($"dump_tree \"{filePath}\" {dumpOption}");
                }
                
                script.Add("LABEL: next");
                script.Add($"echo \"{i + 1} out of {boards.Count} done\"");
                script.Add($"solver_time");
            }

            script.Add($"echo \"This script has completed. You can close this window.\"");
            if (saveType != SaveType.None && !string.IsNullOrWhiteSpace(saveDirectory))
            {
                script.Add($"echo \"Saved files are in the {saveDirectory} directory\"");
            }

            return string.Join(Environment.NewLine, script);
        }

        /// <summary>
        /// Depth-first builder: for the current state it lists the acting player's options as
        /// cumulative chip amounts, appends each to currentLine, and either records the line or
        /// recurses with the other player to act. Fold and all-in lines are recorded, and a call or
        /// check that closes a street starts the next street with OOP to act. On the river that
        /// closing call or check is recorded instead. Every add is guarded, so a line is never
        /// stored twice.
        /// </summary>
        private static void AddScriptLines(List<string> lines, List<BettingConfiguration> bettingConfigurations, Street street, float startingPot,
            float oopChipsOut, float ipChipsOut, float startingEffStack, float minBetInChips, 
            string currentLine, RelativePosition actingPosition, 
            bool wasIpLastToBetPreviousStreet, bool hasBetOnCurrentStreet, int streetActionCount, int streetBetCount, float lastBetSize, float lastBetOnCurrentStreet,
            float minPercentBetSizeDiff)
        {
            if (lines == null)
                throw new ArgumentNullException(nameof(lines));

            // The pot here has no uncalled doubling, and the ratio is rounded to an int, so stack
            // 200, pot 100 and nothing committed give 2. First throws when no configuration's
            // MinSpr to MaxSpr range holds it.
            var spr = GetSpr(startingEffStack, startingPot + ipChipsOut + oopChipsOut, ipChipsOut, oopChipsOut);
            // A donk bet is OOP leading into the player who bet last on the previous street; once
            // anyone bets on this street it no longer applies.
            var isDonkBet = actingPosition == RelativePosition.Oop && wasIpLastToBetPreviousStreet && !hasBetOnCurrentStreet;
            
            var bettingConfiguration = bettingConfigurations.First(c => spr <= c.MaxSpr && spr >= c.MinSpr);
            var sizesAvailableInSyntax = actingPosition == RelativePosition.Oop ? GetOopSizes(bettingConfiguration, street, hasBetOnCurrentStreet, isDonkBet) : GetIpSizes(bettingConfiguration, street, hasBetOnCurrentStreet);

            var sizesInChips = GetSizesInChips(bettingConfiguration, actingPosition, startingPot, oopChipsOut, ipChipsOut, 
                minBetInChips, startingEffStack, sizesAvailableInSyntax, street, streetBetCount, lastBetSize, isDonkBet, lastBetOnCurrentStreet);

            
            float? sizeInChipsMadeByUser = null;
            if (!string.IsNullOrWhiteSpace(currentLine))
            {
                // The last amount in the line is the opponent's latest commitment, which is also
                // the call option; when it is among the sizes it is passed as ignoreSize so
                // merging can never drop it.
                var lastSizeInCurrentLine = float.Parse(currentLine.Split(' ').Last());
                if (sizesInChips.Contains(lastSizeInCurrentLine))
                    sizeInChipsMadeByUser = lastSizeInCurrentLine;
            }
            var ownChipsOut = actingPosition == RelativePosition.Ip ? ipChipsOut : oopChipsOut;
            // Merging measures sizes against the pot as if the current bet were called.
            sizesInChips = MergeSimilarSizes(sizesInChips, minPercentBetSizeDiff, GetPotSize(startingPot, oopChipsOut, ipChipsOut), sizeInChipsMadeByUser);
            // The check or fold is never merged into a small bet.
            if (!sizesInChips.Contains(ownChipsOut))
                sizesInChips.Insert(0, ownChipsOut);

            // Sizes are ascending after MergeSimilarSizes unless its threshold is 0, in which case
            // they keep the order GetSizesInChips built, with the own commitment possibly put
            // first.
            foreach (var size in sizesInChips)
            {
                var sizesLine = $"{currentLine} {size}".Trim();
                var nextPosition = actingPosition;
                var nextStreet = street;
                var nextStreetActionCount = streetActionCount;
                var nextStreetBetCount = streetBetCount;
                var nextLastBetSize = lastBetSize;
                var nextLastBetOnCurrentStreet = lastBetOnCurrentStreet;

                // A size equal to the effective stack is an all-in; the line ends here and is not
                // extended with a response.
                if (size == startingEffStack)
                {
                    if (!lines.Contains(sizesLine))
                        lines.Add(sizesLine);
                }
                else if (hasBetOnCurrentStreet && actingPosition == RelativePosition.Ip && size == ipChipsOut)
                {
                    // IP keeping the same commitment while a bet is open on this street is a fold,
                    // which ends the line.
                    if (!lines.Contains(sizesLine))
                        lines.Add(sizesLine);
                }
                else if (hasBetOnCurrentStreet && actingPosition == RelativePosition.Oop && size == oopChipsOut)
                {
                    // The same fold case for OOP.
                    if (!lines.Contains(sizesLine))
                        lines.Add(sizesLine);
                }
                else
                {
                    // Any other size is a check, call, bet or raise and counts as an action on
                    // this street.
                    nextStreetActionCount = streetActionCount + 1;
                    if (actingPosition == RelativePosition.Ip)
                    {
                        ipChipsOut = size;
                        nextPosition = RelativePosition.Oop;

                        // Going above the opponent is a bet or raise: the increment becomes the
                        // new minimum size and is added to the street total used by the m syntax.
                        // For example, OOP has 20 in and IP goes to 60, so the increment is 40.
                        if (ipChipsOut > oopChipsOut)
                        {
                            nextStreetBetCount = streetBetCount + 1;
                            hasBetOnCurrentStreet = true;
                            wasIpLastToBetPreviousStreet = true;
                            nextLastBetSize = ipChipsOut - oopChipsOut;
                            nextLastBetOnCurrentStreet += nextLastBetSize;
                        }
                        else
                        {
                            // A check or call by IP clears the flag, so OOP's first bet on the
                            // next street is not a donk.
                            wasIpLastToBetPreviousStreet = false;
                        }
                    }
                    else
                    {
                        oopChipsOut = size;
                        nextPosition = RelativePosition.Ip;

                        if (oopChipsOut > ipChipsOut)
                        {
                            nextStreetBetCount = streetBetCount + 1;
                            hasBetOnCurrentStreet = true;
                            wasIpLastToBetPreviousStreet = false;
                            nextLastBetSize = oopChipsOut - ipChipsOut;
                            nextLastBetOnCurrentStreet += nextLastBetSize;
                        }
                    }

                    // A street closes when both have acted and commitments match, as in
                    // check-check or a call. The first action never closes it, so OOP's opening
                    // check still lets IP act.
                    if (nextStreetActionCount > 1 && ipChipsOut == oopChipsOut)
                    {
                        if (street == Street.River)
                        {
                            if (lines.Contains(sizesLine))
                                continue;
                            lines.Add(sizesLine);
                            continue;
                        }

                        // From the flop the next street is the turn and from the turn the river;
                        // per-street counters reset, but the chip totals carry over.
                        nextStreet = street == Street.Turn ? Street.River : Street.Turn;
                        nextPosition = RelativePosition.Oop;
                        hasBetOnCurrentStreet = false;
                        nextStreetActionCount = 0;
                        nextStreetBetCount = 0;
                        nextLastBetSize = 0;
                        nextLastBetOnCurrentStreet = 0;
                    }

                    // The line passed down already holds this size, so the child's last amount is
                    // the size just chosen.
                    AddScriptLines(lines, bettingConfigurations, nextStreet, startingPot, oopChipsOut, ipChipsOut, 
                        startingEffStack, minBetInChips, sizesLine.Trim(), nextPosition, 
                        wasIpLastToBetPreviousStreet, hasBetOnCurrentStreet, nextStreetActionCount, nextStreetBetCount, nextLastBetSize, nextLastBetOnCurrentStreet,
                        minPercentBetSizeDiff);
                }
            }
        }

        /// <summary>
        /// Gives the pot after the outstanding bet is called, which is startingPot plus twice the
        /// larger commitment: pot 100 with 30 and 10 out gives 160.
        /// </summary>
        private static float GetPotSize(float startingPot, float chipsOut1, float chipsOut2)
        {
            var higherChipsOut = chipsOut1 > chipsOut2 ? chipsOut1 : chipsOut2;
            var lowerChipsOut = chipsOut1 < chipsOut2 ? chipsOut1 : chipsOut2;
            var uncalled = Math.Abs(higherChipsOut - lowerChipsOut);
            return startingPot + higherChipsOut + lowerChipsOut + uncalled;
        }

        /// <summary>
        /// Keeps sizes greedily from largest to smallest and drops any size too close to one
        /// already kept, so of two near sizes the larger survives. Closeness compares (100 + bigger
        /// percent of pot) / (100 + smaller percent) with 1 + threshold/100. With pot 100 and
        /// threshold 12, 75 and 66 give 175/166 ≈ 1.05 and 66 is dropped. 100 and 75 give 200/175 ≈
        /// 1.14, so both stay. The input list itself is modified.
        /// </summary>
        public static List<float> MergeSimilarSizes(List<float> betSizes, float mergingThreshold, float pot, float? ignoreSize = null)
        {
            // A threshold of 0 returns the same list untouched: not sorted, and ignoreSize not
            // removed.
            if (mergingThreshold == 0)
                return betSizes;

            // ignoreSize is held out so no other size is measured against it or merged into it,
            // and it is added back afterwards.
            if (ignoreSize != null)
                betSizes.Remove(ignoreSize.Value);
            betSizes.Sort((a, b) => b.CompareTo(a));
            var mergedBetSizes = new List<float>();
            foreach (var size in betSizes)
            {
                var isMerged = false;
                foreach (var sizeAlreadyAdded in mergedBetSizes)
                {
                    var potPercentageOfSizeToBeAdded = size / pot * 100.0f;
                    var potPercentageOfSizeAlreadyAdded = sizeAlreadyAdded / pot * 100.0f;
                    var betBigger = Math.Max(potPercentageOfSizeToBeAdded, potPercentageOfSizeAlreadyAdded);
                    var betSmaller = Math.Min(potPercentageOfSizeToBeAdded, potPercentageOfSizeAlreadyAdded);
                    if ((100.0f + betBigger) / (100.0f + betSmaller) < (1.0 + ((double)mergingThreshold * 0.01)))
                    {
                        isMerged = true;
                        break;
                    }
                }

                if (!isMerged)
                {
                    mergedBetSizes.Add(size);
                }
            }
            
            if (ignoreSize != null && !mergedBetSizes.Contains(ignoreSize.Value))
                mergedBetSizes.Add(ignoreSize.Value);
            // The result is ascending whichever path added ignoreSize.
            mergedBetSizes.Sort();
            return mergedBetSizes;
        }

        /// <summary>
        /// Options start with the actor's own commitment (check or fold) and, when commitments
        /// differ, the opponent's (call). The converted syntax sizes and possibly an all-in follow.
        /// A chip amount already present is not added again.
        /// </summary>
        private static List<float> GetSizesInChips(BettingConfiguration betConfig, RelativePosition actingPosition, 
            float startingPot, 
            float oopChipsOut, float ipChipsOut, 
            float minBetInChips, float startingEffStack,
            List<string> sizesInSyntaxFormat, Street street, int streetBetCount, float lastBetSize, bool isDonkBet, float lastBetOnCurrentStreet)
        {
            var sizesInChips = new List<float>();
            sizesInChips.Add(actingPosition == RelativePosition.Ip ? ipChipsOut : oopChipsOut);
            if (oopChipsOut != ipChipsOut)
                sizesInChips.Add(actingPosition == RelativePosition.Ip ? oopChipsOut : ipChipsOut);
            // The local count includes the bet being considered: with a flop cap of 3 and two bets
            // already made it reaches 3, so only check or fold, call and all-in remain. A cap of 0
            // means no cap.
            streetBetCount++;
            if ((street == Street.Flop && betConfig.BettingCapFlop > 0 && streetBetCount >= betConfig.BettingCapFlop) ||
                (street == Street.Turn && betConfig.BettingCapTurn > 0 && streetBetCount >= betConfig.BettingCapTurn) ||
                (street == Street.River && betConfig.BettingCapRiver > 0 && streetBetCount >= betConfig.BettingCapRiver))
            {
                sizesInChips.Add(startingEffStack);
                return sizesInChips;
            }
            
            foreach (var sizeInSyntax in sizesInSyntaxFormat)
            {
                // Blank entries are skipped, so an empty size list offers no bets besides a
                // possible all-in.
                if (string.IsNullOrWhiteSpace(sizeInSyntax))
                    continue;
                
                var sizeInChips = ConvertSyntaxSizeToChips(startingPot, oopChipsOut, ipChipsOut, sizeInSyntax, 
                    startingEffStack, minBetInChips, betConfig.AllinThresholdStartingStack, betConfig.AllinThresholdCurrentStack,
                    lastBetSize, lastBetOnCurrentStreet);
                if (!sizesInChips.Contains(sizeInChips))
                    sizesInChips.Add(sizeInChips);
            }
            
            if (CanAddAllin(betConfig, actingPosition, street, startingPot, oopChipsOut, ipChipsOut, startingEffStack) && 
                !sizesInChips.Contains(startingEffStack))
            {
                // In a donk spot the all-in is added only when the donk list's first entry is
                // non-blank, so an empty or blank-led donk list offers no shove.
                if (!isDonkBet || !string.IsNullOrWhiteSpace(sizesInSyntaxFormat.FirstOrDefault()))
                {
                    sizesInChips.Add(startingEffStack);
                }
            }
            
            return sizesInChips;
        }

        /// <summary>
        /// The all-in is offered only when the stack left after calling is at most
        /// AddAllinIfLessThanPercentOfPot percent of the called pot, and the flag for the acting
        /// side and street is set. Example: stack 200, 50 out each, starting pot 100 give a called
        /// pot of 200 with 150 left, 75 percent. The flags cover flop, turn and river only, so
        /// other streets return false.
        /// </summary>
        private static bool CanAddAllin(BettingConfiguration betConfig, RelativePosition actingPosition, Street street,  
            float startingPot, float oopChipsOut, float ipChipsOut, float startingEffStack)
        {
            var lowerChipsOut = ipChipsOut < oopChipsOut ? ipChipsOut : oopChipsOut;
            var higherChipsOut = ipChipsOut > oopChipsOut ? ipChipsOut : oopChipsOut;
            var uncalledChips = Math.Abs(higherChipsOut - lowerChipsOut);
            var pot = startingPot + higherChipsOut + lowerChipsOut + uncalledChips;
                
            var effCallSpr = (startingEffStack - lowerChipsOut - uncalledChips) / pot * 100.0f;
            if (effCallSpr > betConfig.AddAllinIfLessThanPercentOfPot)
                return false;
            
            if (actingPosition == RelativePosition.Ip && (street == Street.Flop && betConfig.IpAddAllinFlop || 
                street == Street.Turn && betConfig.IpAddAllinTurn || 
                street == Street.River && betConfig.IpAddAllinRiver))
                return true;
            if (actingPosition == RelativePosition.Oop && (street == Street.Flop && betConfig.OopAddAllinFlop || 
                street == Street.Turn && betConfig.OopAddAllinTurn || 
                street == Street.River && betConfig.OopAddAllinRiver))
                return true;
            return false;
        }

        /// <summary>
        /// Converts one size string to the actor's new cumulative commitment. The string yields a
        /// bet on top of the call, measured against the called pot. That bet is raised to at least
        /// lastBetSize and minBetInChips, added to the call, and pushed to the effective stack by
        /// the all-in thresholds. The result is then rounded to a whole chip. Suffixes are read
        /// case-insensitively, and text that does not parse throws ApplicationException.
        /// </summary>
        private static float ConvertSyntaxSizeToChips(float startingPot, float chipsOut1, float chipsOut2, string sizeInSyntax, 
            float startingStack, float minBetInChips, 
            float allinThresholdStartingStack, float allinThresholdCurrentStack,
            float lastBetSize, float lastBetOnCurrentStreet)
        {
            var higherChipsOut = chipsOut1 > chipsOut2 ? chipsOut1 : chipsOut2;
            var lowerChipsOut = chipsOut1 < chipsOut2 ? chipsOut1 : chipsOut2;
            var uncalled = Math.Abs(higherChipsOut - lowerChipsOut);
            var pot = startingPot + higherChipsOut + lowerChipsOut + uncalled;
            sizeInSyntax = sizeInSyntax.ToLower();
            float size;
            // m scales the largest street total so far: facing a 30 bet with nothing in on this
            // street, 2.5m gives a size of 45 and a commitment of 75.
            if (sizeInSyntax.EndsWith("m"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("m", ""), out var multiplyOfLastBetSize))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                
                // higherChipsOut less the last bet on the street is what each player had in before
                // this street.
                size = lastBetOnCurrentStreet * multiplyOfLastBetSize - uncalled - (lowerChipsOut - (higherChipsOut - lastBetOnCurrentStreet));
            } else if (sizeInSyntax.EndsWith("x"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("x", ""), out var multiplyOfLastBet))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // x multiplies the amount to call: with 10 in facing 40, 3x gives a size of 60 and
                // a commitment of 100.
                size = uncalled * multiplyOfLastBet - uncalled;
            } else if (sizeInSyntax.EndsWith("c"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("c", ""), out var cChips))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // c is a fixed chip amount bet on top of the call.
                size = cChips;
            } else if (sizeInSyntax.EndsWith("e"))
            {
                if (!float.TryParse(sizeInSyntax.Replace("e", ""), out var eChips))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // e spreads the stack left after calling over that many equal pot-fraction bets.
                // Pot 100 with 150 behind gives U = 4, and 2e gives 0.5 × (4^(1/2) − 1), half pot,
                // 50. A called half-pot bet then leaves pot 200 with 100 behind, exactly one more
                // half-pot bet.
                var allinSize = startingStack - higherChipsOut;
                var U = (pot + 2.0f * allinSize) / pot;
                var N = 1.0f / eChips;
                var spr = Math.Pow(U, N) - 1.0;
                var betPercentageOfPot = 0.5 * spr;
                size = pot * (float)betPercentageOfPot;
            } else if (sizeInSyntax.Equals("ai"))
            {
                // ai asks for the whole starting stack, which the capping below always turns into
                // exactly the effective stack.
                size = startingStack;
            } else
            {
                if (!float.TryParse(sizeInSyntax, out var potPercentageBetSize))
                    throw new ApplicationException("invalid bet size syntax " + sizeInSyntax);
                // A bare number is a percent of the called pot: 33 into a pot of 100 gives 33.
                size = pot * potPercentageBetSize / 100.0f;
                
                

            }

            // A raise is at least the previous raise increment, and any bet is at least
            // minBetInChips.
            if (size < lastBetSize)
                size = lastBetSize;
            if (size < minBetInChips)
                size = minBetInChips;

            var finalChipsOut = size + uncalled + lowerChipsOut;
            var sizeEffStack = startingStack - lowerChipsOut;            
            // There are two all-in thresholds: the bet as a share of the stack the actor has
            // behind, and the resulting commitment as a share of the starting stack. With stack
            // 200, nothing in and a current-stack threshold of 67, a bet of 150 is 0.75 of 200 and
            // becomes 200.
            if (size / sizeEffStack >= (allinThresholdCurrentStack / 100.0f))
            {
                finalChipsOut = startingStack;
            }
            else if (finalChipsOut >= startingStack * (allinThresholdStartingStack / 100.0f))
            {
                finalChipsOut = startingStack;
            } else if (finalChipsOut >= startingStack)
            {
                // Anything still at or above the stack is capped to it.
                finalChipsOut = startingStack;
            }

            return (float) Math.Round(finalChipsOut);
        }

        /// <summary>
        /// Divides the shorter remaining stack by the pot and rounds to an int with midpoints to
        /// even, so 2.5 becomes 2; this integer is matched against MinSpr and MaxSpr.
        /// </summary>
        private static int GetSpr(float startingEfStack, float pot, float chips1, float chips2)
        {
            var remainingStack1 = startingEfStack - chips1;
            var remainingStack2 = startingEfStack - chips2;
            return (int) Math.Round(Math.Min(remainingStack1, remainingStack2) / pot);
        }

        /// <summary>
        /// The flop has no donk list, while on turn and river a donk bet takes the donk sizes. Any
        /// street other than flop, turn or river throws.
        /// </summary>
        private static List<string> GetOopSizes(BettingConfiguration betConfig, Street street, bool hasBetOnStreet, bool isDonkBet)
        {
            if (street == Street.Flop)
            {
                if (hasBetOnStreet)
                    return betConfig.OopFlopRaiseSizes;
                return betConfig.OopFlopBetSizes;
            } 
            if (street == Street.Turn)
            {
                if (isDonkBet)
                    return betConfig.OopTurnDonkSizes;
                if (hasBetOnStreet)
                    return betConfig.OopTurnRaiseSizes;
                return betConfig.OopTurnBetSizes;
            }
            if (street == Street.River)
            {
                if (isDonkBet)
                    return betConfig.OopRiverDonkSizes;
                if (hasBetOnStreet)
                    return betConfig.OopRiverRaiseSizes;
                return betConfig.OopRiverBetSizes;
            }

            throw new ApplicationException();
        }
        
        /// <summary>
        /// IP has no donk case but otherwise follows the same street rules and throw as
        /// GetOopSizes.
        /// </summary>
        private static List<string> GetIpSizes(BettingConfiguration betConfig, Street street, bool hasBetOnStreet)
        {
            if (street == Street.Flop)
            {
                if (hasBetOnStreet)
                    return betConfig.IpFlopRaiseSizes;
                return betConfig.IpFlopBetSizes;
            } 
            if (street == Street.Turn)
            {
                if (hasBetOnStreet)
                    return betConfig.IpTurnRaiseSizes;
                return betConfig.IpTurnBetSizes;
            }
            if (street == Street.River)
            {
                if (hasBetOnStreet)
                    return betConfig.IpRiverRaiseSizes;
                return betConfig.IpRiverBetSizes;
            }

            throw new ApplicationException();
        }
    }
}
