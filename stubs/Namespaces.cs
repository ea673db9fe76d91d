// Stand-in: outside namespaces that MiteZa imports (global usings in __default.cs, using directives in
// single files) and that no served package provides. MiteZa calls nothing in them; each type below only
// makes its namespace exist so the using directive resolves.
namespace FFmpegAudio { public static class NamespaceMarker { } }
namespace FloatParameterUpDown { public static class NamespaceMarker { } }
namespace Global { public static class NamespaceMarker { } }
namespace HSPI_FWinFormsControl { public static class NamespaceMarker { } }
namespace HSPI_FWinForms { public static class NamespaceMarker { } }
namespace Skia { public static class NamespaceMarker { } }
namespace CTBSDK { public static class NamespaceMarker { } }
namespace MTXTPlugin { public static class NamespaceMarker { } }
namespace DAL { public static class NamespaceMarker { } }
namespace FTools { public static class NamespaceMarker { } }
namespace BridgeTypes { public static class NamespaceMarker { } }
namespace FArtBasics.Measurements { public static class NamespaceMarker { } }
namespace FArtBasics.PolarCoordinates { public static class NamespaceMarker { } }
namespace FwNT { public static class NamespaceMarker { } }
namespace FwNT.utils { public static class NamespaceMarker { } }
namespace FSlicer.core { public static class NamespaceMarker { } }
namespace FSimulationBasic.Simulations.SimulationAttach { public static class NamespaceMarker { } }
namespace FSimpleMath { public static class NamespaceMarker { } }
namespace FPng { public static class NamespaceMarker { } }
namespace FInteropSDK { public static class NamespaceMarker { } }
namespace FTreeListObjects.ElementModel { public static class NamespaceMarker { } }
