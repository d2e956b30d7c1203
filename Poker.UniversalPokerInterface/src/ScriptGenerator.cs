/*
 * Builds a solver script by handing a bet-tree configuration to an external converter program and
 * post-processing its text output. ScriptConfiguration holds every setting.
 * ScriptGenerator.Convert writes those settings as "#Key#value" lines to the converter's standard
 * input and reads back the script line by line. It swaps each range line for the configured
 * ranges, then appends thread, accuracy and go commands. The street, inferred from the board size,
 * decides which turn and river bet-size variants are sent, so Board must be set before Convert
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using Poker;
using Serilog;

namespace Poker.UniversalPokerInterface
{
    /// <summary>
    /// Mutable bag of settings for one tree build and solve; ScriptGenerator reads it through its
    /// Config property and sends most members to the converter as text.
    /// </summary>
    public class ScriptConfiguration
    {
        /// <summary>
        /// Convert turns -1 into a bare "go" and any value of 0 or more into "go N seconds".
        /// </summary>
        public int GoSeconds { get; set; } = -1; // default: No time limit
        public int Id { get; set; }
        public string Name { get; set; }
        public int Threads { get; set; }
        public float Accuracy { get; set; }
        /// <summary>
        /// Range0 is written into the script's OOP range line and Range1 into its IP range line,
        /// each as space-separated invariant-culture floats; the converter itself receives empty
        /// range keys.
        /// </summary>
        public IList<float> Range0 { get; set; }
        public IList<float> Range1 { get; set; }
        /// <summary>
        /// The card count decides the street in Convert, which switches the turn and river settings
        /// it sends, so this list must be non-null.
        /// </summary>
        public List<string> Board { get; set; }
        public int Pot { get; set; }
        public int EffectiveStacks { get; set; }
        public int AllinThreshold { get; set; } = 70;
        public int AddAllinOnlyIfLessThanThisTimesThePot { get; set; } = 500;
        public int MinimumBetsize { get; set; }
        public bool UseUnifiedBetAfterRaise { get; set; }
        public string UnifiedBetAfterRaise { get; set; } = "";
        public bool UseUnifiedRaiseAfterRaise { get; set; }
        public string UnifiedRaiseAfterRaise { get; set; } = "";
        public bool ForceIPBet { get; set; }
        public bool ForceOOPBet { get; set; }
        public int Cap { get; set; }
        public bool CapEnabled { get; set; }
        public string CapMode { get; set; } = "NoLimit";
        public string RemovedLines { get; set; } = "";
        public string ExtraLines { get; set; } = "";

        //OOP
        public string FlopConfig_BetSize { get; set; } = "";
        public string FlopConfig_RaiseSize { get; set; } = "";
        public bool FlopConfig_AddAllin { get; set; }
        public string FlopConfig_DonkBetSize { get; set; } = "";

        public string TurnConfig_BetSize { get; set; } = "";
        public string TurnConfig_RaiseSize { get; set; } = "";
        public bool TurnConfig_AddAllin { get; set; }
        public string TurnConfig_DonkBetSize { get; set; } = "";

        public string RiverConfig_BetSize { get; set; } = "";
        /// <summary>
        /// Each _Recalc member is sent in place of its plain counterpart only when the board puts
        /// the game on the river; on earlier streets the plain value is used.
        /// </summary>
        public string RiverConfig_BetSize_Recalc { get; set; } = "";
        public string RiverConfig_RaiseSize { get; set; } = "";
        public string RiverConfig_RaiseSize_Recalc { get; set; } = "";
        public bool RiverConfig_AddAllin { get; set; }
        public bool RiverConfig_AddAllin_Recalc { get; set; }
        public string RiverConfig_DonkBetSize { get; set; } = "";
        public string RiverConfig_DonkBetSize_Recalc { get; set; } = "";

        //IP
        public string FlopConfigIP_BetSize { get; set; } = "";
        public string FlopConfigIP_RaiseSize { get; set; } = "";
        public bool FlopConfigIP_AddAllin { get; set; }
        public bool FlopConfigIP_Dont3bet { get; set; }

        public string TurnConfigIP_BetSize { get; set; } = "";
        public string TurnConfigIP_RaiseSize { get; set; } = "";
        public bool TurnConfigIP_AddAllin { get; set; }
        public bool TurnConfigIP_Dont3bet { get; set; }

        public string RiverConfigIP_BetSize { get; set; } = "";
        public string RiverConfigIP_BetSize_Recalc { get; set; } = "";
        public string RiverConfigIP_RaiseSize { get; set; } = "";
        public string RiverConfigIP_RaiseSize_Recalc { get; set; } = "";
        public bool RiverConfigIP_AddAllin { get; set; }
        public bool RiverConfigIP_AddAllin_Recalc { get; set; }
        public bool RiverConfigIP_Dont3bet { get; set; }
        public bool RiverConfigIP_Dont3bet_Recalc { get; set; }
        public int Rake_Cap { get; set; }
        public int Rake_Fraction { get; set; }
        public bool Rake_Enabled { get; set; }
        
        // ICM
        public bool ICM_Enabled { get; set; }
        public string ICM_Stacks { get; set; } = "";
        public string ICM_Payouts { get; set; } = "";

        public ScriptConfiguration() { }

        /// <summary>
        /// Copy constructor. The three lists are rebuilt with ToList, so adding to or removing from
        /// the copy's Range0, Range1 or Board leaves the source untouched. Strings and value types
        /// are assigned directly. Id and Name are not assigned here and keep their defaults.
        /// </summary>
        public ScriptConfiguration(ScriptConfiguration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            this.Threads = config.Threads;
            this.Accuracy = config.Accuracy;
            this.GoSeconds = config.GoSeconds;
            this.Range0 = config.Range0 == null ? null : config.Range0.ToList();
            this.Range1 = config.Range1 == null ? null : config.Range1.ToList();
            this.Board = config.Board == null ? null : config.Board.ToList();
            this.Pot = config.Pot;
            this.EffectiveStacks = config.EffectiveStacks;
            this.AllinThreshold = config.AllinThreshold;
            this.AddAllinOnlyIfLessThanThisTimesThePot = config.AddAllinOnlyIfLessThanThisTimesThePot;
            this.MinimumBetsize = config.MinimumBetsize;
            this.UseUnifiedBetAfterRaise = config.UseUnifiedBetAfterRaise;
            this.UnifiedBetAfterRaise = config.UnifiedBetAfterRaise;
            this.UseUnifiedRaiseAfterRaise = config.UseUnifiedRaiseAfterRaise;
            this.UnifiedRaiseAfterRaise = config.UnifiedRaiseAfterRaise;
            this.ForceIPBet = config.ForceIPBet;
            this.ForceOOPBet = config.ForceOOPBet;
            this.Cap = config.Cap;
            this.CapEnabled = config.CapEnabled;
            this.CapMode = config.CapMode;
            this.RemovedLines = config.RemovedLines;
            this.ExtraLines = config.ExtraLines;
            this.FlopConfig_BetSize = config.FlopConfig_BetSize;
            this.FlopConfig_RaiseSize = config.FlopConfig_RaiseSize;
            this.FlopConfig_AddAllin = config.FlopConfig_AddAllin;
            this.FlopConfig_DonkBetSize = config.FlopConfig_DonkBetSize;
            this.TurnConfig_BetSize = config.TurnConfig_BetSize;
            this.TurnConfig_RaiseSize = config.TurnConfig_RaiseSize;
            this.TurnConfig_AddAllin = config.TurnConfig_AddAllin;
            this.TurnConfig_DonkBetSize = config.TurnConfig_DonkBetSize;
            this.RiverConfig_BetSize = config.RiverConfig_BetSize;
            this.RiverConfig_BetSize_Recalc = config.RiverConfig_BetSize_Recalc;
            this.RiverConfig_RaiseSize = config.RiverConfig_RaiseSize;
            this.RiverConfig_RaiseSize_Recalc = config.RiverConfig_RaiseSize_Recalc;
            this.RiverConfig_AddAllin = config.RiverConfig_AddAllin;
            this.RiverConfig_AddAllin_Recalc = config.RiverConfig_AddAllin_Recalc;
            this.RiverConfig_DonkBetSize = config.RiverConfig_DonkBetSize;
            this.RiverConfig_DonkBetSize_Recalc = config.RiverConfig_DonkBetSize_Recalc;
            this.FlopConfigIP_BetSize = config.FlopConfigIP_BetSize;
            this.FlopConfigIP_RaiseSize = config.FlopConfigIP_RaiseSize;
            this.FlopConfigIP_AddAllin = config.FlopConfigIP_AddAllin;
            this.FlopConfigIP_Dont3bet = config.FlopConfigIP_Dont3bet;
            this.TurnConfigIP_BetSize = config.TurnConfigIP_BetSize;
            this.TurnConfigIP_RaiseSize = config.TurnConfigIP_RaiseSize;
            this.TurnConfigIP_AddAllin = config.TurnConfigIP_AddAllin;
            this.TurnConfigIP_Dont3bet = config.TurnConfigIP_Dont3bet;
            this.RiverConfigIP_BetSize = config.RiverConfigIP_BetSize;
            this.RiverConfigIP_BetSize_Recalc = config.RiverConfigIP_BetSize_Recalc;
            this.RiverConfigIP_RaiseSize = config.RiverConfigIP_RaiseSize;
            this.RiverConfigIP_RaiseSize_Recalc = config.RiverConfigIP_RaiseSize_Recalc;
            this.RiverConfigIP_AddAllin = config.RiverConfigIP_AddAllin;
            this.RiverConfigIP_AddAllin_Recalc = config.RiverConfigIP_AddAllin_Recalc;
            this.RiverConfigIP_Dont3bet = config.RiverConfigIP_Dont3bet;
            this.RiverConfigIP_Dont3bet_Recalc = config.RiverConfigIP_Dont3bet_Recalc;
            this.Rake_Cap = config.Rake_Cap;
            this.Rake_Fraction = config.Rake_Fraction;
            this.Rake_Enabled = config.Rake_Enabled;
            this.ICM_Enabled = config.ICM_Enabled;
            this.ICM_Stacks = config.ICM_Stacks;
            this.ICM_Payouts = config.ICM_Payouts;
        }
    }
}

namespace Poker.UniversalPokerInterface
{
    /// <summary>
    /// Holds six float figures for a solve: running time, each side's EV and MES value, and an
    /// exploitability figure.
    /// </summary>
    public class SimResult
    {
        public float RunningTime { get; set; }
        public float EvOop { get; set; }
        public float EvIp { get; set; }
        public float OopMes { get; set; }
        public float IpMes { get; set; }
        public float ExploitableFor { get; set; }
    }
}

namespace Poker.UniversalPokerInterface
{
    /// <summary>
    /// Runs the external converter once per Convert call; all input comes from Config, so Config
    /// must be assigned first.
    /// </summary>
    public class ScriptGenerator
    {
        public ScriptConfiguration Config { get; set; }

        /// <summary>
        /// Returns the finished script as one string joined with Environment.NewLine.
        /// isFirstBetADonk matters only on turn and river boards. It throws ApplicationException if
        /// the converter prints nothing, or if no line of the result contains "set_range".
        /// </summary>
        public string Convert(bool isFirstBetADonk)
        {
            // Example: a four-card board maps to Turn. With isFirstBetADonk true,
            // "#TurnConfig.BetSize#" then carries TurnConfig_DonkBetSize, the river keys carry the
            // plain values, and useRecalc stays false.
            Poker.Enums.Street street = PokerHelper.GetStreetFromCardCount(Config.Board.Count);

            // On the flop the converter receives the regular turn and river bet sizes.
            string turnBetSizes = Config.TurnConfig_BetSize;
            string riverBetSizes = Config.RiverConfig_BetSize;
            if (street == Poker.Enums.Street.Turn)
            {
                turnBetSizes = isFirstBetADonk ? Config.TurnConfig_DonkBetSize : Config.TurnConfig_BetSize;
                riverBetSizes = Config.RiverConfig_BetSize;
            }
            else if (street == Poker.Enums.Street.River)
            {
                // On the river, only the OOP bet-size key picks between the donk and non-donk
                // _Recalc values. Every other river key just picks its _Recalc member through
                // useRecalc below.
                riverBetSizes = isFirstBetADonk ? Config.RiverConfig_DonkBetSize_Recalc : Config.RiverConfig_BetSize_Recalc;
            }
            // True only for a river board; it selects the _Recalc variant for each river key built
            // below, OOP and IP alike.
            bool useRecalc = street == Poker.Enums.Street.River;
            // builds input requested by converter
            List<string> converterInput = new List<string>
            {
                "#TreeBuilding#V2",
                "#Range0#",
                "#Range1#",
                "#Board#" + String.Join(" ", Config.Board),
                $"#Pot#{Config.Pot}",
                $"#EffectiveStacks#{Config.EffectiveStacks}",
                $"#AllinThreshold#{Config.AllinThreshold}",
                $"#AddAllinOnlyIfLessThanThisTimesThePot#{Config.AddAllinOnlyIfLessThanThisTimesThePot}",
                $"#MinimumBetsize#{Config.MinimumBetsize}",
                $"#UseUnifiedBetAfterRaise#{Config.UseUnifiedBetAfterRaise}",
                $"#UnifiedBetAfterRaise#{Config.UnifiedBetAfterRaise}",
                $"#UseUnifiedRaiseAfterRaise#{Config.UseUnifiedRaiseAfterRaise}",
                $"#UnifiedRaiseAfterRaise#{Config.UnifiedRaiseAfterRaise}",
                $"#ForceIPBet#{Config.ForceIPBet}",
                $"#ForceOOPBet#{Config.ForceOOPBet}",
                $"#Cap#{Config.Cap}",
                $"#CapEnabled#{Config.CapEnabled}",
                $"#CapMode#{Config.CapMode}",
                $"#RemovedLines#{Config.RemovedLines}",
                $"#ExtraLines#{Config.ExtraLines}",
                // OOP
                $"#FlopConfig.BetSize#{Config.FlopConfig_BetSize}",
                $"#FlopConfig.RaiseSize#{Config.FlopConfig_RaiseSize}",
                $"#FlopConfig.AddAllin#{Config.FlopConfig_AddAllin}",
                $"#FlopConfig.DonkBetSize#{Config.FlopConfig_DonkBetSize}",
                $"#TurnConfig.BetSize#{turnBetSizes}",
                $"#TurnConfig.RaiseSize#{Config.TurnConfig_RaiseSize}",
                $"#TurnConfig.AddAllin#{Config.TurnConfig_AddAllin}",
                $"#TurnConfig.DonkBetSize#{Config.TurnConfig_DonkBetSize}",
                $"#RiverConfig.BetSize#{riverBetSizes}",
                $"#RiverConfig.RaiseSize#{(useRecalc ? Config.RiverConfig_RaiseSize_Recalc : Config.RiverConfig_RaiseSize)}",
                $"#RiverConfig.AddAllin#{(useRecalc ? Config.RiverConfig_AddAllin_Recalc : Config.RiverConfig_AddAllin)}",
                $"#RiverConfig.DonkBetSize#{(useRecalc ? Config.RiverConfig_DonkBetSize_Recalc : Config.RiverConfig_DonkBetSize)}",
                // IP
                $"#FlopConfigIP.BetSize#{Config.FlopConfigIP_BetSize}",
                $"#FlopConfigIP.RaiseSize#{Config.FlopConfigIP_RaiseSize}",
                $"#FlopConfigIP.AddAllin#{Config.FlopConfigIP_AddAllin}",
                $"#FlopConfigIP.Dont3bet#{Config.FlopConfigIP_Dont3bet}",
                $"#TurnConfigIP.BetSize#{Config.TurnConfigIP_BetSize}",
                $"#TurnConfigIP.RaiseSize#{Config.TurnConfigIP_RaiseSize}",
                $"#TurnConfigIP.AddAllin#{Config.TurnConfigIP_AddAllin}",
                $"#TurnConfigIP.Dont3bet#{Config.TurnConfigIP_Dont3bet}",
                $"#RiverConfigIP.BetSize#{(useRecalc ? Config.RiverConfigIP_BetSize_Recalc : Config.RiverConfigIP_BetSize)}",
                $"#RiverConfigIP.RaiseSize#{(useRecalc ? Config.RiverConfigIP_RaiseSize_Recalc : Config.RiverConfigIP_RaiseSize)}",
                $"#RiverConfigIP.AddAllin#{(useRecalc ? Config.RiverConfigIP_AddAllin_Recalc : Config.RiverConfigIP_AddAllin)}",
                $"#RiverConfigIP.Dont3bet#{(useRecalc ? Config.RiverConfigIP_Dont3bet_Recalc : Config.RiverConfigIP_Dont3bet)}",
                // Rake
                $"#Rake.Cap#{Config.Rake_Cap}",
                $"#Rake.Fraction#{Config.Rake_Fraction}",
                $"#Rake.Enabled#{Config.Rake_Enabled}",
                $"#ICM.Enabled#{Config.ICM_Enabled}",
                $"#ICM.Stacks#{Config.ICM_Stacks}",
                $"#ICM.Payouts#{Config.ICM_Payouts}"
            };

            // Creating process to call converter application
            ProcessStartInfo si = new ProcessStartInfo()
            {
                FileName = Path.Combine(".", "Resources", "converter.exe"),
                CreateNoWindow = true,
                UseShellExecute = false,
                ErrorDialog = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            // The process is only configured here; it starts inside the using block, which
            // disposes it once the script is returned or an exception leaves the block.
            Process p = new Process();
            p.StartInfo = si;


            using (p)
            {
                // Nothing is read from the converter's output until all input has been written;
                // its errors are read alongside, so a full error pipe never blocks it.
                p.Start();
                // Stderr is drained in the background from the start, and its text is awaited only
                // on the failure path below.
                var stderrTask = p.StandardError.ReadToEndAsync();

                // once process has begun, write input to it
                foreach (string c in converterInput)
                {
                    // One key per line, in list order. Booleans appear as "True" or "False"
                    // because they are formatted with their default ToString.
                    p.StandardInput.WriteLine(c);
                }

                p.StandardInput.Flush();
                // Closing stdin signals end of input; the read loop below ends only when the
                // converter closes its stdout.
                p.StandardInput.Close();


                List<string> output = new List<string>();
                // This will overwrite the converter's range-file with the bot's internal range
                string line;
                // Lines are copied in order, except range lines, which are replaced whole. Any
                // text the converter put on a replaced line after the side marker is discarded.
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    if (line.Contains("set_range OOP"))
                    {
                        // The invariant culture keeps the decimal point as "." whatever the
                        // machine locale, so 0.5 is written "0.5" and not "0,5". Range0 must be
                        // non-null once the converter emits an OOP range line.
                        output.Add("set_range OOP " + String.Join(" ", Config.Range0.Select(f => f.ToString(CultureInfo.InvariantCulture))));
                    }
                    else if (line.Contains("set_range IP"))
                    {
                        output.Add("set_range IP " + String.Join(" ", Config.Range1.Select(f => f.ToString(CultureInfo.InvariantCulture))));
                    }
                    else
                    {
                        output.Add(line);
                    }
                }

                // No output at all counts as failure. Stderr is logged only here, as the reason,
                // before throwing.
                if (output.Count == 0)
                {
                    // Result blocks until the converter closes stderr, so the logged text is its
                    // complete error output.
                    string stderrOutput = stderrTask.Result;
                    Log.Error("ScriptGenerator failed with {StdError}", stderrOutput);
                    throw new ApplicationException("Failed to create script from configuration file");
                }

                // These settings are appended after the converter's lines, so they follow
                // everything the converter produced.
                output.Add($"set_threads {Config.Threads}");

                // Scale accuracy by pot-size, in case game has been started with non-default pot
                float actualAccuracy = Config.Pot * (Config.Accuracy / 100f);

                // Invariant formatting keeps the float's decimal point as "." for the solver.
                output.Add(FormattableString.Invariant($"set_accuracy {actualAccuracy}"));
                // Only -1 and below fall back to a bare "go", so 0 produces "go 0 seconds".
                if (Config.GoSeconds > -1)
                {
                    output.Add($"go {Config.GoSeconds} seconds");
                }
                else
                {
                    output.Add("go");
                }

                // Joined with the platform's newline, so separators are "\r\n" on Windows and "\n"
                // elsewhere.
                string result = String.Join(Environment.NewLine, output);
                // Checked on the joined text: output that is non-empty but contains no range line
                // at all is still rejected. The appended thread, accuracy and go lines never
                // satisfy this check.
                if (result.Contains("set_range") == false)
                {
                    throw new ApplicationException("Betsize converter error.");
                }

                return result;
            }
        }
    }
}
