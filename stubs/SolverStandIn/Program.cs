// Stand-in for the outside solver program that Poker.UniversalPokerInterface.UpiSolver drives over
// stdin/stdout. It is not a solver: it builds the game tree from the script's pot, stack, board and
// add_line lines, spreads every strategy evenly unless set_strategy sets one, narrows ranges down
// the line by them and rates hands by their showdown strength against the other range on the
// current board.
// Switches: --v1 answers with the older protocol (no end marker), --activation asks for a key and
// refuses every key.
using System.Globalization;
using System.Text;
using Poker;

// Unlike a real solver, which computes an equilibrium while it runs, this stub's go loop only
// sleeps and halves a number. Every strategy, range, EV and exploitability figure it prints
// therefore comes from the even split or from set_strategy rows and showdown equity, not from a
// solve. Commands are still answered one line at a time from stdin while that loop writes its
// progress lines from another thread.
var standIn = new SolverStandIn.Solver(args.Contains("--v1"));
if (args.Contains("--activation"))
{
    Console.WriteLine("PIOSOLVER stand-in: ENTER YOUR ACTIVATION KEY");
    Console.ReadLine();
    Console.WriteLine("ACTIVATION REFUSED: this stand-in accepts no key");
    return;
}

Console.WriteLine(args.Contains("--v1") ? "PIOSOLVER stand-in, protocol v1" : "PIOSOLVER stand-in 2.0");
string? line;
while ((line = Console.ReadLine()) != null)
{
    standIn.Handle(line.Trim());
}

standIn.StopSolve();

namespace SolverStandIn
{
    public class TreeNode
    {
        public required string Type { get; init; }
        public int Oop { get; init; }
        public int Ip { get; init; }
        public int Cards { get; init; }
        public int Actor { get; init; }
        public List<string> Children { get; } = new();
    }

    public class Solver(bool isVersion1)
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly string[] MultiLine = ["show_node", "show_children", "show_strategy", "calc_ev", "calc_eq_node", "calc_results", "show_categories", "show_all_freqs", "show_all_lines", "print_all_strats"];
        private readonly float[][] _ranges = [new float[1326], new float[1326]];
        private readonly List<string> _board = new();
        private readonly List<int[]> _lines = new();
        private readonly Dictionary<string, TreeNode> _tree = new();
        private readonly Dictionary<string, float[][]> _setStrategies = new();
        private readonly object _outputLock = new();
        private string? _endString;
        private int[] _pot = [0, 0, 0];
        private int _effStack;
        private float _accuracy;
        private float _exploitability;
        private float _runningTime;
        private Thread? _solveThread;
        private volatile bool _stopRequested;

        public void Handle(string line)
        {
            var command = line.Split(' ')[0];
            var rest = line.Length > command.Length ? line[(command.Length + 1)..].Trim() : "";
            try
            {
                switch (command)
                {
                    case "set_end_string":
                        _endString = rest;
                        Write("set_end_string ok!");
                        return;
                    case "reset_end_string":
                        _endString = null;
                        Write("reset_end_string ok!");
                        return;
                    case "set_info_freq":
                        Write("set_info_freq ok!");
                        return;
                    case "stop":
                        StopSolve();
                        Write("stop ok!");
                        return;
                    case "go":
                        Go(rest);
                        return;
                }

                var reply = Answer(command, rest);
                Reply(reply, MultiLine.Contains(command));
            }
            catch (Exception ex) when (ex is ArgumentException or FormatException or KeyNotFoundException or IndexOutOfRangeException or IOException)
            {
                Reply([$"ERROR: {ex.Message}"], false);
            }
        }

        private List<string> Answer(string command, string rest)
        {
            switch (command)
            {
                case "is_ready": return ["is_ready ok!"];
                case "set_range":
                    var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    _ranges[Player(parts[0])] = parts.Skip(1).Select(v => float.Parse(v, Inv)).ToArray();
                    return ["set_range ok!"];
                case "set_board":
                    _board.Clear();
                    _board.AddRange(PokerHelper.GetCardsFromString(rest));
                    return ["set_board ok!"];
                case "set_pot":
                    _pot = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => (int)float.Parse(v, Inv)).ToArray();
                    return ["set_pot ok!"];
                case "set_eff_stack":
                    _effStack = (int)float.Parse(rest, Inv);
                    return ["set_eff_stack ok!"];
                case "set_accuracy":
                    _accuracy = float.Parse(rest, Inv);
                    return ["set_accuracy ok!"];
                case "clear_lines":
                    _lines.Clear();
                    return ["clear_lines ok!"];
                case "add_line":
                    _lines.Add(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => (int)Math.Round(float.Parse(v, Inv))).ToArray());
                    return ["add_line ok!"];
                case "build_tree":
                    BuildTree();
                    return ["build_tree ok!"];
                // These commands are only acknowledged, with no effect on any later answer. A real
                // solver takes rake out of the pot and spreads the solve over the set number of
                // threads.
                case "set_threads" or "set_isomorphism" or "set_rake" or "skip_if_done" or "echo" or "solver_time" or "LABEL:":
                    return [$"{command} ok!"];
                case "show_effective_stack": return [_effStack.ToString(Inv)];
                case "show_node": return NodeLines(rest);
                case "show_children":
                    return Children(rest).SelectMany((child, i) => NodeLines(child).Prepend($"child {i}:")).ToList();
                case "show_strategy":
                    return Rows(rest).Select(row => string.Join(' ', row.Select(Format))).ToList();
                case "set_strategy":
                    var strategyArgs = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var frequencies = strategyArgs.Skip(1).Select(v => float.Parse(v, Inv)).ToArray();
                    var rows = Rows(strategyArgs[0]).ToArray();
                    if (frequencies.Length == 1327)
                    {
                        rows[(int)frequencies[0]] = frequencies[1..];
                    }
                    else if (frequencies.Length == rows.Length * 1326)
                    {
                        rows = frequencies.Chunk(1326).ToArray();
                    }
                    else
                    {
                        throw new ArgumentException("set_strategy takes a child number and 1326 frequencies, or 1326 for each child");
                    }

                    _setStrategies[strategyArgs[0]] = rows;
                    return ["set_strategy ok!"];
                case "lock_node":
                    Find(rest);
                    return ["lock_node ok!"];
                case "show_all_lines":
                    return NodeIds("r").ToList();
                case "print_all_strats":
                    return NodeIds("r").Where(id => _tree[Find(id).Skeleton].Type.EndsWith("_DEC"))
                        .Select(id => $"{id}: " + string.Join(' ', Shares(id).Select(s => $"{s.Child[(id.Length + 1)..]} {Format(s.Share)}"))).ToList();
                case "show_range":
                    var rangeArgs = rest.Split(' ');
                    return [string.Join(' ', Range(Player(rangeArgs[0]), rangeArgs[1]).Select(Format))];
                case "calc_ev":
                    var evArgs = rest.Split(' ');
                    return [string.Join(' ', Ev(Player(evArgs[0]), evArgs[1]).Select(Format))];
                case "calc_eq_node":
                    var eqArgs = rest.Split(' ');
                    return [string.Join(' ', Equity(Player(eqArgs[0]), eqArgs[1]).Select(Format))];
                case "calc_results":
                    float Average(int player) => Weighted(Ev(player, "r:0"), Range(player, "r:0"));
                    // The MES lines repeat the EV averages here. A real solver works out maximally
                    // exploitative values from a best response, so they generally differ from the
                    // EV lines.
                    return [$"running time: {_runningTime.ToString(Inv)}", $"EV OOP: {Format(Average(0))}", $"EV IP: {Format(Average(1))}",
                        $"OOP's MES: {Format(Average(0))}", $"IP's MES: {Format(Average(1))}", $"Exploitable for: {Format(_exploitability)}"];
                case "show_categories":
                    var values = BoardEvaluator.GetHandValues(rest.Replace(" ", ""));
                    return [string.Join(' ', values.MadeHandValues.Values.Select(v => (int)v)), string.Join(' ', values.DrawHandValues.Values.Select(v => (int)v))];
                case "show_all_freqs":
                    return AllFrequencies("r:0").ToList();
                case "dump_tree":
                    DumpTree(rest);
                    return ["dump_tree ok!"];
                case "load_tree":
                    LoadTree(PathArgument(rest));
                    return ["load_tree ok!"];
                default:
                    throw new ArgumentException($"unknown command {command}");
            }
        }

        private void Write(string line)
        {
            lock (_outputLock)
            {
                Console.WriteLine(line);
            }
        }

        private void Reply(List<string> lines, bool isMultiLine)
        {
            lock (_outputLock)
            {
                lines.ForEach(Console.WriteLine);
                if (_endString != null)
                {
                    Console.WriteLine(_endString);
                }
                else if (isVersion1 && isMultiLine)
                {
                    Console.WriteLine("END");
                }
            }
        }

        private static int Player(string position) => position.ToUpperInvariant() switch
        {
            "OOP" => 0,
            "IP" => 1,
            _ => throw new ArgumentException($"unknown position {position}"),
        };

        private static string Format(float value) => float.IsNaN(value) ? "nan" : value.ToString("0.#####", Inv);

        private static float Weighted(float[] values, float[] weights)
        {
            float sum = 0, total = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if (weights[i] > 0 && !float.IsNaN(values[i]))
                {
                    sum += values[i] * weights[i];
                    total += weights[i];
                }
            }

            return total > 0 ? sum / total : 0;
        }

        // The tree is kept with every dealt card written as "*"; the cards of a real id are read back
        // out of it by Find.
        private void BuildTree()
        {
            if (_board.Count < 3)
            {
                throw new ArgumentException("the stand-in builds postflop trees only: set_board needs 3 to 5 cards");
            }

            _tree.Clear();
            _setStrategies.Clear();
            _tree["r"] = new TreeNode { Type = "ROOT", Cards = _board.Count, Children = { "0" } };
            _tree["r:0"] = new TreeNode { Type = "OOP_DEC", Cards = _board.Count };
            AddOptions("r:0", false);
            foreach (var amounts in _lines)
            {
                string id = "r:0";
                bool checkedBefore = false;
                foreach (int amount in amounts)
                {
                    var node = _tree[id];
                    int own = node.Actor == 0 ? node.Oop : node.Ip;
                    int other = node.Actor == 0 ? node.Ip : node.Oop;
                    string action = amount > Math.Max(own, other) ? $"b{amount}" : amount == own && own < other ? "f" : "c";
                    id = AddChild(id, action, checkedBefore);
                    checkedBefore = action == "c" && _tree[id].Type.EndsWith("_DEC");
                    if (_tree[id].Type == "SPLIT_NODE")
                    {
                        id += ":*";
                        checkedBefore = false;
                    }
                    else if (_tree[id].Type == "END_NODE")
                    {
                        break;
                    }
                }
            }
        }

        private string AddChild(string parentId, string action, bool checkedBefore)
        {
            var parent = _tree[parentId];
            string id = $"{parentId}:{action}";
            if (_tree.ContainsKey(id))
            {
                return id;
            }

            int amount = action[0] == 'b' ? int.Parse(action[1..], Inv) : Math.Max(parent.Oop, parent.Ip);
            int oop = parent.Actor == 0 && action != "f" ? amount : parent.Oop;
            int ip = parent.Actor == 1 && action != "f" ? amount : parent.Ip;
            bool closes = action == "c" && (parent.Oop != parent.Ip || checkedBefore);
            string type = action == "f" ? "END_NODE"
                : !closes ? (parent.Actor == 0 ? "IP_DEC" : "OOP_DEC")
                : Math.Max(oop, ip) >= _effStack || parent.Cards == 5 ? "END_NODE" : "SPLIT_NODE";
            parent.Children.Add(action);
            _tree[id] = new TreeNode { Type = type, Oop = oop, Ip = ip, Cards = parent.Cards, Actor = 1 - parent.Actor };
            if (type == "SPLIT_NODE")
            {
                _tree[id].Children.Add("*");
                _tree[id + ":*"] = new TreeNode { Type = "OOP_DEC", Oop = oop, Ip = ip, Cards = parent.Cards + 1 };
                AddOptions(id + ":*", false);
            }
            else
            {
                AddOptions(id, action == "c");
            }

            parent.Children.Sort((a, b) => Order(a).CompareTo(Order(b)));
            return id;
        }

        /// <summary>A player may always check, or fold or call when facing a bet; the lines add the bets.</summary>
        private void AddOptions(string id, bool afterCheck)
        {
            var node = _tree[id];
            if (!node.Type.EndsWith("_DEC"))
            {
                return;
            }

            if (node.Oop != node.Ip)
            {
                AddChild(id, "f", false);
            }

            AddChild(id, "c", afterCheck);
        }

        private static int Order(string action) => action switch { "f" => -2, "c" => -1, "*" => 0, _ => int.Parse(action[1..], Inv) };

        /// <summary>Returns the tree id with dealt cards written as "*", and the board at that node.</summary>
        private (string Skeleton, List<string> Board) Find(string nodeId)
        {
            var board = _board.ToList();
            var skeleton = new StringBuilder();
            foreach (var part in nodeId.Split(':'))
            {
                string key = skeleton.Length == 0 ? part : $"{skeleton}:{part}";
                if (skeleton.Length > 0 && _tree.TryGetValue(skeleton.ToString(), out var parent) && parent.Type == "SPLIT_NODE")
                {
                    if (!PokerHelper.GetNewDeck().Contains(part) || board.Contains(part))
                    {
                        throw new ArgumentException($"{part} cannot be dealt at {skeleton}");
                    }

                    board.Add(part);
                    key = $"{skeleton}:*";
                }

                if (!_tree.ContainsKey(key))
                {
                    throw new ArgumentException($"no node {nodeId}");
                }

                skeleton.Clear().Append(key);
            }

            return (skeleton.ToString(), board);
        }

        private List<string> Children(string nodeId)
        {
            var (skeleton, board) = Find(nodeId);
            var node = _tree[skeleton];
            if (node.Type == "SPLIT_NODE")
            {
                return PokerHelper.GetNewDeck().Where(c => !board.Contains(c)).Select(c => $"{nodeId}:{c}").ToList();
            }

            return node.Children.Select(a => $"{nodeId}:{a}").ToList();
        }

        private List<string> NodeLines(string nodeId)
        {
            var (skeleton, board) = Find(nodeId);
            var node = _tree[skeleton];
            return [nodeId, node.Type, string.Join(' ', board), $"{_pot[0] + node.Oop} {_pot[1] + node.Ip} {_pot[2]}", $"{Children(nodeId).Count} children", "flags:"];
        }

        private static bool Blocked(string combo, List<string> board) => board.Contains(combo[..2]) || board.Contains(combo[2..]);

        /// <summary>Every action gets the same share of each combo that the board does not block.</summary>
        private float[] Strategy(string skeleton, List<string> board)
        {
            int count = _tree[skeleton].Children.Count;
            return PokerHelper.HandOrder.Select(c => Blocked(c, board) || count == 0 ? 0f : 1f / count).ToArray();
        }

        /// <summary>One strategy row for each child: the one set for the node, else the even one.</summary>
        private float[][] Rows(string nodeId)
        {
            if (_setStrategies.TryGetValue(nodeId, out var rows))
            {
                return rows;
            }

            var (skeleton, board) = Find(nodeId);
            var strategy = Strategy(skeleton, board);
            return _tree[skeleton].Children.Select(_ => strategy).ToArray();
        }

        private IEnumerable<string> NodeIds(string nodeId) => Children(nodeId).SelectMany(NodeIds).Prepend(nodeId);

        /// <summary>Each child of a decision node with its action's share of the acting player's range.</summary>
        private IEnumerable<(string Child, float Share)> Shares(string nodeId)
        {
            var range = Range(_tree[Find(nodeId).Skeleton].Actor, nodeId);
            return Children(nodeId).Zip(Rows(nodeId), (child, row) => (child, Weighted(row, range)));
        }

        /// <summary>The starting range, less blocked combos, times the player's own strategy at each of its decisions down the line.</summary>
        private float[] Range(int player, string nodeId)
        {
            var (_, board) = Find(nodeId);
            var range = PokerHelper.HandOrder.Select((c, i) => Blocked(c, board) ? 0f : _ranges[player][i]).ToArray();
            var parts = nodeId.Split(':');
            for (int depth = 2; depth < parts.Length; depth++)
            {
                var parentId = string.Join(':', parts.Take(depth));
                var (parentSkeleton, _) = Find(parentId);
                var parent = _tree[parentSkeleton];
                if (parent.Type.EndsWith("_DEC") && parent.Actor == player)
                {
                    var strategy = Rows(parentId)[parent.Children.IndexOf(parts[depth])];
                    for (int i = 0; i < range.Length; i++)
                    {
                        range[i] *= strategy[i];
                    }
                }
            }

            return range;
        }

        /// <summary>Share of the other player's range that each combo beats at showdown on the node's board, ties counting half.</summary>
        private float[] Equity(int player, string nodeId)
        {
            var (_, board) = Find(nodeId);
            var boardText = string.Concat(board);
            var hands = PokerHelper.HandOrder;
            var strength = hands.Select(c => Blocked(c, board) ? int.MaxValue : PhEval.Eval.EvalString(c + boardText)).ToArray();
            var opponent = Range(1 - player, nodeId);
            var equity = new float[hands.Count];
            for (int i = 0; i < hands.Count; i++)
            {
                if (strength[i] == int.MaxValue)
                {
                    equity[i] = float.NaN;
                    continue;
                }

                float won = 0, total = 0;
                for (int j = 0; j < hands.Count; j++)
                {
                    if (opponent[j] == 0 || hands[j].Contains(hands[i][..2]) || hands[j].Contains(hands[i][2..]))
                    {
                        continue;
                    }

                    total += opponent[j];
                    won += opponent[j] * (strength[i] < strength[j] ? 1 : strength[i] == strength[j] ? 0.5f : 0);
                }

                equity[i] = total > 0 ? won / total : 0;
            }

            return equity;
        }

        /// <summary>The combo's share of the whole pot: all of it or nothing after a fold, else by its equity.</summary>
        private float[] Ev(int player, string nodeId)
        {
            var (skeleton, _) = Find(nodeId);
            var node = _tree[skeleton];
            float pot = _pot[0] + _pot[1] + _pot[2] + node.Oop + node.Ip;
            if (nodeId.EndsWith(":f"))
            {
                // The player who folded is the one who did not act next.
                float share = node.Actor == player ? pot : 0;
                return Equity(player, nodeId).Select(e => float.IsNaN(e) ? e : share).ToArray();
            }

            // The EV is the whole current pot times showdown equity on the node's board, ignoring
            // any betting still to come. A real solver takes EV from play down the rest of the
            // tree under the solved strategies.
            return Equity(player, nodeId).Select(e => e * pot).ToArray();
        }

        private IEnumerable<string> AllFrequencies(string nodeId)
        {
            var (skeleton, _) = Find(nodeId);
            var node = _tree[skeleton];
            if (!node.Type.EndsWith("_DEC"))
            {
                yield break;
            }

            foreach (var (child, share) in Shares(nodeId))
            {
                yield return $"{child} : {Format(share)}";
                foreach (var line in AllFrequencies(child))
                {
                    yield return line;
                }
            }
        }

        private void Go(string rest)
        {
            var seconds = rest.EndsWith("seconds") ? float.Parse(rest.Split(' ')[0], Inv) : float.PositiveInfinity;
            _stopRequested = false;
            Write("go ok!");
            _solveThread = new Thread(() =>
            {
                if (_tree.Count == 0)
                {
                    Write("ERROR: no tree built");
                    return;
                }

                var started = DateTime.UtcNow;
                // Exploitability halves each iteration from half the pot until it reaches the set
                // accuracy, the time runs out or a stop comes.
                _exploitability = _pot[2] / 2f;
                // In a real solver this figure is measured from the current strategies, and it
                // need not fall by half each iteration or start from half the pot.
                while (!_stopRequested && _exploitability > _accuracy && (DateTime.UtcNow - started).TotalSeconds < seconds)
                {
                    Thread.Sleep(20);
                    _exploitability /= 2;
                    Write($"EXPLOITABLE FOR: {Format(_exploitability)}");
                }

                _runningTime = (float)(DateTime.UtcNow - started).TotalSeconds;
                Write("SOLVER: STOPPED");
            });
            _solveThread.Start();
        }

        public void StopSolve()
        {
            _stopRequested = true;
            _solveThread?.Join();
            _solveThread = null;
        }

        // A dumped tree is the script that builds it, so load_tree can build it again.
        private void DumpTree(string rest)
        {
            var path = PathArgument(rest);
            var lines = new List<string>
            {
                "set_range OOP " + string.Join(' ', _ranges[0].Select(Format)),
                "set_range IP " + string.Join(' ', _ranges[1].Select(Format)),
                "set_board " + string.Concat(_board),
                "set_pot " + string.Join(' ', _pot),
                $"set_eff_stack {_effStack}",
                $"set_accuracy {Format(_exploitability)}",
            };
            lines.AddRange(_lines.Select(l => "add_line " + string.Join(' ', l)));
            File.WriteAllLines(path, lines);
        }

        private static string PathArgument(string rest) => rest.StartsWith('"') ? rest.Split('"')[1] : rest.Split(' ')[0];

        /// <summary>
        /// A real solver saves and loads the solved tree with its strategies. Here loading replays
        /// the dumped script and rebuilds the tree, and BuildTree clears any set_strategy rows. The
        /// exploitability is then set to the loaded accuracy, which DumpTree wrote from the
        /// exploitability reached, without any solve.
        /// </summary>
        private void LoadTree(string path)
        {
            _lines.Clear();
            foreach (var line in File.ReadAllLines(path))
            {
                var command = line.Split(' ')[0];
                Answer(command, line[(command.Length + 1)..]);
            }

            BuildTree();
            _exploitability = _accuracy;
        }
    }
}
