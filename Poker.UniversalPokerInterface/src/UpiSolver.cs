/*
 * Runs an external poker solver as a child process and drives it through its redirected standard
 * input and output, one text command per request. StartSolverProcess checks the startup banner and
 * sets IsVersion2. That flag decides whether a response ends with the "__end__" marker or with an
 * END line or a single line. Every query goes through SendCommand or SendCommandAsync, which first
 * wait for an "is_ready ok!" acknowledgement and then gather the response lines. Typed wrappers
 * then parse those lines into floats, ints, Node objects or SimResult. The async paths serialize
 * access with a one-slot semaphore, and SolveScriptAsync holds it for a whole solve.
 */
using Poker.Enums;
using Serilog;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Poker.UniversalPokerInterface
{
	public class UpiSolver : IUpiSolver, IDisposable
	{
		/// <summary>
		/// The single solver process owned by this instance; it is started in the constructor and
		/// killed in Dispose.
		/// </summary>
		private readonly Process _solverProcess;
		/// <summary>
		/// Sent with set_end_string when IsVersion2 is set, so that every response ends with this
		/// line; the readers look for it to know a response is complete.
		/// </summary>
		private const string _endString = "__end__";
		private readonly ILogger _logger;
		/// <summary>
		/// A response line with this prefix means the command failed: SendCommand returns it as
		/// output, and SendCommandAsync throws.
		/// </summary>
		private const string _error = "ERROR:";
		private const string _end = "END";
		private const string _solverStopped = "SOLVER: STOPPED";
		/// <summary>
		/// show_children output is split on this text, so that each piece holds the lines of one
		/// child.
		/// </summary>
		private const string _childSplitString = "child ";

		/// <summary>
		/// Separators in longest-first order, so that "\r\n" is consumed as one break rather than
		/// leaving an empty piece between "\r" and "\n".
		/// </summary>
		private static readonly string[] _splitChars = ["\r\n", "\r", "\n"];
		private const char _whitespace = ' ';
		/// <summary>
		/// The solver's "nan" and "inf" tokens are rewritten to "NaN" and "Infinity" before
		/// parsing, so float.Parse with the invariant culture accepts them; "-inf" becomes
		/// "-Infinity" the same way.
		/// </summary>
		private const string _nan = "nan";
		private const string _nanReplace = "NaN";
		private const string _inf = "inf";
		private const string _infReplace = "Infinity";
		/// <summary>
		/// Set when the startup banner contains the activation prompt; the caller is then expected
		/// to call Activate.
		/// </summary>
		public bool NeedsActivation { get; set; }
		/// <summary>
		/// True when the banner contains "2." or "3."; in that case responses end with _endString
		/// instead of an END line or a single line.
		/// </summary>
		public bool IsVersion2 { get; private set; }

		/// <summary>
		/// Allows one holder at a time; only SendCommandAsync and SolveScriptAsync acquire it, so
		/// that a command and its response lines are not interleaved with another async caller's.
		/// </summary>
		private readonly SemaphoreSlim _solverSemaphore = new(1, 1);
		/// <summary>
		/// When true (the default), ShowStrategy and ShowChildren return their rows in the reverse
		/// of the solver's output order.
		/// </summary>
		public bool ReverseActionOrder { get; set; } = true;
		public UpiSolver(string fullPathToSolverExe)
		{
			_logger = Log.Logger.ForContext<UpiSolver>();
			_solverProcess = StartSolverProcess(fullPathToSolverExe);
		}

		/// <summary>
		/// Validates the path, starts the process with all three streams redirected, and reads the
		/// banner line to check that a solver answered. If the banner lacks the solver name, the
		/// process is killed and disposed before the ArgumentException, so no child process is left
		/// running. For a banner with "2." or "3.", it switches the solver to end-marker mode and
		/// consumes the one acknowledgement line. If that line were left unread, the next reader
		/// would take it as part of its own response.
		/// </summary>
		private Process StartSolverProcess(string fullPathToSolverExe)
		{
			if (!File.Exists(fullPathToSolverExe))
			{
				throw new ArgumentException("Not a valid solver file path", nameof(fullPathToSolverExe));
			}

			Process process;

			try
			{
				// The working directory is the executable's folder, so relative files the solver
				// opens resolve next to it.
				var directoryPath = Path.GetDirectoryName(fullPathToSolverExe);
				process = new Process
				{
					StartInfo =
				 new ProcessStartInfo
				 {
					 WorkingDirectory = directoryPath,
					 FileName = fullPathToSolverExe,
					 CreateNoWindow = true,
					 UseShellExecute = false,
					 ErrorDialog = false,
					 RedirectStandardError = true,
					 RedirectStandardInput = true,
					 RedirectStandardOutput = true
				 }
				};

				process.Start();
			}
			catch (Win32Exception win32Exception)
			{
				_logger.Fatal(
				  win32Exception,
				  "Unable to start the solver process for {Path}",
				  fullPathToSolverExe
				  );
				// Rethrown after logging, so the constructor fails and no instance exists without
				// a process.
				throw;
			}

			var firstOutput = process.StandardOutput.ReadLine();
			if (firstOutput == null || !firstOutput.Contains("PIOSOLVER", StringComparison.InvariantCultureIgnoreCase))
			{
				_logger.Fatal("Output from solver process was invalid {Output}", firstOutput);
				process.Kill();
				process.Dispose();
				throw new ArgumentException("Not a valid solver file path", nameof(fullPathToSolverExe));
			}

			if (firstOutput.Contains("ENTER YOUR ACTIVATION KEY", StringComparison.InvariantCultureIgnoreCase))
			{
				NeedsActivation = true;
			}

			// A banner with neither "2." nor "3." keeps the default mode: no end marker is set and
			// IsVersion2 stays false.
			if (!firstOutput.Contains("2.") && !firstOutput.Contains("3."))
			{
				return process;
			}

			IsVersion2 = true;
			process.StandardInput.WriteLine("set_end_string " + _endString);
			process.StandardOutput.ReadLine(); // ok!

			return process;
		}

		/// <summary>
		/// Writes the key as one line and then closes standard input, which ends the session input.
		/// ReadToEnd therefore returns only once the process closes its output, and the whole text
		/// is searched for the success message.
		/// </summary>
		public bool Activate(string key)
		{
			_solverProcess.StandardInput.WriteLine(key);
			_solverProcess.StandardInput.Flush();
			_solverProcess.StandardInput.Close();

			var response = _solverProcess.StandardOutput.ReadToEnd();

			if (response.Contains("ACTIVATION OK!", StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}

			Log.Error("PioSolver activation failed with {Response}", response);
			return false;
		}

		/// <summary>
		/// Sends is_ready and reads lines until it is answered. When IsVersion2 is false, the loop
		/// stops right after the "is_ready ok!" line. When it is true, the loop continues past that
		/// line until the "__end__" line that follows, so no leftover marker reaches the next
		/// command's reader. Lines before the acknowledgement are read and dropped.
		/// </summary>
		private void WaitUntilSolverReady()
		{
			var sawIsReady = false;
			_solverProcess.StandardInput.WriteLine("is_ready");
			string response;
			do
			{
				response = _solverProcess.StandardOutput.ReadLine();
				if (response == "is_ready ok!") sawIsReady = true;
			} while (!(!IsVersion2 && sawIsReady) && !(IsVersion2 && sawIsReady && response == _endString));
		}

		/// <summary>
		/// Async form of WaitUntilSolverReady with the same stopping rule; the token cancels the
		/// pending reads.
		/// </summary>
		private async Task WaitUntilSolverReadyAsync(CancellationToken token = default(CancellationToken))
		{
			var sawIsReady = false;
			await _solverProcess.StandardInput.WriteLineAsync("is_ready").ConfigureAwait(false);
			string response;
			do
			{
				response = await _solverProcess.StandardOutput.ReadLineAsync(token).ConfigureAwait(false);
				if (response == "is_ready ok!") sawIsReady = true;

			} while (!(!IsVersion2 && sawIsReady) && !(IsVersion2 && sawIsReady && response == _endString));
		}

		/// <summary>
		/// Writes the command with no readiness check and gathers raw, untrimmed lines until one
		/// contains the end marker, which is left out of the result. It depends on that marker
		/// being set, so it fits IsVersion2 sessions; a null read is skipped and reading continues.
		/// </summary>
		public string SendCommandFast(string command)
		{
			_solverProcess.StandardInput.WriteLine(command);
			var builder = new StringBuilder();
			while (true)
			{
				var line = _solverProcess.StandardOutput.ReadLine();
				if (line == null) continue;
				if (line.Contains(_endString)) /* 2.X returns this string when the command finishes processing */
				{
					return builder.ToString();
				}

				builder.AppendLine(line);
			}
		}

		/// <summary>
		/// Waits for readiness, writes the command, then reads trimmed lines. Reading stops on an
		/// error line (kept in the output and logged), on END, on a line starting with "SOLVER:
		/// STOPPED", or on the end marker. When IsVersion2 is false and isMultilineResponse is
		/// false, it stops after the first kept line, because such a response ends without a
		/// marker. The returned text keeps a trailing line break.
		/// </summary>
		public string SendCommand(string command, bool isMultilineResponse = false)
		{
			_logger.Verbose("Sending {Command} to solver", command);
			WaitUntilSolverReady();
			try
			{
				_solverProcess.StandardInput.WriteLine(command);
			}
			catch (ObjectDisposedException odEx)
			{
				_logger.Error(odEx, "Sending solver {Command} failed", command);
				throw;
			}
			catch (IOException ioEx) //Couldn't write to redirected stream
			{
				_logger.Error(ioEx, "Sending solver {Command} failed", command);
				throw;
			}

			var processOutput = new StringBuilder();
			while (true)
			{
				var r = _solverProcess.StandardOutput.ReadLine()?.Trim();
				// A null read is skipped and the loop reads again rather than returning.
				if (r == null) continue;
				if (r.StartsWith(_error, StringComparison.OrdinalIgnoreCase))
				{
					Log.Error("Solver responded with {Error}", r);
					processOutput.AppendLine(r);
					break;
				}
				if (r.Equals(_end, StringComparison.OrdinalIgnoreCase) ||
				r.StartsWith(_solverStopped, StringComparison.OrdinalIgnoreCase) ||
				r.StartsWith(_endString, StringComparison.OrdinalIgnoreCase))
				{
					break;
				}
				processOutput.AppendLine(r);
				if (!isMultilineResponse && !IsVersion2)
				{
					break;
				}
			}

			return processOutput.ToString();
		}

		/// <summary>
		/// Same reading rules as SendCommand, but under _solverSemaphore, which is released in
		/// finally even when an exception is thrown. Unlike SendCommand, an error line, found by
		/// case-insensitive substring, throws ApplicationException instead of being returned. The
		/// result is trimmed, so there is no trailing line break.
		/// </summary>
		public async Task<string> SendCommandAsync(string command, bool isMultilineResponse = false, CancellationToken token = default)
		{
			Log.Verbose("Sending command to solver {Command}", command);
			await _solverSemaphore.WaitAsync(token).ConfigureAwait(false);
			try
			{
				await WaitUntilSolverReadyAsync(token).ConfigureAwait(false);
				try
				{
					await _solverProcess.StandardInput.WriteLineAsync(command).ConfigureAwait(false);
				}
				catch (ObjectDisposedException odEx)
				{
					Log.Error(odEx, "Object disposed exception {Command}", command);
					throw;
				}
				catch (IOException ioEx)
				{
					Log.Error(ioEx, "IO writing to the solver {Command}", command);
					throw;
				}

				var processOutput = new StringBuilder();
				while (true)
				{
					string? r;
					try
					{
						r = await _solverProcess.StandardOutput.ReadLineAsync(token).ConfigureAwait(false);
						if (r == null) continue;
						r = r.Trim();
					}
					catch (IOException ioEx)
					{
						Log.Error(ioEx, "IO when sending solver {Command}", command);
						throw;
					}

					if (r.Contains(_error, StringComparison.InvariantCultureIgnoreCase))
					{
						Log.Error("Solver responded with {Error}", r);
						throw new ApplicationException("Solver error: " + r);
					}
					// Comparisons use the upper-cased line, so "end" or "Solver: stopped" in any
					// case also end the response.
					if (r.ToUpperInvariant() == _end ||
						r.ToUpperInvariant().Contains(_solverStopped) ||
						r.Contains(_endString))
					{
						break;
					}

					processOutput.AppendLine(r);
					if (!isMultilineResponse && !IsVersion2)
					{
						break;
					}
				}
				return processOutput.ToString().Trim();
			}
			finally
			{
				_solverSemaphore.Release();
			}
		}

		/// <summary>
		/// Sends a solve script and streams progress until the solver stops. Under the semaphore,
		/// it sets the info frequency, then normalizes the set_board line: spaces are removed when
		/// IsVersion2 is set, and otherwise the cards are rejoined with spaces. In IsVersion2 mode
		/// the end marker is removed so that solve output is read line by line; finally restores
		/// it. stopSolvetoken asks the solver to stop and leads to a normal return. cancelToken
		/// cancels the reads themselves.
		/// </summary>
		public async Task SolveScriptAsync(string command, IProgress<float> progress, CancellationToken stopSolvetoken = default, CancellationToken cancelToken = default)
		{
			if (progress == null) throw new ArgumentNullException(nameof(progress));
			if (command == null) throw new ArgumentNullException(nameof(command));
			Log.Information("Sending solve command");
			await _solverSemaphore.WaitAsync(cancelToken).ConfigureAwait(false);
			try
			{
				await WaitUntilSolverReadyAsync(cancelToken).ConfigureAwait(false);
				// Each setup command gets exactly one response line read back, so later reads
				// start at solve output.
				await _solverProcess.StandardInput.WriteLineAsync("set_info_freq 20").ConfigureAwait(false);
				await _solverProcess.StandardOutput.ReadLineAsync(cancelToken).ConfigureAwait(false);
				if (IsVersion2)
				{
					var matchBoardCards = Regex.Match(command, @"set_board (.+)", RegexOptions.IgnoreCase);
					// Example: "set_board Ah Kd 2c" becomes "set_board AhKd2c" when IsVersion2 is
					// set.
					var boardString = matchBoardCards.Groups[1].Value.Replace(" ", "");
					// A script with no set_board line (a preflop script) is left as it is.
					if (matchBoardCards.Success)
					{
						command = command.Replace(matchBoardCards.Groups[0].Value, "set_board " + boardString);
					}

					await _solverProcess.StandardInput.WriteLineAsync("reset_end_string");
					await _solverProcess.StandardOutput.ReadLineAsync(cancelToken); //ok!
				}
				else
				{
					var matchBoardCards = Regex.Match(command, @"set_board (.+)", RegexOptions.IgnoreCase);
					var boardString = matchBoardCards.Groups[1].Value;
					var cards = PokerHelper.GetCardsFromString(boardString);
					var spacedCards = string.Join(" ", cards);
					if (matchBoardCards.Success)
					{
						command = command.Replace(matchBoardCards.Groups[0].Value, "set_board " + spacedCards);
					}
				}

				// Splitting on each newline character with empty entries removed yields one script
				// command per line for both "\r\n" and "\n" endings. One response line is read per
				// command sent.
				foreach (var cmd in command.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					// The first wait_for_solver line ends sending; any script lines after it are
					// not sent.
					if (cmd.Contains("wait_for_solver"))
					{
						// skip
						break;
					}
					await _solverProcess.StandardInput.WriteLineAsync(cmd).ConfigureAwait(false);
					await _solverProcess.StandardOutput.ReadLineAsync(cancelToken).ConfigureAwait(false);
				}

				var cancelHandled = false;
				string lastLine;
				while (true)
				{
					try
					{
						lastLine = await _solverProcess.StandardOutput.ReadLineAsync(cancelToken).ConfigureAwait(false);
						if (lastLine == null) continue;
						// Upper-cased, so the matches below do not depend on the solver's letter
						// case; only the first 20 characters are logged.
						lastLine = lastLine.ToUpperInvariant();
						var printLine = lastLine.Length > 20 ? lastLine.Substring(0, 20) + "..." : lastLine;
						_logger.Verbose("Solver {Response}", printLine);
					}
					catch (NullReferenceException) when (stopSolvetoken.IsCancellationRequested)
					{
						//ignore
						return;
					}
					catch (NullReferenceException ex)
					{
						_logger.Error(ex, "null ref when sending recalc {Command}", command);
						throw;
					}

					// "stop" is written at most once, on the first line read after stopSolvetoken
					// is signalled; reading continues until the solver reports it has stopped.
					if (stopSolvetoken.IsCancellationRequested && cancelHandled == false)
					{
						cancelHandled = true;
						await _solverProcess.StandardInput.WriteLineAsync("stop");
					}

					if (lastLine.Contains("EXPLOITABLE FOR"))
					{
						// Example: "EXPLOITABLE FOR: 1.25" leaves " 1.25", and NumberStyles.Float
						// accepts the leading space, so 1.25 is reported.
						var floatValue = lastLine.Replace("EXPLOITABLE FOR:", "");
						if (!float.TryParse(floatValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var exploitability))
						{
							_logger.Error("{Response} was not a number", floatValue);
							throw new ApplicationException("Exploitablity reported was not a number");
						}
						progress.Report(exploitability);
					}

					// A stop without stopSolvetoken set is a finished solve and returns at once.
					// After a requested stop, one more line is read before returning.
					if (lastLine.Contains(_solverStopped))
					{
						if (!stopSolvetoken.IsCancellationRequested)
						{
							return;
						}
						//one more read breaks UPI out of solver stopped loop
						await _solverProcess.StandardOutput.ReadLineAsync(cancelToken).ConfigureAwait(false);
						return;
					}
					// Any line containing ERROR leaves the loop and leads to the
					// InvalidOperationException below.
					if (lastLine.Contains("ERROR"))
					{
						break;
					}
				}
				_logger.Error("Solver responeded with {Error} to {Command}", lastLine, command);
				throw new InvalidOperationException("Solver responded with " + lastLine + " to " + command);
			}
			finally
			{
				//return to default mode
				if (IsVersion2)
				{
					// Restores the end marker that was removed before the solve, and consumes its
					// acknowledgement line, before another command may use the solver.
					await _solverProcess.StandardInput.WriteLineAsync("set_end_string " + _endString);
					await _solverProcess.StandardOutput.ReadLineAsync(cancelToken);
				}
				_solverSemaphore.Release();
			}
		}

		/// <summary>
		/// Success is judged by "OK" appearing anywhere in the single-line response, in any letter
		/// case.
		/// </summary>
		public bool LoadTree(string treeFilePath)
		{
			var response = SendCommand($"load_tree \"{treeFilePath}\"");
			return response.Contains("OK", StringComparison.OrdinalIgnoreCase);
		}

		public async Task<bool> LoadTreeAsync(string treeFilePath, CancellationToken token = default(CancellationToken))
		{
			var response = await SendCommandAsync($"load_tree \"{treeFilePath}\"", token: token);
			return response.Contains("OK", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Loads a sim held in memory by writing it to a temporary file and loading that path.
		/// </summary>
		public async Task<bool> LoadTreeAsync(byte[] fileBytes, CancellationToken token = default)
		{
			// GetTempFileName creates an empty file, which is overwritten with the bytes; finally
			// deletes it whether loading succeeded, failed or threw.
			var tempFilePath = Path.GetTempFileName();
			try
			{
				await File.WriteAllBytesAsync(tempFilePath, fileBytes, token).ConfigureAwait(false);
				return await LoadTreeAsync(tempFilePath, token).ConfigureAwait(false);
			}
			finally
			{
				File.Delete(tempFilePath);
			}
		}

		/// <summary>
		/// For each combo there will be an array of strategies containing the frequency each has chosen the given action.
		/// </summary>
		public float[][] ShowStrategy(string nodeId)
		{
			// Each response line becomes one row of floats split on spaces. Example: the lines
			// "0.2 0.8" and "1 0" give [[0.2,0.8],[1,0]], or [[1,0],[0.2,0.8]] when
			// ReverseActionOrder is set.
			var response = SendCommand($"show_strategy {nodeId}", true);
			response = response.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			var strats = response.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
			var strategies = new float[strats.Length][];
			for (var i = 0; i < strats.Length; i++)
			{
				strategies[i] = strats[i].Split(" ", StringSplitOptions.RemoveEmptyEntries)
						.Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
			}

			if (ReverseActionOrder)
			{
				Array.Reverse(strategies);
			}

			return strategies;
		}

		/// <summary>
		/// For each combo there will be an array of strategies containing the frequency each has chosen the given action.
		/// </summary>
		public async Task<float[][]> ShowStrategyAsync(string nodeId, CancellationToken token = default(CancellationToken))
		{
			// Async form with the same parsing and reversal; SendCommandAsync has already trimmed
			// the text.
			var response = await SendCommandAsync($"show_strategy {nodeId}", true, token).ConfigureAwait(false);
			response = response.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			var strats = response.Split(["\r\n", "\r", "\n"], StringSplitOptions.RemoveEmptyEntries).ToList();
			var strategies = new float[strats.Count][];
			for (var i = 0; i < strats.Count; i++)
			{
				strategies[i] = strats[i].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
						.Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
			}
			return ReverseActionOrder ? strategies.Reverse().ToArray() : strategies;
		}

		/// <summary>
		/// Parses show_node output by line position: 0 is the id, 1 the NodeType name, 2 the board,
		/// 3 "oop ip pot" (for example "10 20 30" gives 10, 20 and 30), 4 starts with the child
		/// count, and 5 holds the flags. An unknown type throws; fewer lines or non-numeric fields
		/// throw from indexing or int.Parse.
		/// </summary>
		public Node ShowNode(string nodeId)
		{
			var node = SendCommand($"show_node {nodeId}", true);
			var spl = node.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
			if (!Enum.TryParse<NodeType>(spl[1], out var nodeType))
				throw new Exception("Not a valid NodeType");

			var id = spl[0];
			var board = PokerHelper.GetCardsFromString(spl[2]);
			var chipsInvested = spl[3].Trim().Split();
			var oopInvested = int.Parse(chipsInvested[0], CultureInfo.InvariantCulture);
			var ipInvested = int.Parse(chipsInvested[1], CultureInfo.InvariantCulture);
			var potSize = int.Parse(chipsInvested[2], CultureInfo.InvariantCulture);
			var childCount = int.Parse(spl[4].Split()[0], CultureInfo.InvariantCulture);

			var flags = spl[5];
			return new Node
			{
				Id = id,
				Type = nodeType,
				Board = board,
				OOPChipsInvested = oopInvested,
				IPChipsInvested = ipInvested,
				StartingPot = potSize,
				ChildCount = childCount,
				Flags = flags
			};
		}

		public async Task<Node> ShowNodeAsync(string nodeId, CancellationToken token = default(CancellationToken))
		{
			var node = await SendCommandAsync($"show_node {nodeId}", true, token).ConfigureAwait(false);
			// Regex.Split keeps empty pieces, unlike the sync form; the trimmed async response has
			// no leading blank line, so the positions match.
			var spl = Regex.Split(node, "\r\n|\r|\n");
			if (!Enum.TryParse<NodeType>(spl[1], out var nodeType))
				throw new Exception("Not a valid NodeType");

			var id = spl[0];
			var board = PokerHelper.GetCardsFromString(spl[2]);
			var chipsInvested = spl[3].Trim().Split();
			var oopChipsInvested = int.Parse(chipsInvested[0], CultureInfo.InvariantCulture);
			var ipChipsInvested = int.Parse(chipsInvested[1], CultureInfo.InvariantCulture);
			var potSize = int.Parse(chipsInvested[2], CultureInfo.InvariantCulture);
			var childCount = int.Parse(spl[4].Split()[0], CultureInfo.InvariantCulture);

			var flags = spl[5];

			return new Node
			{
				Id = id,
				Type = nodeType,
				Board = board,
				OOPChipsInvested = oopChipsInvested,
				IPChipsInvested = ipChipsInvested,
				StartingPot = potSize,
				ChildCount = childCount,
				Flags = flags
			};
		}

		public Node[] ShowChildren(string nodeId)
		{
			var children = SendCommand($"show_children {nodeId}", true);

			var spl = children.Split(_childSplitString, StringSplitOptions.RemoveEmptyEntries);
			var nodeArray = new Node[spl.Length];
			for (var i = 0; i < spl.Length; i++)
			{
				var c = spl[i].Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
				if (!Enum.TryParse<NodeType>(c[2].Trim(), out var nodeType))
				{
					Log.Error("Coudln't gather node type from {Response}", children);
					throw new Exception("Not a valid NodeType");
				}
				var id = c[1].Trim();
				var board = c[3].Trim().Split().ToList();
				var chipsInvested = c[4].Trim().Split();
				var oopChipsInvested = int.Parse(chipsInvested[0], CultureInfo.InvariantCulture);
				var ipChipsInvested = int.Parse(chipsInvested[1], CultureInfo.InvariantCulture);
				var potSize = int.Parse(chipsInvested[2], CultureInfo.InvariantCulture);
				var childCount = int.Parse(c[5].Split()[0], CultureInfo.InvariantCulture);
				var flags = c[6];
				nodeArray[i] = new Node
				{
					Id = id,
					Type = nodeType,
					Board = board,
					OOPChipsInvested = oopChipsInvested,
					IPChipsInvested = ipChipsInvested,
					StartingPot = potSize,
					ChildCount = childCount,
					Flags = flags
				};
			}
			if (ReverseActionOrder)
			{
				Array.Reverse(nodeArray);
			}
			return nodeArray;
		}

		/// <summary>
		/// Reads only each child's id and type, in solver order with no reversal; an unknown type
		/// name throws from Enum.Parse without logging.
		/// </summary>
		public List<(string, NodeType)> ShowChildrenFast(string nodeId)
		{
			var children = SendCommand($"show_children {nodeId}", true);
			var spl = children.Split(_childSplitString, StringSplitOptions.RemoveEmptyEntries);
			var nodeList = new List<(string, NodeType)>();
			foreach (var child in spl)
			{
				var c = child.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
				var nodeType = Enum.Parse<NodeType>(c[2].Trim());
				var id = c[1].Trim();
				nodeList.Add((id, nodeType));
			}
			return nodeList;
		}

		/// <summary>
		/// Async form of ShowChildren; here the board line goes through
		/// PokerHelper.GetCardsFromString, and the child count line is trimmed before its first
		/// token is taken.
		/// </summary>
		public async Task<Node[]> ShowChildrenAsync(string nodeId, CancellationToken token = default(CancellationToken))
		{
			var children = await SendCommandAsync($"show_children {nodeId}", true, token).ConfigureAwait(false);

			var spl = children.Split([_childSplitString], StringSplitOptions.RemoveEmptyEntries);
			var nodeArray = new Node[spl.Length];
			for (var i = 0; i < spl.Length; i++)
			{
				var c = spl[i].Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
				if (!Enum.TryParse<NodeType>(c[2].Trim(), out var nodeType))
				{
					Log.Error("Couldn't gather node type from {Response}", children);
					throw new Exception("Couldn't gather the node type");
				}

				var id = c[1].Trim();
				var board = PokerHelper.GetCardsFromString(c[3].Trim());
				var chipsInvested = c[4].Trim().Split();
				var oopChipsInvested = int.Parse(chipsInvested[0], CultureInfo.InvariantCulture);
				var ipChipsInvested = int.Parse(chipsInvested[1], CultureInfo.InvariantCulture);
				var potSize = int.Parse(chipsInvested[2], CultureInfo.InvariantCulture);
				var childCount = int.Parse(c[5].Trim().Split()[0], CultureInfo.InvariantCulture);

				var flags = c[6];
				nodeArray[i] = new Node
				{
					Id = id,
					Type = nodeType,
					Board = board,
					OOPChipsInvested = oopChipsInvested,
					IPChipsInvested = ipChipsInvested,
					StartingPot = potSize,
					ChildCount = childCount,
					Flags = flags
				};
			}
			if (ReverseActionOrder)
			{
				Array.Reverse(nodeArray);
			}
			return nodeArray;
		}
		/// <summary>
		/// Returns the range for the specified player in a given node.
		/// </summary>
		public float[] ShowRange(RelativePosition pos, string nodeId)
		{
			// The position enum is written by name into the command, and the single response line
			// is split on spaces into one float per entry.
			var cmd = $"show_range {pos} {nodeId}";
			var range = SendCommand(cmd);
			range = range.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			var spl = range.Split(_whitespace, StringSplitOptions.RemoveEmptyEntries);
			var values = new float[spl.Length];
			for (var i = 0; i < spl.Length; i++)
			{
				values[i] = float.Parse(spl[i], CultureInfo.InvariantCulture);
			}
			return values;
		}

		/// <summary>
		/// Returns the range for the specified player in a given node.
		/// </summary>
		public async Task<float[]> ShowRangeAsync(RelativePosition pos, string nodeId, CancellationToken token = default(CancellationToken))
		{
			var cmd = $"show_range {pos} {nodeId}";
			var range = await SendCommandAsync(cmd, false, token).ConfigureAwait(false);
			range = range.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			// Split() with no arguments splits on any whitespace; the trimmed response has no edge
			// spaces, so there are no empty tokens to parse.
			return range.Split().Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
		}

		public int ShowEffectiveStack()
		{
			// The response must be a single integer, or int.Parse throws; SendCommand's trailing
			// line break is allowed as trailing white space.
			return int.Parse(SendCommand("show_effective_stack"), CultureInfo.InvariantCulture);
		}

		public async Task<int> ShowEffectiveStackAsync(CancellationToken token = default(CancellationToken))
		{
			return int.Parse(await SendCommandAsync("show_effective_stack", false, token).ConfigureAwait(false), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the range equity for the specified player in a given node.
		/// </summary>
		public float[] CalcEq(RelativePosition pos, string nodeid)
		{
			var cmd = $"calc_eq_node {pos} {nodeid}";
			var response = SendCommand(cmd);
			// Only the first non-empty line of the response is parsed.
			var eqString = response.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries)[0];
			//PioSolver can return NA or inf for matchups which cant happen eg 2d2c vs AA
			eqString = eqString.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);

			var eq = eqString.Split();

			// One entry per two-card combo. Entries beyond the solver's output stay zero.
			var eqArray = new float[PokerHelper.TWO_CARD_HANDS_COUNT];

			for (var i = 0; i < eq.Length; i++)
			{
				eqArray[i] = float.Parse(eq[i], CultureInfo.InvariantCulture);
			}

			return eqArray;
		}

		/// <summary>
		/// Returns the range ev for the specified player in a given node..
		/// </summary>
		public float[] CalcEv(RelativePosition pos, string nodeId, int chipsOut = 0)
		{
			// Parses the first response line and adds chipsOut to every parsed value. Example: a
			// value of -5 with chipsOut 10 becomes 5. Slots past the solver's output stay zero.
			var cmd = $"calc_ev {pos} {nodeId}";
			var response = SendCommand(cmd, true);
			var evString = response.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries)[0];
			evString = evString.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			var ev = evString.Split();
			//each chip the given player bet behind by was their chipsOut to lose no matter what
			//note that 2.1.X and 3.0 seem to handle this differently

			var evArray = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
			if (chipsOut == 0)
			{
				for (var i = 0; i < ev.Length; i++)
				{
					evArray[i] = float.Parse(ev[i], CultureInfo.InvariantCulture);
				}
			}
			else
			{
				for (var i = 0; i < ev.Length; i++)
				{
					evArray[i] = float.Parse(ev[i], CultureInfo.InvariantCulture) + chipsOut;
				}
			}

			return evArray;
		}

		/// <summary>
		/// Returns the ev for the specified player in a given node.
		/// </summary>
		/// <param name="position">The relative position of the player whose ev to get</param>
		public async Task<float[]> CalcEvAsync(RelativePosition position, string nodeId, int chipsOut = 0, CancellationToken token = default)
		{
			var cmd = $"calc_ev {position} {nodeId}";
			var response = await SendCommandAsync(cmd, true, token).ConfigureAwait(false);
			// Only the first line is used, and tokens are split on single spaces; any token that
			// fails TryParse, such as an empty one, leaves its slot at zero instead of throwing.
			var evString = response.Split(Environment.NewLine.ToCharArray())[0];
			var ev = evString.Split(_whitespace);
			//each chip the given player bet behind by was their chipsOut to lose no matter what
			//note that 2.1.X and 3.0 seem to handle this differently

			var evArray = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
			for (var i = 0; i < ev.Length; i++)
			{
				if (float.TryParse(ev[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var evValue))
				{
					evArray[i] = evValue + chipsOut;
				}
			}
			return evArray;
		}

		/// <summary>
		/// Returns two arrays parsed from the first response line, the first with chipsOut added
		/// and the second as reported. Example: -3 with chipsOut 5 gives [2] and [-3]. Unlike
		/// CalcEv, the arrays are as long as the solver's output.
		/// </summary>
		public async Task<float[][]> CalcEvWithMatchups(RelativePosition pos, string nodeId, int chipsOut = 0, CancellationToken token = default(CancellationToken))
		{
			var cmd = $"calc_ev {pos} {nodeId}";
			var response = await SendCommandAsync(cmd, true, token).ConfigureAwait(false);
			var evString = response.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries)[0];
			//PioSolver can return NA or inf for matchups which arent possible eg 2d2c vs AA
			evString = evString.Replace(_nan, _nanReplace).Replace(_inf, _infReplace);
			var ev = Array.ConvertAll(evString.Split([' '], StringSplitOptions.RemoveEmptyEntries), n => float.Parse(n, CultureInfo.InvariantCulture) + chipsOut);
			//each chip the given player bet behind by was their chipsOut to lose no matter what
			//note that 2.1.X and 3.0 seem to handle this differently
			return [ev, Array.ConvertAll(evString.Split([' '], StringSplitOptions.RemoveEmptyEntries), n => float.Parse(n, CultureInfo.InvariantCulture))];
		}

		public List<List<int>> ShowCategories(IEnumerable<string> boardCards)
		{
			// When IsVersion2 is set, cards are concatenated with no separator ("Ah","Kd","2c"
			// gives "AhKd2c"); otherwise they are joined with spaces. Each response line becomes
			// one list of integers.
			var joinString = IsVersion2 ? "" : " ";
			var boardCardString = String.Join(joinString, boardCards);
			var categories = SendCommand($"show_categories {boardCardString}", true).Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);

			var list = new List<List<int>>();
			foreach (var category in categories)
			{
				var spl = category.Split(" ", StringSplitOptions.RemoveEmptyEntries);
				list.Add(Array.ConvertAll(spl, int.Parse).ToList());
			}

			return list;
		}

		public async Task<List<List<int>>> ShowCategoriesAsync(IEnumerable<string> boardCards, CancellationToken token = default(CancellationToken))
		{
			var joinString = IsVersion2 ? "" : " ";
			var boardCardString = String.Join(joinString, boardCards);
			var categoryString = await SendCommandAsync($"show_categories {boardCardString}", true, token).ConfigureAwait(false);
			var categories = categoryString.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);
			var list = new List<List<int>>();
			foreach (var category in categories)
			{
				list.Add(category.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray().ToList());
			}

			return list;
		}

		/// <summary>
		/// Each figure is found by its label with a case-insensitive regex capturing the rest of
		/// the line. Example: "EV OOP: 12.5" sets EvOop to 12.5. A missing or non-numeric figure
		/// leaves that property at its default, with no error.
		/// </summary>
		public SimResult CalcResults()
		{
			var results = SendCommand("calc_results", true);
			var simResult = new SimResult();
			if (float.TryParse(Regex.Match(results, @"running time: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var floatValue))
			{
				simResult.RunningTime = floatValue;
			}

			if (float.TryParse(Regex.Match(results, @"EV OOP: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.EvOop = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"EV IP: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.EvIp = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"OOP's MES: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.OopMes = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"IP's MES: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.IpMes = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"Exploitable for: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.ExploitableFor = floatValue;
			}
			return simResult;
		}

		public async Task<SimResult> CalcResultsAsync(CancellationToken token = default(CancellationToken))
		{
			var results = await SendCommandAsync("calc_results", true, token).ConfigureAwait(false);
			var simResult = new SimResult();
			if (float.TryParse(Regex.Match(results, @"running time: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var floatValue))
			{
				simResult.RunningTime = floatValue;
			}

			if (float.TryParse(Regex.Match(results, @"EV OOP: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.EvOop = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"EV IP: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.EvIp = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"OOP's MES: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.OopMes = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"IP's MES: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.IpMes = floatValue;
			}
			if (float.TryParse(Regex.Match(results, @"Exploitable for: (.+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				simResult.ExploitableFor = floatValue;
			}
			return simResult;
		}


		/// <summary>
		/// Sets one child's frequencies at a node; each value is written with the invariant
		/// culture, so the command never holds locale commas.
		/// </summary>
		public Task<string> SetStrategy(string nodeId, int childNumber, IList<float> freqs, CancellationToken token = default(CancellationToken))
		{
			// Frequencies are written with a period as the decimal separator, whatever the culture.
			var cmd = $"set_strategy {nodeId} {childNumber} {String.Join(" ", freqs.Select(f => f.ToString(CultureInfo.InvariantCulture)))}";
			return SendCommandAsync(cmd, token: token);
		}

		/// <summary>
		/// All children's frequency lists are flattened into one space-separated list. Example:
		/// [[0.5,0.5],[1,0]] for node r:0 gives "set_strategy r:0 0.5 0.5 1 0".
		/// </summary>
		public Task<string> SetStrategy(string nodeId, IList<IList<float>> strategy, CancellationToken token = default(CancellationToken))
		{
			var freqs = new List<string>();
			foreach (var strat in strategy)
			{
				var joined = String.Join(" ", strat.Select(f => f.ToString(CultureInfo.InvariantCulture)));
				freqs.Add(joined);
			}
			var cmd = "set_strategy " + nodeId + " " + String.Join(" ", freqs);
			return SendCommandAsync(cmd, token: token);
		}

		public Task<string> LockNode(string nodeId, CancellationToken token = default)
		{
			var cmd = "lock_node " + nodeId;
			return SendCommandAsync(cmd, token: token);
		}

		public Task<string> AddLine(string line)
		{
			var cmd = "add_line " + line;
			return SendCommandAsync(cmd);
		}

		public Task<string> DumpTree(string filename, DumpTreeType savetype)
		{
			// The enum member name (full, no_turns, no_rivers) is written as the save-type
			// argument after the quoted file name.
			var cmd = $"dump_tree \"{filename}\" {savetype}";
			return SendCommandAsync(cmd);
		}
		/// <summary>
		/// Each line is split on single spaces: token 0 is the key and token 2 the value, and token
		/// 1 is not used. Lines whose value contains "nan" are skipped, a repeated key keeps the
		/// last value, and a non-numeric value throws ApplicationException.
		/// </summary>
		public Dictionary<string, float> ShowAllFreqs(string type)
		{
			var freqs = SendCommand("show_all_freqs " + type, true);
			var spl = freqs.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);

			var freqsByKey = new Dictionary<string, float>();
			foreach (var freq in spl)
			{
				var x = freq.Split(_whitespace);
				var key = x[0];
				var val = x[2];
				if (val.Contains(_nan)) continue;
				var keyT = key.Trim();
				if (!float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out var floatVal))
				{
					throw new ApplicationException();
				}
				freqsByKey[keyT] = floatVal;
			}
			return freqsByKey;
		}

		public async Task<Dictionary<string, float>> ShowAllFreqsAsync(string type, CancellationToken token = default(CancellationToken))
		{
			var freqs = await SendCommandAsync("show_all_freqs " + type, true, token).ConfigureAwait(false);
			// Splitting on each newline character with empty entries removed handles both "\r\n"
			// and "\n" endings; parsing then follows the sync form.
			var spl = freqs.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

			var freqsByKey = new Dictionary<string, float>();
			foreach (var freq in spl)
			{
				var x = freq.Split(_whitespace);
				var key = x[0];
				var val = x[2];
				if (val.Contains(_nan)) continue;
				var keyT = key.Trim();
				if (!float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out var floatVal))
				{
					throw new ApplicationException();
				}
				freqsByKey[keyT] = floatVal;
			}
			return freqsByKey;
		}

		/// <summary>
		/// Returns each non-empty response line as one entry.
		/// </summary>
		public List<string> PrintAllStrats()
		{
			var strats = SendCommand("print_all_strats", true);
			return strats.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		public async Task<List<string>> ShowAllLines(Street? street = null, CancellationToken token = default(CancellationToken))
		{
			if (street is null)
			{
				var response = await SendCommandAsync("show_all_lines", true, token);
				return response
					.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
					.ToList();
			}

			// Preflop lines are collected by walking the tree from the root "r". On other streets a
			// line's street is given by the root's board plus the cards dealt along it.
			if (street == Street.Preflop)
			{
				var lines = new List<string>();
				GetAllPreflopLines("r", lines);
				return lines;
			}

			// Example: a three-card root board with one card segment in the line counts 4 and
			// matches only Street.Turn; any street other than Flop or Turn expects 5.
			var rootBoardCount = (await ShowNodeAsync("r:0", token)).Board.Count;
			var streetBoardCount = street switch { Street.Flop => 3, Street.Turn => 4, _ => 5 };
			return (await ShowAllLines(null, token))
				.Where(line => rootBoardCount + line.Split(':').Count(PokerHelper.CARD_REGEX.IsMatch) == streetBoardCount)
				.ToList();
		}

		/// <summary>
		/// Walks depth-first from nodeId with synchronous calls, adding a node before its children.
		/// A SPLIT_NODE is added but not descended into, and an END_NODE is not added at all. Child
		/// order follows ShowChildren, including its reversal.
		/// </summary>
		private void GetAllPreflopLines(string nodeId, List<string> allPreflopLines)
		{
			var node = ShowNode(nodeId);
			if (node.Type == NodeType.SPLIT_NODE)
			{
				allPreflopLines.Add(nodeId);
				return;
			}
			if (node.Type == NodeType.END_NODE)
			{
				return;
			}
			allPreflopLines.Add(nodeId);
			var children = ShowChildren(nodeId);
			foreach (var child in children)
			{
				GetAllPreflopLines(child.Id, allPreflopLines);
			}
		}

		/// <summary>
		/// Kill failures from a process that cannot be terminated or has already exited are
		/// swallowed, so the process and the semaphore are always disposed.
		/// </summary>
		public void Dispose()
		{
			try
			{
				_solverProcess.Kill();
			}
			catch (Win32Exception)
			{
				//Thrown if the process could not be terminated
			}
			catch (InvalidOperationException)
			{
				//Thrown if the process has already exited
			}
			_solverProcess.Dispose();
			_solverSemaphore.Dispose();
		}

		/// <summary>
		/// Any failure, cancellation included, returns null instead of throwing.
		/// </summary>
		public async Task<Node?> TryShowNode(string nodeId, CancellationToken token = default(CancellationToken))
		{
			try
			{
				return await ShowNodeAsync(nodeId, token);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Member names are written literally into the dump_tree command, so renaming one changes
		/// the text sent to the solver.
		/// </summary>
		public enum DumpTreeType
		{
			full,
			no_turns,
			no_rivers
		}
	}
}
