/*
 * Key versions tried by the license checks, with each product holding a contiguous block of values
 * above Undefined (0).
 */
namespace NativeLibrary
{
	public enum KeyVersion
	{
		RemoteExec4 = 14,
		RemoteExec3 = 13,
		RemoteExec2 = 12,
		FileAudit3 = 11,
		FileAudit21 = 10,
		EvenTrigger2 = 9,
		EvenTrigger1 = 8,
		UserLock4 = 7,
		UserLock3 = 6,
		UserLock2 = 5,
		WinReporter35 = 4,
		WinReporter3 = 3,
		WinReporter11 = 2,
		NTRama35 = 1,
		Undefined = 0
	}
}
