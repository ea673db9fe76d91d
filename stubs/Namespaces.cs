// Stand-in: outside namespaces that __default.cs imports globally and that no served package provides.
// They hold no code the program calls; each type below only makes its namespace exist.
namespace FFmpegAudio { public static class NamespaceMarker { } }
namespace FloatParameterUpDown { public static class NamespaceMarker { } }
namespace Global { public static class NamespaceMarker { } }
namespace HSPI_FWinFormsControl { public static class NamespaceMarker { } }
namespace HSPI_FWinForms { public static class NamespaceMarker { } }
namespace Skia { public static class NamespaceMarker { } }
namespace CTBSDK { public static class NamespaceMarker { } }
namespace MTXTPlugin { public static class NamespaceMarker { } }
namespace LogicNP.CryptoLicensing { public static class NamespaceMarker { } }
namespace LogicNP.CryptoLicensingUI { public static class NamespaceMarker { } }
namespace Axtra3D.Bridge.SDK { public static class NamespaceMarker { } }
