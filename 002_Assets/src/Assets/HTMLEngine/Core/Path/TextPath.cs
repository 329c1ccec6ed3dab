/*
 * Enumerations for text drawing: draw effect, font style flags, vertical and horizontal alignment,
 * and decoration flags.
 */
using System;
using UnityEngine;

namespace HTMLEngine.Core
{
    // Text rendering effect
    public enum DrawTextEffect
    {
        None = 0, // No effect, default
        Shadow = 1, // Shadow effect
        Outline = 2 // Outline effect
    }

    /// <summary>
    /// Each value is a distinct bit, so styles combine with |. For example, Bold | Italic gives 3
    /// and Underline | Strike gives 12.
    /// </summary>
    [Flags]
    enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strike = 8
    }

    enum VertAlign
    {
        Top,
        Middle,
        Bottom
    }

    enum TextAlign
    {
        Left,
        Right,
        Center,
        Justify
    }

    [Flags]
    enum DrawTextDeco
    {
        None = 0,
        Underline = 1,
        Strike = 2,
    }
}
