using System.Runtime.CompilerServices;

// The tests join the plug-in's services as its constructor does, less the views (WPF does not load under Mono).
[assembly: InternalsVisibleTo("FileConfig.Tests")]
[assembly: InternalsVisibleTo("Offline.Tests")]
[assembly: InternalsVisibleTo("Firmware.Tests")]
