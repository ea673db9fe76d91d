// ContextWrapper(scope, name) is the product handle LicenseManager.FindProduct(name) gets back from
// the licence runtime, which receives the manager itself and the name: the scope is the manager.
global using ParentScope = LicenseManager;
