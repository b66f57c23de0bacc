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
				SafeFileHandle p = _Handle;
				return p;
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
				bool result;
				// A pipe still in client negotiation counts as unencrypted, even when a crypt
				// context exists.
				if (_crypt != null && NativeMethods.HasCryptKey(_crypt) != 0 && !ClientNegotiation)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}
		public bool IsConnected
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				int num;
				// A handle that is null, closed or invalid all count as disconnected.
				if (_Handle != null && !_Handle.IsClosed && !_Handle.IsInvalid)
				{
					num = 1;
				}
				else
				{
					num = 0;
				}
				bool result = num != 0;
				return result;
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
		/// <summary>
		/// Closes the handle and frees the crypt context. Both fields are nulled, so a second call
		/// does nothing.
		/// </summary>
		private unsafe void ReleaseUnmanaged()
		{
			if (_Handle != null)
			{
				_Handle.Close();
			}
			_Handle = null;
			if (_crypt != null)
			{
				CryptContext* ptr = _crypt;
				void* ptr2;
				if (ptr != null)
				{
					// The 1 argument asks the native helper to delete the object.
					ptr2 = NativeMethods.DeleteCrypt(ptr, 1u);
				}
				else
				{
					ptr2 = null;
				}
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
