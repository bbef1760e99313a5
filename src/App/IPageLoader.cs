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
        IActivityEvents Provider { get; }

        Task<string> ShowMessage(string title, string message, string okButton, string neutralButton, string cancelButton);

        void ShowMessage(string message);

        Task<string> ShowPasswordDialog(string title, string message);

        Task ShowKeyboardEditor();

        Task HideKeyboardEditor();

        Task Animate(PageMode mode, bool skipLoad);

        void Store(string s);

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
        void Image(byte[] image, bool isFront, bool shrink, float alpha);

        void TouchEventHandler(Action selected);

        void Options(IEnumerable<string> options, Action<string> selected);

        void Label(string label);

        void ReplaceLabel(string label);

        void Keyboard();
    }
}
