/*
 * Tile flip and rotation bit flags occupying bits 24 to 26, which can be combined with bitwise OR.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
    None = 0,

    FlipX = 1 << 24,
    FlipY = 1 << 25,
    Rot90 = 1 << 26,
}
