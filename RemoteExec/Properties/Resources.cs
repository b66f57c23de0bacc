/*
 * Fixed message texts for the command-line program. Those with {0} are format strings, filled with
 * the offending switch or the number of targets.
 */
namespace RemoteExec.Properties
{
	internal static class Resources
	{
		public const string InvalidSwitch = "Invalid switch, or switch without its value: {0}";
		public const string InvalidActionSpecified = "The action specified is invalid.";
		public const string InvalidJobSpecified = "The job specified is invalid.";
		public const string NoRemoteActionDefined = "No remote action is defined.";
		public const string NoTargetComputers = "No target computer is defined.";
		public const string RemoteExecutionStarted = "Remote execution started on {0} target(s)...";
		public const string RemoteExecutionDone = "Remote execution done.";
	}
}
