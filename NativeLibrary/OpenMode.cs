/*
 * Pipe access modes. ReadWrite combines the bits of ReadOnly (0x80000000) and WriteOnly
 * (0x40000000).
 */
namespace NativeLibrary
{
	public enum OpenMode
	{
		ReadOnly = -2147483648,
		ReadWrite = -1073741824,
		WriteOnly = 1073741824
	}
}
