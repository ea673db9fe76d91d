// The print-file classes go by one name in the factory (PrintJob.CreateFromFile / Create) and by
// another in their layer classes; each alias joins a name to the one class that is that format.
global using cel = CbddlpDecoder;
global using cem = SvgExportJob;
global using alc = ResinPrintFile3;
global using LayerFormatRenderer = ResinPrintFile3;
