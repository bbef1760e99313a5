using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App
{
    /// <summary>
    /// What the page loader, the players and the handlers need of the activity.
    /// </summary>
    internal interface IPageLoader
    {
        IActivityEvents ActivityEvents { get; }

        Task<string> ShowMessage(string title, string message, string okButton, string neutralButton, string cancelButton);

        void ShowMessage(string message);

        Task<string> ShowPasswordDialog(string title, string message);

        Task FadeInAsync();

        Task FadeOutAsync();

        Task OpenPageAsync(PageMode mode, bool skipLoad);

        void SetBusyText(string text);

        void ShowBusy();

        void HideBusy();

        void OpenStorePage();

        string GetAndroidVersionName();
    }

    /// <summary>
    /// The scene steps that ScriptPlayer hands to the activity.
    /// </summary>
    internal interface IActivityEvents
    {
        void ShowImage(byte[] image, bool isFront, bool shrink, float alpha);

        void ShowContinue(Action selected);

        void ShowChoices(IEnumerable<string> options, Action<string> selected);

        void SetSpeaker(string speaker);

        void ShowText(string text);

        void Finish();
    }
}
