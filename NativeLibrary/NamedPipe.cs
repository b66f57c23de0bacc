/*
 * Wraps a pipe SafeFileHandle with an optional native CryptContext and reports whether the pipe is
 * open and encrypted. InitCrypt and UninitCrypt are static and change process-wide state in
 * NativeMethods, independent of any instance. Disposal closes the handle and deletes the crypt
 * context, then nulls both, so a second Dispose does nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace NativeLibrary
{
	public class NamedPipe : IDisposable
	{
		private unsafe CryptContext* _crypt;
		public SafeFileHandle _Handle;
		public bool ClientNegotiation;

		public SafeFileHandle Handle
		{
			get
			{
				return _Handle;
			}
		}

		public static void InitCrypt()
		{
			NativeMethods.CryptInitialized = true;
		}

		public static void UninitCrypt()
		{
			NativeMethods.UninitCrypt();
		}

		public unsafe bool IsEncrypted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Requires a context that holds a key; setting ClientNegotiation forces false even
				// when a key is present.
				return _crypt != null && NativeMethods.HasCryptKey(_crypt) != 0 && !ClientNegotiation;
			}
		}
		public bool IsConnected
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Also false once disposal has nulled the handle.
				return _Handle != null && !_Handle.IsClosed && !_Handle.IsInvalid;
			}
		}
		public unsafe NamedPipe(SafeFileHandle handle)
		{
			_Handle = handle;
			_crypt = null;
			ClientNegotiation = false;
		}
		private void ReleaseManaged()
		{
			ReleaseUnmanaged();
		}
		private unsafe void ReleaseUnmanaged()
		{
			if (_Handle != null)
			{
				_Handle.Close();
			}
			_Handle = null;
			if (_crypt != null)
			{
				NativeMethods.DeleteCrypt(_crypt, 1u);
				_crypt = null;
			}
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManaged();
			}
			else
			{
				ReleaseUnmanaged();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
