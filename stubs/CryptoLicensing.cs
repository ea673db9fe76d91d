// Stand-in for LogicNP CryptoLicensing (namespaces LogicNP.CryptoLicensing and LogicNP.CryptoLicensingUI),
// a commercial licence library that no package registry serves. MiteZa only passes CryptoLicense objects
// around (LicenseManager.cs); this stand-in holds no licence and always refuses: it is never valid and
// never activates.
namespace LogicNP.CryptoLicensing
{
    /// <summary>A licence that is never valid.</summary>
    public class CryptoLicense
    {
        public CryptoLicense()
        {
        }

        public CryptoLicense(string licenseCode)
        {
            LicenseCode = licenseCode;
        }

        public string LicenseCode { get; set; }

        public bool IsValid => false;

        public bool IsActivated => false;
    }
}

namespace LogicNP.CryptoLicensingUI
{
    public static class NamespaceMarker { }
}
