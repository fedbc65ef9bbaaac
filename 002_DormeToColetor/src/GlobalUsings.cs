// Settles the ambiguities that the files' own usings cause, once for the whole project.
global using PreserveAttribute = Xamarin.Forms.Internals.PreserveAttribute;
global using DeviceInfo = Xamarin.Essentials.DeviceInfo;
global using TabbedPage = Xamarin.Forms.TabbedPage;
