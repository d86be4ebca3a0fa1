/*
 * Static helpers for formatting a coordinate pair and refreshing a list cell's size.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using System;

namespace MauiLibrary
{
    public class CommonFunction
    {
        /// <summary>
        /// Writes absolute values with six decimals plus a hemisphere letter, and zero gets no
        /// letter. Invariant culture keeps the decimal point from clashing with the comma
        /// separator. Example: -33.5, 151.2 gives 33.500000S,151.200000E.
        /// </summary>
        public static string GetCoordinatQ(double lat, double lon)
        {
            string str_lat = string.Empty;
            string str_lon = string.Empty;

            if (lat > 0)
                str_lat = "N";
            else if (lat < 0)
                str_lat = "S";

            if (lon > 0)
                str_lon = "E";
            else if (lon < 0)
                str_lon = "W";

            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0:f6}{1},{2:f6}{3}", Math.Abs(lat), str_lat, Math.Abs(lon), str_lon);
        }

        /// <summary>
        /// Forces a size recompute only on Android; on other platforms it returns with no change.
        /// </summary>
        public static void InvalidateCell(ViewCell viewCell)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
                viewCell.ForceUpdateSize();
        }
    }
}
