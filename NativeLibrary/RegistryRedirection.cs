/*
 * Choices for registry redirection: disabled, redirected to 64-bit or redirected to 32-bit.
 */
namespace NativeLibrary
{
	public enum RegistryRedirection
	{
		Disable,
		To64bits,
		To32bits
	}
}
