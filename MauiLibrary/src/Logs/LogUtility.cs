/*
 * Builds one-line log entries for UI actions and writes each entry both to a static logging
 * service and to the console. Init stores the service; until it is called, or if it is given null,
 * every logging call does nothing. The main overload picks the info or error level from the
 * comment and its kind, then phrases the line by action type. The two shorter overloads fix the
 * comment to empty at info level, or to an error text at error level.
 */
using System;

namespace MauiLibrary.Logs
{
    public class LogUtility
    {
        static ILoggingService _loggingService;
        public static void Init(ILoggingService loggingService)
        {
            _loggingService = loggingService;
        }

        public static void NavigationLogging(string firstElement, Microsoft.Maui.Controls.NavigableElement secondElement, ChangeUiActionType navigationType, string comment, LogCommentType commentType)
        {
            // Without a service nothing is written, not even to the console.
            if (_loggingService is not null)
            {
                Action<string> loggingfunc;
                // An empty or null comment always logs at info level, whatever commentType says,
                // and adds no suffix to the line.
                if (string.IsNullOrEmpty(comment))
                {
                    loggingfunc = _loggingService.Info;
                }
                else
                {
                    // The leading space separates the comment from the type name: firstElement
                    // "LoginPage", a MainPage element and comment "timeout" give "Push LoginPage
                    // from MainPage timeout".
                    comment = " " + comment;
                    loggingfunc = commentType == LogCommentType.Error ? _loggingService.Error: _loggingService.Info;
                }
                // Each action picks its own wording: "from" for push and open popup, "to" for pop
                // and close popup, "on" for toggles, clicks and entry completion, and "on parent"
                // for clearing a child. secondElement must not be null because its runtime type
                // name is read. A value outside the enum writes nothing.
                switch (navigationType)
                {
                    case ChangeUiActionType.Push:
                    case ChangeUiActionType.OpenPopup:
                        // The same text goes to the service and to the console.
                        loggingfunc($"{navigationType} {firstElement} from {secondElement.GetType().Name}{comment}");
                        Console.WriteLine($"{navigationType} {firstElement} from {secondElement.GetType().Name}{comment}");
                        break;
                    case ChangeUiActionType.Pop:
                    case ChangeUiActionType.ClosePopup:
                        loggingfunc($"{navigationType} {firstElement} to {secondElement.GetType().Name}{comment}");
                        Console.WriteLine($"{navigationType} {firstElement} to {secondElement.GetType().Name}{comment}");
                        break;
                    case ChangeUiActionType.ChangeToggled:
                        loggingfunc($"{navigationType} {firstElement} on {secondElement.GetType().Name}{comment}");
                        Console.WriteLine($"{navigationType} {firstElement} on {secondElement.GetType().Name}{comment}");
                        break;
                    case ChangeUiActionType.ButtonClicked:
                    case ChangeUiActionType.HardwareButtonClicked:
                    case ChangeUiActionType.UI_EntryCompleted:
                        loggingfunc($"{navigationType} {firstElement} on {secondElement.GetType().Name}{comment}");
                        Console.WriteLine($"{navigationType} {firstElement} on {secondElement.GetType().Name}{comment}");
                        break;
                    case ChangeUiActionType.ClearChild:
                        loggingfunc($"{navigationType} {firstElement} on parent {secondElement.GetType().Name}{comment}");
                        Console.WriteLine($"{navigationType} {firstElement} on parent {secondElement.GetType().Name}{comment}");
                        break;
                }
            }
        }

        /// <summary>
        /// Plain entry with an empty comment, so it always logs at info level.
        /// </summary>
        public static void NavigationLogging(string firstElement, Microsoft.Maui.Controls.NavigableElement secondElement, ChangeUiActionType navigationType)
        {
            NavigationLogging(firstElement, secondElement, navigationType, string.Empty, LogCommentType.Info);
        }
        /// <summary>
        /// The error text is logged at error level; an empty error falls back to info level with no
        /// suffix.
        /// </summary>
        public static void NavigationLogging(string firstElement, Microsoft.Maui.Controls.NavigableElement secondElement, ChangeUiActionType navigationType, string error)
        {
            NavigationLogging(firstElement, secondElement, navigationType, error, LogCommentType.Error);
        }
    }
}
