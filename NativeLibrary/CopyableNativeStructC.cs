/*
 * Opaque native struct whose AssignFrom forwards pointer-to-pointer assignment to
 * NativeMethods.Assign, with target first and source second.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CopyableNativeStructC
{
	[SpecialName]
	public unsafe static void AssignFrom(CopyableNativeStructC* target, CopyableNativeStructC* source)
	{
		NativeMethods.Assign(target, source);
	}
}
