// Bootstrap creates the editor-control factory as ServiceFactoryImpl; the program's implementation of
// IServiceFactory is UiElementFactory (BaseClasses.cs). ModelImportPanel keeps the IPropertyEditor that
// CreatePropertyItem returns as a ModelInfoView.
global using ServiceFactoryImpl = UiElementFactory;
global using ModelInfoView = IPropertyEditor;
