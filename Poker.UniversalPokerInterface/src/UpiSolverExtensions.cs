/*
 * Extension methods on IUpiSolver that build node details from a series of solver queries.
 * GetFullNode is the main entry point. It loads the node, the effective stack and the simulation
 * results. For preflop nodes it adds the chips invested at root "r:0" to the pot. It then fills
 * both players and, at decision nodes, attaches the acting player's strategy with per-child labels
 * and EVs from the two label helpers. Both label helpers walk the children returned by
 * ShowChildrenAsync in the order the solver gives them.
 */
using Poker.Enums;
using Poker.UniversalPokerInterface;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Poker.UniversalPokerInterface.UpiSolver;

namespace Poker.UniversalPokerInterface
{
    public static class UpiSolverExtensions
    {
        /// <summary>
        /// Returns the coded actions (e.g. ':f', ':c', ':b10') following the specified node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns>List of subnodes</returns>
        public static async Task<List<string>> GetChildSubnodeLabels(this IUpiSolver solver, string? nodeId)
        {
            List<string> nodeLabels = new List<string>();
            // Each child adds at most one subnode label, since every alternative in the pattern
            // below is anchored to the end of the id.
            var childNodes = await solver.ShowChildrenAsync(nodeId).ConfigureAwait(false);

            // For a child id such as "r:0:c:b10" the match is ":b10", and group 1 keeps "b10"
            // without the colon. A child whose id does not end in ":f", ":c" or ":b" plus digits
            // adds no label.
            foreach (var subnode in childNodes)
                foreach (Match match in Regex.Matches(subnode.Id, @":(f$|c$|b\d+$)"))
                {
                    var subnodeLabel = match.Groups[1].Value;
                    nodeLabels.Add(subnodeLabel);
                }

            return nodeLabels;
        }
        /// <summary>
        /// Return the action represented by the specified subnode in the context of the current node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns>List of action labels</returns>
        public static async Task<List<string>> GetChildActionLabels(this IUpiSolver solver, string nodeId, int oopPreflopChips, int ipPreflopChips)
        {
            List<string> actionLabels = new List<string>();
            var childNodes = await solver.ShowChildrenAsync(nodeId).ConfigureAwait(false);

            foreach (var child in childNodes)
            {
                // When the caller passes zero for both players, the preflop chips come from the
                // root node. The parameters are overwritten here, so later children reuse the
                // fetched values unless the root's totals also sum to zero.
                if (child.IsPreflop && oopPreflopChips + ipPreflopChips == 0)
                {
                    var root = await solver.ShowNodeAsync("r:0").ConfigureAwait(false);
                    oopPreflopChips = root.OOPChipsInvested;
                    ipPreflopChips = root.IPChipsInvested;
                }
                // Unlike the subnode helper, this adds exactly one label per child.
                actionLabels.Add(Helpers.GetLastActionLabelFromNodeId(child.Id, oopPreflopChips, ipPreflopChips));
            }
            return actionLabels;
        }

        public static async Task<Dictionary<string,int>> GetPlayerStacksAtNodeAsync(this IUpiSolver solver, string nodeId)
        {
            var startStack = await solver.ShowEffectiveStackAsync().ConfigureAwait(false);
            var node = await solver.ShowNodeAsync(nodeId).ConfigureAwait(false);
            // Remaining stack is the effective starting stack minus the chips invested by this
            // node. For example, a stack of 100 with 30 invested leaves 70.
            var oopStack = startStack - node.OOPChipsInvested;
            var ipStack = startStack - node.IPChipsInvested;

            return new Dictionary<string, int> { {"OOP", oopStack }, {"IP", ipStack } };

        }

        public static async Task<FullNode?> GetFullNode(this IUpiSolver solver, string nodeId)
        {
            Node node = await solver.ShowNodeAsync(nodeId).ConfigureAwait(false);
            int efStack = await solver.ShowEffectiveStackAsync().ConfigureAwait(false);
            SimResult results = await solver.CalcResultsAsync().ConfigureAwait(false);
            var oopPreflopChips = 0;
            var ipPreflopChips = 0;

            // Preflop chips stay zero for non-preflop nodes, so the pot sums and the street chip
            // counts below add nothing extra.
            if (node.IsPreflop)
            {
                var root = await solver.ShowNodeAsync("r:0").ConfigureAwait(false);
                oopPreflopChips = root.OOPChipsInvested;
                ipPreflopChips = root.IPChipsInvested;
            }
            var chipsOutByPlayerPos = Helpers.ChipsOutOnCurrentStreet(nodeId, oopPreflopChips, ipPreflopChips);

            // For preflop nodes the starting pot includes the root's invested chips. For example,
            // root amounts of 1 and 2 with a node pot of 0 give 3. ExploitableForPot divides by
            // that same pot, and hand categories are queried only when the node is not preflop.
            FullNode nodeData = new FullNode
            {   OopPreflopChips = oopPreflopChips,
                IpPreflopChips = ipPreflopChips,
                Board = node.Board,
                ChildCount = node.ChildCount,
                Flags = node.Flags,
                Id = node.Id,
                Type = node.Type,
                StartingPot = node.IsPreflop ? (oopPreflopChips + ipPreflopChips + node.StartingPot) : node.StartingPot,
                HandCategoryGroups = node.IsPreflop ? null :
                                                      await solver.ShowCategoriesAsync(node.Board).ConfigureAwait(false),
                ExploitableFor = results.ExploitableFor,
                ExploitableForPot = (results.ExploitableFor / (node.IsPreflop ? (oopPreflopChips + ipPreflopChips + node.StartingPot) : node.StartingPot)),
                PlayerOOP = new Player {
                    ChipsInvested = node.OOPChipsInvested,
                    ChipsOut = chipsOutByPlayerPos["OOP"],
                    Range = await solver.ShowRangeAsync(RelativePosition.OOP, nodeId).ConfigureAwait(false),
                    StartingStack = efStack,
                    CurrentEv = await solver.CalcEvAsync(RelativePosition.OOP, nodeId ?? "", chipsOutByPlayerPos["OOP"]).ConfigureAwait(false),
                    Ev = results.EvOop,
                    Position = RelativePosition.OOP
                },
                PlayerIP = new Player
                {
                    ChipsInvested = node.IPChipsInvested,
                    ChipsOut = chipsOutByPlayerPos["IP"],
                    Range = await solver.ShowRangeAsync(RelativePosition.IP, nodeId).ConfigureAwait(false),
                    StartingStack = efStack,
                    CurrentEv = await solver.CalcEvAsync(RelativePosition.IP, nodeId ?? "", chipsOutByPlayerPos["IP"]).ConfigureAwait(false),
                    Ev = results.EvIp,
                    Position = RelativePosition.IP
                }
            };

            // Only IP_DEC and OOP_DEC nodes have an acting player. Every other node type returns
            // without strategy data.
            var actingPlayerPos = node.Type switch
            {
                NodeType.IP_DEC => RelativePosition.IP,
                NodeType.OOP_DEC => RelativePosition.OOP,
                _ => (RelativePosition?)null
            };

            if (actingPlayerPos != null)
            {
                var strategy = await solver.ShowStrategyAsync(nodeId).ConfigureAwait(false);
                var subnodeLabels = await GetChildSubnodeLabels(solver, nodeId).ConfigureAwait(false);
                // Subnode labels, action labels and the EV array are filled in child order, so
                // index i in each refers to the same child.
                var actionLabels = await GetChildActionLabels(solver, nodeId, oopPreflopChips, ipPreflopChips).ConfigureAwait(false);

                float[][] strategyHandEvs = new float[subnodeLabels.Count][];
                for (int i = 0; i < subnodeLabels.Count; i++)
                {
                    var subnodeLabel = subnodeLabels[i];
                    // Each child's EV is computed for the acting player at the child id formed by
                    // appending ":label". The chips-out key is the enum's name, "IP" or "OOP",
                    // which matches the keys read above.
                    strategyHandEvs[i] = await solver.CalcEvAsync((RelativePosition)actingPlayerPos, $"{nodeId}:{subnodeLabel}", chipsOutByPlayerPos[$"{actingPlayerPos}"]).ConfigureAwait(false);
                }

                // Strategy data is set only on the acting player. The other player's strategy
                // fields are left unset.
                var player = (actingPlayerPos == RelativePosition.IP) ? nodeData.PlayerIP : nodeData.PlayerOOP;
                player.Strategy = strategy;
                player.StrategyActionLabels = actionLabels;
                player.StrategySubnodesLabels = subnodeLabels;
                player.StrategyHandEvs = strategyHandEvs;
            }

            return nodeData;
        }

    }
}
