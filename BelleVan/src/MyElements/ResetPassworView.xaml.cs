/*
 * Shows a password-reset panel whose commands and current hash come from the host through one-way
 * bindable properties. Whenever CurrentHash changes, its bytes are written into the hash entry as
 * hex text. The button callbacks then read the entries. The email button sends the entry's text,
 * and the reset button decodes the typed hex. The reset button passes the decoded bytes to
 * ResetPassword only when exactly 16 bytes result.
 */
using BelleVan.Resources.Strings;
using MauiLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using BelleVan.Dependency;
using MauiLibraryNfc;
using JalroLio;
using PrineraConsts;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Extensions.Logging;
using static PrineraConsts.PRINERAConfigConst;

namespace BelleVan.MyElements;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ResetPassworView : ContentView
{
    /// <summary>
    /// The properties are OneWay: the view takes its commands and the current hash from the
    /// binding context (the hosting page).
    /// </summary>
    public static readonly BindableProperty GetHashProperty =
        BindableProperty.Create(nameof(GetHash), typeof(Command), typeof(ResetPassworView), null, BindingMode.OneWay,
        propertyChanged: OnGetHashChanged);

    private IBasePlatformPrinera iBasePlatformPrinera = DependencyService.Get<IBasePlatformPrinera>();
    public static readonly BindableProperty ResetPasswordProperty =
        BindableProperty.Create(nameof(ResetPassword), typeof(Command<ResetPasswordArgs>), typeof(ResetPassworView), null, BindingMode.OneWay,
        propertyChanged: OnResetPasswordChanged);

    public static readonly BindableProperty CurrentHashProperty =
        BindableProperty.Create(nameof(CurrentHash), typeof(IEnumerable<byte>), typeof(ResetPassworView), null, BindingMode.OneWay,
        propertyChanged: OnCurrentHashChanged);

    private static void OnGetHashChanged(BindableObject bindable, object oldValue, object newValue)
    {

    }
    private static void OnResetPasswordChanged(BindableObject bindable, object oldValue, object newValue)
    {

    }
    /// <summary>
    /// Runs on every CurrentHash change. Whatever the view shows is derived only from the bound
    /// value, not from anything the view computes.
    /// </summary>
    private static void OnCurrentHashChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ResetPassworView resetPassworView)
        {
            if (newValue is IEnumerable<byte> hash2)
            {
                // Materializes the sequence once so the hex conversion gets a plain array.
                byte[] bytes = hash2.ToArray();
                resetPassworView.entryHash.Text = PrineraConsts.PRINERAConfigConst.BytesToHexString(bytes);
            }
            else
            {
                // Any value that is not a byte sequence, including null, displays the literal text
                // "null" rather than an empty field.
                resetPassworView.entryHash.Text = "null";
            }
        }
    }
    public Command<ResetPasswordArgs>? ResetPassword
    {
        get => (Command<ResetPasswordArgs>)GetValue(ResetPasswordProperty);
        set => SetValue(ResetPasswordProperty, value);
    }

    public Command? GetHash
    {
        get => (Command)GetValue(GetHashProperty);
        set => SetValue(GetHashProperty, value);
    }
    public IEnumerable<byte>? CurrentHash
    {
        get => (IEnumerable<byte>)GetValue(CurrentHashProperty);
        set => SetValue(CurrentHashProperty, value);
    }
    public ResetPassworView()
    {
        InitializeComponent();
        this.bGetHash.TextButton = AGResources.StringReceiveHash.ToUpper();
        this.bSendHashToEmail.TextButton = AGResources.StringSendHashToEmail.ToUpper();
        this.bResetPassword.TextButton = AGResources.StringResetPassword.ToUpper();

        bGetHash.callback = () =>
        {
            // Executes with a null parameter. If the host bound no command, the tap does nothing.
            GetHash?.Execute(null);
        };

        bSendHashToEmail.callback = () =>
        {
            // Only emptiness is checked here. Any non-empty text in the hash entry is sent as the
            // mail body.
            if (!string.IsNullOrEmpty(entryHash.Text))
            {
                // A false return from SendEmail is treated as the device being unable to send
                // mail, so the user gets a not-supported alert.
                if (!XamarinUtility.SendEmail("support@vendor.example", "Reset password", string.Empty, entryHash.Text))
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupported);
                }
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNoHash);
            }
        };
        bResetPassword.callback = () =>
        {
            // HexStringToBytes may return null, which the check below treats the same as a wrong
            // length.
            byte[]? resetHash = HexStringToBytes(entryResetText.Text);
            // The code must decode to exactly 16 bytes. Any other length, or a null result, shows
            // the invalid-code error instead of executing the command.
            if ((resetHash != null) && (resetHash.Length == 16))
            {
                ResetPassword?.Execute(new ResetPasswordArgs(resetHash));
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringInvalidCodeForPasswordReset, AGResources.StringError);
            }
        };
    }

    public class ResetPasswordArgs : EventArgs
    {
        public byte[] Hash;
        /// <summary>
        /// Internal, so argument objects are built only inside this assembly. The decoded array is
        /// stored by reference.
        /// </summary>
        internal ResetPasswordArgs(byte[] hash)
        {
            this.Hash = hash;
        }
    }
}
