/*
 * Runs product-specific key and evaluation checks and turns their outcome into user messages, all
 * reporting through a LicenseInformation passed by ref. CheckKey and CheckEvaluation dispatch on
 * Product. The key checks try the newest key version first and fall back to the previous one,
 * marking a key that only the older version accepts as OldVersion. Every check path ends in
 * Refuse, which creates the LicenseInformation if it is null, records a status and returns false.
 * The two message methods read KeyStatus back and look up strings in the NativeLibrary.Resources
 * resource set.
 */
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace NativeLibrary
{
	public partial class LicenseHelper
	{
		/// <summary>
		/// licenseInformation must not be null, because its KeyStatus is read unconditionally.
		/// </summary>
		public static string GetLicenseProblemMessage(LicenseInformation licenseInformation)
		{
			string result;
			ResourceManager resourceManager = null;
			result = null;
			resourceManager = new ResourceManager("NativeLibrary.Resources", Assembly.GetExecutingAssembly());
			// This fallback is kept for any status that no case handles, including Valid.
			result = "Undeterminate problem with your current license key!";
			KeyStatus keyStatus = licenseInformation.KeyStatus;
			// Subtracting one maps each status to the case named one before it. Invalid (1)
			// becomes 0 and hits case Valid, which gives CurrentKeyInvalid. OldVersion (5) becomes
			// 4 and hits case BlackListed. Valid becomes -1, matches no case and keeps the
			// fallback.
			switch (keyStatus - 1)
			{
				case KeyStatus.Valid:
					{
						result = resourceManager.GetString("CurrentKeyInvalid");
						break;
					}
				case KeyStatus.Invalid:
					{
						result = resourceManager.GetString("CurrentKeyExpired");
						break;
					}
				case KeyStatus.Expired:
					{
						result = resourceManager.GetString("CurrentKeyMaintenanceExpired");
						break;
					}
				case KeyStatus.MaintenanceExpired:
					{
						result = resourceManager.GetString("CurrentKeyBlackListed");
						break;
					}
				case KeyStatus.BlackListed:
					{
						// The resource string serves as a format pattern, with
						// licenseInformation.Product as its only argument.
						result = string.Format(resourceManager.GetString("CurrentKeyForOldVersion"), licenseInformation.Product);
						break;
					}
			}
			return result;
		}
		/// <summary>
		/// Uses the same shifted-status mapping as GetLicenseProblemMessage, but with the NewKey
		/// resource names and its own fallback text.
		/// </summary>
		public static string GetKeyProblemMessage(LicenseInformation licenseInformation)
		{
			string result;
			ResourceManager resourceManager = null;
			result = null;
			resourceManager = new ResourceManager("NativeLibrary.Resources", Assembly.GetExecutingAssembly());
			result = "Undeterminate problem with this license key!";
			KeyStatus keyStatus = licenseInformation.KeyStatus;
			switch (keyStatus - 1)
			{
				case KeyStatus.Valid:
					{
						result = resourceManager.GetString("NewKeyInvalid");
						break;
					}
				case KeyStatus.Invalid:
					{
						result = resourceManager.GetString("NewKeyExpired");
						break;
					}
				case KeyStatus.Expired:
					{
						result = resourceManager.GetString("NewKeyMaintenanceExpired");
						break;
					}
				case KeyStatus.MaintenanceExpired:
					{
						result = resourceManager.GetString("NewKeyBlackListed");
						break;
					}
				case KeyStatus.BlackListed:
					{
						result = string.Format(resourceManager.GetString("NewKeyForOldVersion"), licenseInformation.Product);
						break;
					}
			}
			return result;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool CheckEvaluation(Product product, ref LicenseInformation licenseInformation)
		{
			bool result;
			switch (product)
			{
				case Product.RemoteExec:
					{
						result = CheckRemoteExecEvaluation(ref licenseInformation);
						break;
					}
				case Product.WinReporter:
					{
						result = CheckWinReporterEvaluation(ref licenseInformation);
						break;
					}
				default:
					{
						result = false;
						break;
					}
			}
			return result;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe static bool CheckWinReporterKeyVersions(MtYJTggSEsU* keyData, ref LicenseInformation licenseInformation)
		{
			bool result;
			bool isValid = LicenseHelper.CheckWinReporterKey(keyData, KeyVersion.WinReporter35, ref licenseInformation);
			if (licenseInformation.KeyStatus != KeyStatus.Invalid)
			{
				result = isValid;
			}
			else
			{
				// This result is ignored: only the status matters. If the older version accepts
				// the key in any way, the status becomes OldVersion and the method still returns
				// false.
				LicenseHelper.CheckWinReporterKey(keyData, KeyVersion.WinReporter3, ref licenseInformation);
				if (licenseInformation.KeyStatus != KeyStatus.Invalid)
				{
					licenseInformation.KeyStatus = KeyStatus.OldVersion;
				}
				result = false;
			}
			return result;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe static bool CheckRemoteExecKeyVersions(MtYJTggSEsU* keyData, ref LicenseInformation licenseInformation)
		{
			bool result;
			bool isValid = LicenseHelper.CheckRemoteExecKey(keyData, KeyVersion.RemoteExec4, ref licenseInformation);
			if (licenseInformation.KeyStatus != KeyStatus.Invalid)
			{
				result = isValid;
			}
			else
			{
				LicenseHelper.CheckRemoteExecKey(keyData, KeyVersion.RemoteExec3, ref licenseInformation);
				if (licenseInformation.KeyStatus != KeyStatus.Invalid)
				{
					licenseInformation.KeyStatus = KeyStatus.OldVersion;
				}
				result = false;
			}
			return result;
		}
			/// <summary>
		/// Checks a typed key for the product. The key is not decoded here: the key checks receive
		/// only its length.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool CheckKey(Product product, string key, ref LicenseInformation licenseInformation)
		{
			// key must not be null because key.Length is read before dispatch. keyData lives on
			// this method's stack, so the pointers passed down are valid only during this call.
			MtYJTggSEsU keyData = new MtYJTggSEsU { KeyLength = key.Length };
			switch (product)
			{
				case Product.RemoteExec:
					return CheckRemoteExecKeyVersions(&keyData, ref licenseInformation);
				case Product.WinReporter:
					return CheckWinReporterKeyVersions(&keyData, ref licenseInformation);
				default:
					// Unlike CheckEvaluation, an unsupported product here is recorded as Invalid.
					return Refuse(KeyStatus.Invalid, ref licenseInformation);
			}
		}
		// The key and evaluation algorithms are not in the source: each check stays in force and
		// refuses.
		private static bool CheckRemoteExecEvaluation(ref LicenseInformation licenseInformation)
		{
			return Refuse(KeyStatus.Expired, ref licenseInformation);
		}
		private static bool CheckWinReporterEvaluation(ref LicenseInformation licenseInformation)
		{
			return Refuse(KeyStatus.Expired, ref licenseInformation);
		}
		private unsafe static bool CheckRemoteExecKey(MtYJTggSEsU* keyData, KeyVersion keyVersion, ref LicenseInformation licenseInformation)
		{
			return Refuse(KeyStatus.Invalid, ref licenseInformation);
		}
		private unsafe static bool CheckWinReporterKey(MtYJTggSEsU* keyData, KeyVersion keyVersion, ref LicenseInformation licenseInformation)
		{
			return Refuse(KeyStatus.Invalid, ref licenseInformation);
		}
		/// <summary>
		/// Creates licenseInformation when it is null, so callers passing null get an object back.
		/// Only KeyStatus is set and every other field keeps its default. It always returns false
		/// so that callers can return its result directly.
		/// </summary>
		private static bool Refuse(KeyStatus keyStatus, ref LicenseInformation licenseInformation)
		{
			if (licenseInformation == null)
			{
				licenseInformation = new LicenseInformation();
			}
			licenseInformation.KeyStatus = keyStatus;
			return false;
		}
	}
}
