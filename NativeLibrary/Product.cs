/*
 * Products a license applies to, with Undefined as the zero default.
 */
namespace NativeLibrary
{
	public enum Product
	{
		Undefined,
		UserLock,
		RemoteExec,
		EvenTrigger,
		FileAudit,
		WinReporter
	}
}
