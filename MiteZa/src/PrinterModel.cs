/// <summary>
/// Printer type code of the SuperfineSDK slicer library (SlicerBridge.SelectPrinterType passes it
/// as its raw number). ResinFileExporter uses the default code.
/// </summary>
internal enum PrinterModel : uint
{
}
