/*
 * Brackets NamedPipe's process-wide crypto setup: construction calls NamedPipe.InitCrypt and both
 * Dispose paths call NamedPipe.UninitCrypt, so a using block marks the initialized period.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeLibrary
{
	public class InitPipeCrypt : IDisposable
	{
		public InitPipeCrypt()
		{
			NamedPipe.InitCrypt();
		}
		private void ReleaseManaged()
		{
			ReleaseUnmanaged();
		}
		private void ReleaseUnmanaged()
		{
			NamedPipe.UninitCrypt();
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
