/*
 * Calls each ManagerUserDialogs wrapper around Acr.UserDialogs, finds the config it opened, checks
 * the settings it passed, answers it, and then checks what reached the caller's callback. Titles
 * differ per test and per case because Open needs exactly one open config of that type to match.
 */
using Acr.UserDialogs;
using MauiLibrary;

namespace BelleVan.Tests.MauiLibrary;

// ManagerUserDialogs' Acr dialogs, answered as a user would through the Acr.UserDialogs stand-in.
public class ManagerUserDialogsTests
{
    /// <summary>
    /// Single throws when no open config of type T matches, and also when more than one does.
    /// </summary>
    private static T Open<T>(Func<T, bool> match) where T : class =>
        UserDialogs.Open.OfType<T>().Single(match);

    [Fact]
    public void Alert_ShowsTitleAndMessage_AndRunsActionOnOk()
    {
        var pressed = false;
        ManagerUserDialogs.UserDialogsInstanceAlert("alert message", "alert-1", () => pressed = true);

        var alert = Open<AlertConfig>(c => c.Title == "alert-1");
        Assert.Equal("alert message", alert.Message);
        UserDialogs.Answer(alert);

        Assert.True(pressed);
        Assert.DoesNotContain(alert, UserDialogs.Open);
    }

    [Theory]
    [InlineData("1234", true, "1234")]
    [InlineData(null, false, "0000")]
    public void Prompt_PassesItsSettings_AndTheAnswerReachesTheCallback(string? typed, bool ok, string text)
    {
        PromptResult? result = null;
        ManagerUserDialogs.GetPromptConfigPassword("prompt-" + ok, "OK", "Cancel", "0000", InputType.Number, 4, r => result = r);

        var prompt = Open<PromptConfig>(c => c.Title == "prompt-" + ok);
        Assert.Equal(("OK", "Cancel", "0000", InputType.Number, 4), (prompt.OkText, prompt.CancelText, prompt.Text, prompt.InputType, prompt.MaxLength));
        UserDialogs.Answer(prompt, typed);

        Assert.NotNull(result);
        Assert.Equal((ok, text), (result!.Ok, result.Text));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Confirm_WithoutMessage_PassesAnEmptyMessage_AndTheChoiceReachesTheCallback(bool ok)
    {
        bool? answer = null;
        ManagerUserDialogs.GetConfirmConfig("confirm-" + ok, "Yes", "No", a => answer = a);

        var confirm = Open<ConfirmConfig>(c => c.Title == "confirm-" + ok);
        // Without a message argument the config carries an empty string, not null.
        Assert.Equal((string.Empty, "Yes", "No"), (confirm.Message, confirm.OkText, confirm.CancelText));
        UserDialogs.Answer(confirm, ok);

        Assert.Equal(ok, answer);
    }

    [Fact]
    public void ActionSheet_RunsThePickedOption_AndAlwaysHasACancelEntry()
    {
        var picked = new List<string>();
        var options = new List<ActionSheetOption>
        {
            new("first", () => picked.Add("first")),
            new("second", () => picked.Add("second")),
        };
        ManagerUserDialogs.GetActionSheet("sheet-1", "pick one", "Cancel", () => picked.Add("cancel"), options);
        var sheet = Open<ActionSheetConfig>(c => c.Title == "sheet-1");
        UserDialogs.Answer(sheet, "second");

        // This overload gets a null cancel text and no cancel action, yet the sheet still has a
        // Cancel entry, and its Text is null.
        ManagerUserDialogs.GetActionSheet("sheet-2", "pick one", null, options);
        var noCancelText = Open<ActionSheetConfig>(c => c.Title == "sheet-2");

        // Only the answered option ran: neither "first" nor the cancel action was called, and
        // opening the second sheet ran nothing.
        Assert.Equal(new[] { "second" }, picked);
        Assert.NotNull(noCancelText.Cancel);
        Assert.Null(noCancelText.Cancel!.Text);
    }
}
