// The layer renderers in pro_ext.cs name the print-file class ResinPrintFile3 LayerFormatRenderer.
global using LayerFormatRenderer = ResinPrintFile3;
