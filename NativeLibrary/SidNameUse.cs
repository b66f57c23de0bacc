/*
 * Kinds of account a SID names, numbered upward from SidTypeUser = 1, so SidTypeComputer is 9.
 */
namespace NativeLibrary
{
	public enum SidNameUse
	{
		SidTypeUser = 1,
		SidTypeGroup,
		SidTypeDomain,
		SidTypeAlias,
		SidTypeWellKnownGroup,
		SidTypeDeletedAccount,
		SidTypeInvalid,
		SidTypeUnknown,
		SidTypeComputer
	}
}
