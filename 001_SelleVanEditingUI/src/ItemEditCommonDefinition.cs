/*
 * Shared widths for item editing; MagnetActiveWidth reuses RollActiveWidth, so the two stay at 10
 * together.
 */
using System.Windows;

namespace SelleVan.EditingUI
{
    public static class ItemEditCommonDefinition
    {
        public const double RollActiveWidth = 10;
        public const double MagnetActiveWidth = RollActiveWidth;
        public const double DrawingPenWidth = 2;
        public const double TrimActiveWidth = 5;
    }
}
