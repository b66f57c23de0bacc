/*
 * Results of a key check, and the message lookups depend on this declaration order.
 */
namespace NativeLibrary
{
	public enum KeyStatus
	{
		Valid,
		Invalid,
		Expired,
		MaintenanceExpired,
		BlackListed,
		OldVersion
	}
}
