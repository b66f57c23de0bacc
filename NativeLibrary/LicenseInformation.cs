/*
 * Mutable record of a license check's outcome: status, dates, key version, product and licensed
 * counts. The LicenseHelper checks set KeyStatus through a ref parameter.
 */
using System;

namespace NativeLibrary
{
	public class LicenseInformation
	{
		public KeyStatus KeyStatus;
		public DateTime MaintenanceExpiration;
		public int YearsOfMaintenance;
		public DateTime LicenseExpiration;
		public int DaysUntilExpiration;
		public KeyVersion KeyVersion;
		public bool PermanentKey;
		public Product Product;
		public int Workstations;
		public int Servers;
		public int SerialNumber;
		public int Users;
		public int Modules;
		public bool IsConsulting;
	}
}
