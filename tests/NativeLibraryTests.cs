/*
 * Tests for the native helper library: an INI reader that picks one section by name, the license
 * message and check helpers, the scope object that turns pipe encryption on and off, and a pipe
 * wrapper built on any file handle. Each test makes its own inputs, such as a temporary file or a
 * fresh license information object, and checks results only through public members.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using NativeLibrary;
using Xunit;

public class NativeLibraryTests
{
	[Fact]
	public void IniFileReadsTheSectionOfTheRealFile()
	{
		string file = Path.GetTempFileName();
		// The [Other] section also has a Name key, so reading "value" proves that only [Main] is
		// used. Reading "main" and "name" shows that lookups ignore case, and "Name = value" shows
		// that spaces around the equals sign are trimmed.
		File.WriteAllText(file, "[Other]\nName=wrong\n[Main]\nName = value\nOn=1\nTwo=2\nCount=42\n");
		IniFileSection section = new IniFile(file).GetSection("main");
		Assert.Equal("value", section.ReadString("name"));
		Assert.Null(section.ReadString("Missing"));
		Assert.Equal("fallback", section.ReadString("Missing", "fallback"));
		Assert.Equal(42, section.ReadInt("Count", 0));
		Assert.Equal(-5, section.ReadInt("Missing", -5));
		Assert.True(section.ReadBool("On", false));
		// "Two=2" with a default of true reads false, so a value of 2 does not count as true.
		Assert.False(section.ReadBool("Two", true));
		Assert.True(section.ReadBool("Missing", true));
		// Assert.Throws requires exactly the Exception type, not a derived one, when the file does
		// not exist.
		Assert.Throws<Exception>(() => new IniFile(file + ".none"));
	}

	[Fact]
	public void ProblemMessagesFollowTheShiftedSwitch()
	{
		// One information object is reused, and only KeyStatus changes between the assertions.
		LicenseInformation information = new LicenseInformation { Product = Product.RemoteExec };
		information.KeyStatus = KeyStatus.Valid;
		// Even Valid status yields text, namely the undetermined-problem message in both wordings.
		Assert.Equal("Undeterminate problem with your current license key!", LicenseHelper.GetLicenseProblemMessage(information));
		Assert.Equal("Undeterminate problem with this license key!", LicenseHelper.GetKeyProblemMessage(information));
		information.KeyStatus = KeyStatus.Invalid;
		Assert.Equal("Your current license key is invalid.", LicenseHelper.GetLicenseProblemMessage(information));
		Assert.Equal("This license key is invalid.", LicenseHelper.GetKeyProblemMessage(information));
		information.KeyStatus = KeyStatus.MaintenanceExpired;
		Assert.Equal("The maintenance of this license key has expired.", LicenseHelper.GetKeyProblemMessage(information));
		information.KeyStatus = KeyStatus.OldVersion;
		Assert.Equal("Your current license key is for an older version of RemoteExec.", LicenseHelper.GetLicenseProblemMessage(information));
		Assert.Equal("This license key is for an older version of RemoteExec.", LicenseHelper.GetKeyProblemMessage(information));
	}

	[Fact]
	public void EvaluationsAndKeysAreRefused()
	{
		// The object starts as null and CheckEvaluation fills it through ref, so the next line can
		// read KeyStatus directly.
		LicenseInformation information = null;
		Assert.False(LicenseHelper.CheckEvaluation(Product.RemoteExec, ref information));
		Assert.Equal(KeyStatus.Expired, information.KeyStatus);
		Assert.False(LicenseHelper.CheckEvaluation(Product.WinReporter, ref information));
		information.KeyStatus = KeyStatus.Valid;
		// With status set to Valid beforehand, this refused evaluation leaves the status as it
		// was.
		Assert.False(LicenseHelper.CheckEvaluation(Product.UserLock, ref information));
		Assert.Equal(KeyStatus.Valid, information.KeyStatus);
		// A malformed key is refused, and the status becomes Invalid for each product tried.
		Assert.False(LicenseHelper.CheckKey(Product.RemoteExec, "ABCD-EFGH", ref information));
		Assert.Equal(KeyStatus.Invalid, information.KeyStatus);
		Assert.False(LicenseHelper.CheckKey(Product.WinReporter, "ABCD-EFGH", ref information));
		Assert.Equal(KeyStatus.Invalid, information.KeyStatus);
	}

	[Fact]
	public void PipeCryptAndNamedPipe()
	{
		// CryptInitialized holds only inside the using scope, and disposing InitPipeCrypt clears
		// it again.
		using (new InitPipeCrypt())
		{
			Assert.True(NativeMethods.CryptInitialized);
		}
		Assert.False(NativeMethods.CryptInitialized);

		// A plain temporary file handle is enough for NamedPipe, which reports it as connected and
		// not encrypted.
		FileStream stream = File.Create(Path.GetTempFileName());
		SafeFileHandle handle = stream.SafeFileHandle;
		NamedPipe pipe = new NamedPipe(handle);
		Assert.True(pipe.IsConnected);
		Assert.False(pipe.IsEncrypted);
		// Dispose closes the wrapped handle, so the pipe is no longer connected.
		pipe.Dispose();
		Assert.True(handle.IsClosed);
		Assert.False(pipe.IsConnected);
		// A second Dispose does not throw and leaves Handle null.
		pipe.Dispose();
		Assert.Null(pipe.Handle);
	}
}
