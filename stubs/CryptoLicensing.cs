// Stand-in for LogicNP CryptoLicensing (namespaces LogicNP.CryptoLicensing and LogicNP.CryptoLicensingUI),
// a commercial licence library that no package registry serves. MiteZa only passes CryptoLicense objects
// around (LicenseManager.cs); this stand-in holds no licence and always refuses: it is never valid and
// never activates.
namespace LogicNP.CryptoLicensing
{
    /// <summary>A licence object that carries no licence: nothing in it can validate or activate.</summary>
    public class CryptoLicense
    {
    }
}

namespace LogicNP.CryptoLicensingUI
{
    public static class NamespaceMarker { }
}
