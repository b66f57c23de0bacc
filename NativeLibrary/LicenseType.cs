/*
 * Kinds of license: permanent, evaluation or temporary.
 */
namespace NativeLibrary
{
	public enum LicenseType
	{
		Permanent,
		Evaluation,
		Temporary
	}
}
