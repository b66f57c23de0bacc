using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native helpers: struct copies, the crypt context and the process-wide pipe encryption switch.
/// </summary>
internal static unsafe class NativeMethods
{
	internal static bool CryptInitialized;

	internal static void Assign(CopyableNativeStructC* target, CopyableNativeStructC* source) => *target = *source;

	internal static void Assign(std.CopyableNativeStructA* target, std.CopyableNativeStructA* source) => *target = *source;

	internal static void Assign(std.CopyableNativeStructB* target, std.CopyableNativeStructB* source) => *target = *source;

	internal static void UninitCrypt() => CryptInitialized = false;

	internal static int HasCryptKey(CryptContext* crypt) => crypt->KeyLength != 0 ? 1 : 0;

	internal static void* DeleteCrypt(CryptContext* crypt, uint flags)
	{
		// Bit 1 deletes the context itself, as a native scalar deleting destructor does.
		if ((flags & 1) != 0)
		{
			Marshal.FreeHGlobal((IntPtr)crypt);
		}
		return crypt;
	}
}

/// <summary>A pipe's crypt context.</summary>
internal struct CryptContext
{
	public int KeyLength;
}

/// <summary>A licence key as the key checks receive it.</summary>
internal struct MtYJTggSEsU
{
	public int KeyLength;
}
