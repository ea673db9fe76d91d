// Namespaces whose types the code uses without importing them: UiTheme (FWinForms), StlModel
// (MiteZa.objects) and KeyService.FKey (MiteZa.fservices.KeyService). They stand apart from
// __default.cs so that __default.cs still compiles while a file of these namespaces does not yet.
global using FWinForms;
global using MiteZa.objects;
global using KeyService = MiteZa.fservices.KeyService;
