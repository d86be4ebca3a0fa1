/*
 * Data holder for one menu entry: an optional image, a label, an enabled flag, a text color and a
 * command. The three short constructors forward to the full one, filling in a null image and/or
 * enabled as true. All properties stay settable afterwards.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Controls;

namespace MauiLibrary
{
    public class MainMenuItem
    {
        /// <summary>
        /// Entries built with this overload or the name-and-enable overload carry a null Image, so
        /// readers of Image should handle null.
        /// </summary>
        public MainMenuItem(string name, Color textColor, Command command)
            : this(null!, name, true, textColor, command)
        {
        }

        public MainMenuItem(ImageSource image, string name, Color textColor, Command command)
            : this(image, name, true, textColor, command)
        {
        }

        public MainMenuItem(string name, bool enable, Color textColor, Command command)
            : this(null!, name, enable, textColor, command)
        {
        }

        public MainMenuItem(ImageSource image, string name, bool enable, Color textColor, Command command)
        {
            Image = image;
            Name = name;
            Enable = enable;
            TextColor = textColor;
            Command = command;
        }

        public ImageSource Image
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }

        public bool Enable
        {
            get; set;
        }

        public Color TextColor
        {
            get; set;
        }

        public Command Command
        {
            get; set;
        }
    }
}
