// Bootstrap creates the editor-control factory as ServiceFactoryImpl; the program's implementation of
// IServiceFactory is UiElementFactory (BaseClasses.cs). UiElementFactory names four controls by the
// names under which they are declared elsewhere, and ModelImportPanel keeps the IPropertyEditor that
// CreatePropertyItem returns as a ModelInfoView.
global using ServiceFactoryImpl = UiElementFactory;
global using ccq = LabeledNumericUpDown;
global using bam = SeparatorLine;
global using cgc = NamedProgressBar;
global using cgy = ThumbnailListView;
global using ModelInfoView = IPropertyEditor;
