// Stands in for the licence library LogicNP.CryptoLicensing (class CryptoLicense, enums LicenseStatus and LicenseFeatures)
// with the members CyleLio calls. The licence check stays in force: no validation key exists here, so every code is reported not valid.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
    public enum LicenseStatus { Valid = 0, Invalid = 1, UsageDaysExceeded = 2 }

    public enum LicenseFeatures { Feature4 = 8 }

    public class CryptoLicense
    {
        public CryptoLicense(string licenseCode, string validationKey)
        {
        }

        // No code is ever valid, so it grants no users, features or usage days.
        public LicenseStatus Status { get { return LicenseStatus.Invalid; } }
        public short NumberOfUsers { get { return 0; } }
        public bool HasFeatures { get { return false; } }
        public LicenseFeatures Features { get { return 0; } }
        public bool HasMaxUsageDays { get { return false; } }

        public string GetLocalMachineCodeAsString()
        {
            using (SHA1 sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)));
        }
    }
}
