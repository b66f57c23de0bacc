/*
 * Parses the command line into settings, builds one remote execution configuration from them, runs
 * it against the collected targets and turns the outcome into the process exit code. Each argument
 * is uppercased and looked up in a lazily built static switch table. Switches that take a value
 * read it through GetNextArgument, which shares the loop index by reference. After parsing, a
 * loaded action or job wins over a file, popup or system action built from switches, and
 * command-line targets are merged with the configuration's own. Exceptions in parsing or execution
 * are printed and give exit code -1.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.DocumentForms;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.RemoteExecuter;

using NativeLibrary;

using RemoteExec;
using RemoteExec.Properties;

using RemoteExecForms;

namespace RemoteExecApp
{
    internal partial class RemoteExecProgram
    {
        private static void Main(string[] args)
        {
            // Environment.GetCommandLineArgs puts the program path in element 0, which is why the
            // parsing loop starts at index 1 rather than 0.
            args = Environment.GetCommandLineArgs();
            int exitCode = 0;
            // Initialize is called outside the try, so an exception it throws is not caught below
            // and is not turned into exit code -1.
            Initialize();
            try
            {
                // For the values later tested with string.IsNullOrEmpty, an explicitly empty value
                // on the command line behaves exactly like an absent switch.
                string fileName = string.Empty;
                string arguments = string.Empty;
                string directory = string.Empty;
                string context = string.Empty;
                string user = string.Empty;
                string verb = string.Empty;
                string copyMode = string.Empty;
                // waitExit and auto start true, and switches 12 and 11 can only turn them off;
                // reboot starts false and switch 13 can only turn it on.
                bool waitExit = true;
                bool auto = true;
                bool reboot = false;
                // Null means the file configuration keeps its own Console default; only switches
                // 32 and 33 override it, and the last one given wins.
                bool? consoleMode = null;
                bool noLogs = false;
                string popupMessage = string.Empty;
                string popupTitle = string.Empty;
                // Null means no system action was requested; if several of switches 16 to 21
                // appear, the last one given wins.
                SystemActionType? systemAction = null;
                string executionMode = string.Empty;
                string notifyMode = string.Empty;
                string notificationTime = string.Empty;
                string waitTimeOut = string.Empty;
                string message = string.Empty;
                bool force = false;
                // Set by switches 28 to 31; a later one replaces an earlier one, and once set it
                // takes priority over any file, popup or system action switches.
                RemoteExecutionConfigBase config = null;
                List<NetworkItem> targets = new List<NetworkItem>();

                for (int index = 1; index < args.Length; index++)
                {
                    // Only the uppercased form is looked up, so a switch matches regardless of how
                    // the user types it, provided its table key is stored in that form; the
                    // original spelling is kept for the error message.
                    string argument = args[index].ToUpper();
                    // The table is static and built on the first argument only, then reused; with
                    // no arguments after the program path it is never built.
                    if (ExecutionState.SwitchMap == null)
                    {
                        // Maps each switch text to the case number used by the switch statement
                        // below, 38 entries numbered 0 to 37, with the capacity preset to match. A
                        // new switch needs both an entry here and a matching case. Duplicate keys
                        // would make this initializer throw ArgumentException.
                        ExecutionState.SwitchMap = new Dictionary<string, int>(38)
                        {
                            { StringTable.StartupInitializer.GetString(216), 0 },
                            { StringTable.StartupInitializer.GetString(238), 1 },
                            { StringTable.StartupInitializer.GetString(256), 2 },
                            { StringTable.StartupInitializer.GetString(286), 3 },
                            { StringTable.StartupInitializer.GetString(320), 4 },
                            { StringTable.StartupInitializer.GetString(332), 5 },
                            { StringTable.StartupInitializer.GetString(346), 6 },
                            { StringTable.StartupInitializer.GetString(364), 7 },
                            { StringTable.StartupInitializer.GetString(384), 8 },
                            { StringTable.StartupInitializer.GetString(398), 9 },
                            { StringTable.StartupInitializer.GetString(412), 10 },
                            { StringTable.StartupInitializer.GetString(434), 11 },
                            { StringTable.StartupInitializer.GetString(452), 12 },
                            { StringTable.StartupInitializer.GetString(470), 13 },
                            { StringTable.StartupInitializer.GetString(504), 14 },
                            { StringTable.StartupInitializer.GetString(520), 15 },
                            { StringTable.StartupInitializer.GetString(546), 16 },
                            { StringTable.StartupInitializer.GetString(568), 17 },
                            { StringTable.StartupInitializer.GetString(586), 18 },
                            { StringTable.StartupInitializer.GetString(604), 19 },
                            { StringTable.StartupInitializer.GetString(618), 20 },
                            { StringTable.StartupInitializer.GetString(636), 21 },
                            { StringTable.StartupInitializer.GetString(652), 22 },
                            { StringTable.StartupInitializer.GetString(668), 23 },
                            { StringTable.StartupInitializer.GetString(694), 24 },
                            { StringTable.StartupInitializer.GetString(726), 25 },
                            { StringTable.StartupInitializer.GetString(752), 26 },
                            { StringTable.StartupInitializer.GetString(774), 27 },
                            { StringTable.StartupInitializer.GetString(806), 28 },
                            { StringTable.StartupInitializer.GetString(824), 29 },
                            { StringTable.StartupInitializer.GetString(846), 30 },
                            { StringTable.StartupInitializer.GetString(858), 31 },
                            { StringTable.StartupInitializer.GetString(874), 32 },
                            { StringTable.StartupInitializer.GetString(898), 33 },
                            { StringTable.StartupInitializer.GetString(918), 34 },
                            { StringTable.StartupInitializer.GetString(936), 35 },
                            { StringTable.StartupInitializer.GetString(958), 36 },
                            { StringTable.StartupInitializer.GetString(988), 37 }
                        };
                    }

                    int switchIndex;
                    // An unknown switch aborts the whole run through the catch below with exit
                    // code -1. This includes a stray value that no preceding switch consumed.
                    if (!ExecutionState.SwitchMap.TryGetValue(argument, out switchIndex))
                    {
                        throw new Exception(string.Format(Resources.InvalidSwitch, args[index]));
                    }

                    // Value switches pass index by reference, so the loop resumes after however
                    // far GetNextArgument moves it; flag switches consume no extra argument.
                    switch (switchIndex)
                    {
                        // Cases 0 to 3 add targets; they can be repeated and combined, and every
                        // target is kept in the order given.
                        case 0:
                            targets.Add(new NetComputerItem(GetNextArgument(args, ref index)));
                            break;
                        case 1:
                            targets.Add(new NetDomainItem(GetNextArgument(args, ref index)));
                            break;
                        case 2:
                            AddTargetGroup(targets, GetNextArgument(args, ref index));
                            break;
                        case 3:
                            AddTargetList(targets, GetNextArgument(args, ref index));
                            break;
                        case 4:
                            fileName = GetNextArgument(args, ref index);
                            break;
                        case 5:
                            arguments = GetNextArgument(args, ref index);
                            break;
                        case 6:
                            directory = GetNextArgument(args, ref index);
                            break;
                        case 7:
                            context = GetNextArgument(args, ref index);
                            break;
                        case 8:
                            user = GetNextArgument(args, ref index);
                            break;
                        case 9:
                            verb = GetNextArgument(args, ref index);
                            break;
                        case 10:
                            copyMode = GetNextArgument(args, ref index);
                            break;
                        case 11:
                            // Cases 11 to 13 are flags only. reboot feeds both the file
                            // configuration's Reboot and the system action's RebootIfNeeded.
                            auto = false;
                            break;
                        case 12:
                            waitExit = false;
                            break;
                        case 13:
                            reboot = true;
                            break;
                        case 14:
                            popupMessage = GetNextArgument(args, ref index);
                            break;
                        case 15:
                            popupTitle = GetNextArgument(args, ref index);
                            break;
                        case 16:
                            // Cases 16 to 21 all write the same variable, so only the last system
                            // action switch takes effect.
                            systemAction = SystemActionType.Reboot;
                            break;
                        case 17:
                            systemAction = SystemActionType.Shutdown;
                            break;
                        case 18:
                            systemAction = SystemActionType.PowerOff;
                            break;
                        case 19:
                            systemAction = SystemActionType.Logoff;
                            break;
                        case 20:
                            systemAction = SystemActionType.Lock;
                            break;
                        case 21:
                            systemAction = SystemActionType.Standby;
                            break;
                        case 22:
                            // force is only applied when a system action configuration is built;
                            // it has no effect on file, popup or loaded configurations.
                            force = true;
                            break;
                        case 23:
                            notifyMode = GetNextArgument(args, ref index);
                            break;
                        case 24:
                            executionMode = GetNextArgument(args, ref index);
                            break;
                        case 25:
                            notificationTime = GetNextArgument(args, ref index);
                            break;
                        case 26:
                            waitTimeOut = GetNextArgument(args, ref index);
                            break;
                        case 27:
                            message = GetNextArgument(args, ref index);
                            break;
                        case 28:
                            // Cases 28 to 31 load a ready-made configuration; a null result throws
                            // at once, with an action message for 28 and 29 and a job message for
                            // 30 and 31.
                            config = LoadAction(GetNextArgument(args, ref index));
                            if (config == null)
                            {
                                throw new Exception(Resources.InvalidActionSpecified);
                            }
                            break;
                        case 29:
                            config = LoadSavedAction(GetNextArgument(args, ref index));
                            if (config == null)
                            {
                                throw new Exception(Resources.InvalidActionSpecified);
                            }
                            break;
                        case 30:
                            config = LoadJob(GetNextArgument(args, ref index));
                            if (config == null)
                            {
                                throw new Exception(Resources.InvalidJobSpecified);
                            }
                            break;
                        case 31:
                            config = LoadSavedJob(GetNextArgument(args, ref index));
                            if (config == null)
                            {
                                throw new Exception(Resources.InvalidJobSpecified);
                            }
                            break;
                        case 32:
                            consoleMode = false;
                            break;
                        case 33:
                            consoleMode = true;
                            break;
                        case 34:
                            noLogs = true;
                            break;
                        case 35:
                            // Stored on a static member of RemoteExecutionManager during parsing,
                            // before any configuration or engine is created.
                            RemoteExecutionManager.CurrentPassword = GetNextArgument(args, ref index);
                            break;
                        case 36:
                            // Static flag set during parsing, before the progress form instance is
                            // created further down.
                            ExecutionProgressForm.IsEnabled = true;
                            break;
                        case 37:
                            RemoteExecutionManager.RemovePassword();
                            // Returns straight out of Main, so later arguments are ignored and
                            // neither Cleanup nor Environment.Exit is reached.
                            return;
                    }
                }

                // Only reached when no action or job was loaded. A file name wins over a popup
                // message, which wins over a system action. For example, giving both a file name
                // and a popup message runs only the file.
                if (config == null)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        FileExecutionTargetConfig fileConfig = new FileExecutionTargetConfig(fileName);
                        if (consoleMode.HasValue)
                        {
                            // Console is written only when a switch set it, so the configuration's
                            // own default survives otherwise.
                            fileConfig.Console = consoleMode.Value;
                        }
                        // Arguments, directory and user are assigned even when empty, unlike
                        // context, copy mode and verb below.
                        fileConfig.Arguments = arguments;
                        fileConfig.Directory = directory;
                        fileConfig.Reboot = reboot;
                        fileConfig.WaitExit = waitExit;
                        fileConfig.Auto = auto;
                        fileConfig.User = user;
                        if (!string.IsNullOrEmpty(context))
                        {
                            // Enum.Parse ignores case here and also accepts numeric strings; an
                            // unknown name throws ArgumentException, which ends the run with -1.
                            fileConfig.Context = (ContextEnum)Enum.Parse(typeof(ContextEnum), context, true);
                        }
                        if (!string.IsNullOrEmpty(copyMode))
                        {
                            fileConfig.CopyMode = (CopyModeType)Enum.Parse(typeof(CopyModeType), copyMode, true);
                        }
                        if (!string.IsNullOrEmpty(verb))
                        {
                            fileConfig.Verb = verb;
                        }
                        config = fileConfig;
                    }
                    else if (!string.IsNullOrEmpty(popupMessage))
                    {
                        PopupTargetConfig popupConfig = new PopupTargetConfig();
                        popupConfig.PopupMessage = popupMessage;
                        // Without a title switch, the library's Information resource string is
                        // used as the title.
                        popupConfig.PopupTitle = string.IsNullOrEmpty(popupTitle)
                            ? ObtaTia.DocumentLibrary.Properties.Resources.Information
                            : popupTitle;
                        config = popupConfig;
                    }
                    else if (systemAction.HasValue)
                    {
                        SystemActionTargetConfig actionConfig = new SystemActionTargetConfig();
                        actionConfig.SystemAction = systemAction.Value;
                        actionConfig.RebootIfNeeded = reboot;
                        if (!string.IsNullOrEmpty(executionMode))
                        {
                            actionConfig.ExecutionMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), executionMode, true);
                        }
                        if (!string.IsNullOrEmpty(notifyMode))
                        {
                            actionConfig.NotifyMode = (NotifyMode)Enum.Parse(typeof(NotifyMode), notifyMode, true);
                        }
                        if (!string.IsNullOrEmpty(notificationTime))
                        {
                            actionConfig.NotificationTime = Convert.ToDouble(notificationTime);
                        }
                        if (!string.IsNullOrEmpty(waitTimeOut))
                        {
                            // Convert.ToInt32 throws FormatException for non-numeric text and
                            // OverflowException for values outside the Int32 range.
                            actionConfig.WaitTimeOut = Convert.ToInt32(waitTimeOut);
                        }
                        // The same waitExit flag used for files decides whether the system action
                        // waits; switch 12 turns this into NoWait.
                        actionConfig.WaitEndDuring = waitExit ? WaitEnd.Wait : WaitEnd.NoWait;
                        if (!string.IsNullOrEmpty(message))
                        {
                            actionConfig.Message = message;
                        }
                        actionConfig.Force = force;
                        config = actionConfig;
                    }
                }

                if (config == null)
                {
                    // Reached when no action or job was loaded and none of file name, popup
                    // message or system action was given.
                    throw new Exception(Resources.NoRemoteActionDefined);
                }

                // Applied after the branch above, so it also reaches loaded actions and jobs.
                config.NoLogs = noLogs;
                // Every configuration is expected to implement ITargetConfig; one that does not
                // throws InvalidCastException, ending with -1.
                ITargetConfig targetConfig = (ITargetConfig)config;
                if (targetConfig.TargetItems != null)
                {
                    // Command-line targets come first, then the configuration's own. For example,
                    // 2 switch targets plus 3 loaded items give 5 entries in that order. AddRange
                    // does not remove duplicates.
                    targets.AddRange(targetConfig.TargetItems);
                }
                targetConfig.TargetItems = targets.ToArray();
                // Neither switches nor the loaded configuration supplied any target.
                if (targetConfig.TargetItems.Length == 0)
                {
                    throw new Exception(Resources.NoTargetComputers);
                }

                // A lone NetComputerItem shows no progress; anything else shows full progress,
                // even a single item of another type. For example, one domain item gives Full.
                ProgressLevel progressLevel = targetConfig.TargetItems.Length == 1 && targetConfig.TargetItems[0] is NetComputerItem
                    ? ProgressLevel.None
                    : ProgressLevel.Full;
                // Console mode always suppresses the progress display, whatever the target count.
                if (config.Console)
                {
                    progressLevel = ProgressLevel.None;
                }

                ExecutionProgressForm progressForm = new ExecutionProgressForm(progressLevel);
                RemoteExecutionEngine engine = new RemoteExecutionEngine(config, progressForm);
                Console.WriteLine(Resources.RemoteExecutionStarted, targetConfig.TargetItems.Length);
                // engine.Items is read right after this call returns, both for the console report
                // and for the exit code.
                engine.ExecuteOperation();

                if (config.Console)
                {
                    foreach (ExecutionItemStatus itemStatus in engine.Items.Values)
                    {
                        // The format string is fetched on every pass and receives five values:
                        // computer name, stop time, translated notify level, state text and
                        // description.
                        string lineFormat = StringTable.StartupInitializer.GetString(1022);
                        Console.WriteLine(
                            lineFormat,
                            itemStatus.ComputerName,
                            itemStatus.StopTime,
                            FieldConverter.Translate(itemStatus.NotifyLevel),
                            PooledConnectionThread.GetStateText(itemStatus.State, itemStatus.NotifyLevel, itemStatus.CustomState),
                            itemStatus.Description);
                    }
                }

                Console.WriteLine();
                Console.WriteLine(Resources.RemoteExecutionDone);

                // The exit code is derived only for exactly one item; with several items it stays
                // 0 unless an exception occurred.
                if (engine.Items.Count == 1)
                {
                    ExecutionItemStatus singleStatus = engine.Items.Values[0];
                    // Completed with Success passes through the remote item's own exit code. For
                    // example, a remote program returning 5 makes this process exit with 5.
                    if (singleStatus.State == PooledConnectionThread.State.Completed
                        && singleStatus.NotifyLevel == PooledWorkerThread.NotifyLevel.Success)
                    {
                        exitCode = singleStatus.ExitCode;
                    }
                    else if (singleStatus.NotifyLevel == PooledWorkerThread.NotifyLevel.Error)
                    {
                        // Any Error notify level maps to -2, whatever the state.
                        exitCode = -2;
                    }
                    else if (singleStatus.State == PooledConnectionThread.State.Unreachable
                        && singleStatus.NotifyLevel == PooledWorkerThread.NotifyLevel.Warning)
                    {
                        // Unreachable with a Warning maps to -3 and Cancelled with a Warning to
                        // -4; any other combination leaves 0.
                        exitCode = -3;
                    }
                    else if (singleStatus.State == PooledConnectionThread.State.Cancelled
                        && singleStatus.NotifyLevel == PooledWorkerThread.NotifyLevel.Warning)
                    {
                        exitCode = -4;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the console; this
                // covers invalid switches, missing values, parse failures and execution errors
                // alike.
                Console.WriteLine(ex.ToString());
                exitCode = -1;
            }

            Cleanup();
            // Environment.Exit ends the process with the computed code; Cleanup has already run
            // just before it.
            Environment.Exit(exitCode);
        }
    }
}

/// <summary>
/// Keeps the switch table in a static field so it is built once and shared by later lookups.
/// </summary>
internal class ExecutionState
{
    internal static Dictionary<string, int> SwitchMap;
}
