/*
 * Builds the MAUI app with App as its root page class, registering SkiaSharp, user dialogs, three
 * named fonts, the extended list, table and entry controls, audio, the compatibility layer and the
 * Community Toolkit, then swaps the default logging for NLog.
 */
using Acr.UserDialogs;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Extensions.Logging;
using MauiCustomRenderers;
using JalroLioPages;
using NLog.Extensions.Logging;
using Plugin.Maui.Audio;
using SkiaSharp.Views.Maui.Controls.Hosting;


namespace BelleVan
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseSkiaSharp()
                .UseUserDialogs()
                .ConfigureFonts(fonts =>
                {
                    // The first argument is the font file and the second is the alias that styles
                    // and XAML use to refer to it.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("RobotoCondensed-SK-Regular.ttf", "RobotoCondensed");
                })
                .UseListViewExtended()
                .UseColoredTableView()
                .UseExtendedEntry()
                .AddAudio()
                .UseMauiCompatibility()
                .UseMauiCommunityToolkit()
                ;

            // Clearing the providers first leaves NLog as the only logging provider; without it
            // the default providers would receive the same log output too.
            builder.Logging.ClearProviders();
            builder.Logging.AddNLog();
            return builder.Build(); // MauiApp

        }
    }
}
