// Nesting files outside namespace MiteZa.fsettings name its part-order enum directly.
global using NestingPartOrder = MiteZa.fsettings.NestingPartOrder;
