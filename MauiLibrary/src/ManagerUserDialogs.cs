/*
 * Parameter and result types for custom dialogs, plus static wrappers that show Acr.UserDialogs
 * alerts, prompts, confirms and action sheets. Each wrapper fills a config object, takes the
 * Android style id from the platform user-dialogs manager, sets the callback and returns the
 * IDisposable handle from UserDialogs.Instance. The password dialog built from DialogPasswordParam
 * and the two-field dialog skip the library config and hand their parameters straight to the
 * platform manager.
 */
using Acr.UserDialogs;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;

namespace MauiLibrary
{
    public class DialogPasswordBase : IDisposable
    {
        /// <summary>
        /// Does nothing here; because it is virtual, derived dialogs can release their own
        /// resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Settings for a dialog with two entry fields, where each field-specific setting comes as a 0
    /// and 1 pair. Max lengths default to 0 and both inputs default to numeric.
    /// </summary>
    public class DialogMultiplyEntryParam
    {
        public string Title = string.Empty;
        public string Message0 = string.Empty;
        public string Message1 = string.Empty;
        public string DividerString = string.Empty;
        public string OkText = string.Empty;
        public string CancelText = string.Empty;
        public int MaxLengthText0 = 0;
        public int MaxLengthText1 = 0;
        public Color ColorText0 = Colors.White;
        public Color ColorText1 = Colors.White;
        public DialogsInputType InputTypeText0 = DialogsInputType.Number;
        public DialogsInputType InputTypeText1 = DialogsInputType.Number;
    }

    public class DialogMultiplyEntryResult
    {
        public DialogMultiplyEntryResult(bool isOk, string? text, int index)
        {
            // A null text is stored as empty, so Text is never null for readers.
            Text = text ?? string.Empty;
            Index = index;
            IsOk = isOk;

        }

        public string Text { get; private set; }

        public int Index { get; private set; }
        public bool IsOk { get; private set; }
    }

    public class DialogPasswordParam
    {
        public string Title = string.Empty;
        public string OkText = string.Empty;
        public string CancelText = string.Empty;
        public string Text = string.Empty;
        /// <summary>
        /// Password entry is limited to 8 characters unless changed, and the dialog starts not
        /// cancelable with the password hidden.
        /// </summary>
        public int MaxLength = 8;
        public bool ShowPassword = false;
        public string ForgotPassword = string.Empty;
        public bool Cancelable = false;
    }

    public class ManagerUserDialogs
    {
        static public IDisposable UserDialogsInstanceAlert(string message)
        {
            // The short overloads chain down with a null title and then a null action, so every
            // alert ends in the three-argument version.
            return UserDialogsInstanceAlert(message, null);
        }

        static public IDisposable UserDialogsInstanceAlert(string message, string? title)
        {
            return UserDialogsInstanceAlert(message, title, null);
        }

        static public IDisposable UserDialogsInstanceAlert(string message, string? title, Action? onAction)
        {
            var cfg = new AlertConfig()
            {
                Title = title,
                Message = message,
            };
            cfg.AndroidStyleId = CrossPlatformWorker.CurrentManagerUserDialogs.AndroidStyleUserDialog();
            cfg.OnAction = onAction;
            return UserDialogs.Instance.Alert(cfg);
        }

        /// <summary>
        /// Input type and maximum length come from the caller, and a null maxLength is passed
        /// through unchanged to the prompt config.
        /// </summary>
        static public IDisposable GetPromptConfigPassword(string title, string? okText, string? cancelText, string text, InputType inputType, int? maxLength, Action<PromptResult>? onAction)
        {
            var cfg = new PromptConfig()
            {
                Title = title,
                Text = text,
                OkText = okText,
                CancelText = cancelText,
                MaxLength = maxLength,
                InputType = inputType,
            };

            cfg.AndroidStyleId = CrossPlatformWorker.CurrentManagerUserDialogs.AndroidStyleUserDialog();
            cfg.OnAction = onAction;
            return UserDialogs.Instance.Prompt(cfg);
        }

        static public IDisposable GetConfirmConfig(string title, string okText, string cancelText, Action<bool>? onAction)
        {
            // Confirms without message text get an empty string rather than null.
            return GetConfirmConfig(title, string.Empty, okText, cancelText, onAction);
        }

        static public IDisposable GetConfirmConfig(string title, string message, string okText, string cancelText, Action<bool>? onAction)
        {
            var cfg = new ConfirmConfig()
            {
                Title = title,
                Message = message,
                OkText = okText,
                CancelText = cancelText
            };

            cfg.AndroidStyleId = CrossPlatformWorker.CurrentManagerUserDialogs.AndroidStyleUserDialog();
            cfg.OnAction = onAction;
            return UserDialogs.Instance.Confirm(cfg);

        }

        static public IDisposable GetActionSheet(string title, string message, string? cancelText, IList<ActionSheetOption> options)
        {
            return GetActionSheet(title, message, cancelText, null, options);
        }

        static public IDisposable GetActionSheet(string title, string message, string? cancelText, Action? actCancel, IList<ActionSheetOption> options)
        {
            var cfg = new ActionSheetConfig()
            {
                Title = title,
                Message = message,
                Options = options,
                Cancel = new ActionSheetOption(cancelText, actCancel),
            };
            cfg.AndroidStyleId = CrossPlatformWorker.CurrentManagerUserDialogs.AndroidStyleUserDialog();
            return UserDialogs.Instance.ActionSheet(cfg);
        }

        /// <summary>
        /// Unlike the other wrappers, this one sets no style id; the platform manager receives the
        /// parameters and callbacks as they are.
        /// </summary>
        static public IDisposable GetPromptConfigPassword(DialogPasswordParam param, Action<bool, string> onOk, Action onForgot, Action<bool> changeShowPassword)
        {
            return CrossPlatformWorker.CurrentManagerUserDialogs.DialogPassword(param, onOk, onForgot, changeShowPassword);
        }

        static public IDisposable GetDialogMultiplyEntry(DialogMultiplyEntryParam param, Action<DialogMultiplyEntryResult> onOk)
        {
            return CrossPlatformWorker.CurrentManagerUserDialogs.DialogMultiplyEntry(param, onOk);
        }

    }
}
