/*
 * Opaque native struct in namespace std whose AssignFrom forwards pointer-to-pointer assignment to
 * NativeMethods.Assign, with target first and source second.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct CopyableNativeStructB
	{
		[SpecialName]
		public unsafe static void AssignFrom(CopyableNativeStructB* target, CopyableNativeStructB* source)
		{
			NativeMethods.Assign(target, source);
		}
	}
}
