/*
 * Logging contract with Info, Error, Fatal, Debug, Trace and Warn levels, each taking either a
 * plain message or a format with arguments. Error and Fatal also accept an exception. The two
 * enums name the UI actions and comment kinds that LogUtility formats.
 */
using System;

namespace MauiLibrary.Logs
{
    public interface ILoggingService
    {
        void Info(string message);

        void Info(string format, params object[] args);

        void Error(string message);

        void Error(string format, params object[] args);

        void Error(Exception e, string message);

        void Error(Exception e, string format, params object[] args);

        void Fatal(string message);

        void Fatal(string format, params object[] args);

        void Fatal(Exception e, string message);

        void Fatal(Exception e, string format, params object[] args);

        void Debug(string message);

        void Debug(string format, params object[] args);

        void Trace(string message);

        void Trace(string format, params object[] args);

        void Warn(string message);

        void Warn(string format, params object[] args);
    }

    public enum ChangeUiActionType
    {
        Push, Pop, OpenPopup, ClosePopup, ChangeToggled, ButtonClicked, HardwareButtonClicked, ClearChild, UI_EntryCompleted
    }

    /// <summary>
    /// Only Error selects the error level in LogUtility; every other kind logs at info level.
    /// </summary>
    public enum LogCommentType
    {
        Error, Info, ConnectedBle
    }
}
