/*
 * Declares a license container class with no state and an empty constructor.
 */
namespace NativeLibrary
{
	public class EmptyLicenseContainer
	{
		public EmptyLicenseContainer()
		{
		}
	}
}
