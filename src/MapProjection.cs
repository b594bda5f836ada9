using System;
using System.Numerics;
using static System.StringComparison;

namespace ClearMinimap;

static class MapProjection
{
    // Held to the Mods settings slider's range.
    public static float size(float preference) => Math.Clamp(preference,200f,360f);

    public static bool objective_icon(string prefab) => prefab.Contains("Objective",OrdinalIgnoreCase)||prefab.Contains("Quest",OrdinalIgnoreCase);

    // A POI's icon container stacks a background, an outline or a shadow with the icon itself.
    public static bool foreground_icon(string name) => !name.Contains("Background",OrdinalIgnoreCase)
        && !name.Contains("Outline",OrdinalIgnoreCase) && !name.Contains("Shadow",OrdinalIgnoreCase);

    // An offset beyond the frame is pulled in along its bearing to the edge, less half an icon.
    public static Vector2 place(Vector2 offset,float size)
    {
        float reach=Math.Max(Math.Abs(offset.X),Math.Abs(offset.Y)),limit=size/2f-7f;
        return reach>limit?offset*(limit/reach):offset;
    }
}
