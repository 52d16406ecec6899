// The app's global usings: SelraTix's LicenseManager, not System.ComponentModel's, in the files that import both.
global using LicenseManager = SelraTix.Licensing.LicenseManager;
