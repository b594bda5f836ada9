using System.Runtime.CompilerServices;
using MelonLoader;

// The loader finds the mod by this attribute and creates Main.
[assembly: MelonInfo(typeof(ClearMinimap.Main),"Multi MiniMap","1.0.0","ClearMinimap")]
[assembly: InternalsVisibleTo("Tests")]
