/*
 * Holds a per-instance progress level and a process-wide static enabled flag for the execution
 * progress form.
 */
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.DocumentForms;
using ObtaTia.RemoteExecLibrary.RemoteExecuter;
using RemoteExec.Properties;

using RemoteExec;

namespace RemoteExecForms
{
    internal partial class ExecutionProgressForm : IExecutionForm, IProgressForm
    {
        private ProgressLevel progressLevel;
        private static bool isEnabled;
    }
}
