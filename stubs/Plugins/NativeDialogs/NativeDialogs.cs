// Stand-in for the native alert-box plugin: shows nothing, logs the box and keeps its callback until the host answers.
using System;
using UnityEngine;

public class NativeDialogs
{
    private string[] _buttons;
    private Action<string> _callback;

    public static NativeDialogs Instance { get; } = new NativeDialogs();

    public void ShowMessageBox(string title, string message, string[] buttons, bool cancelable, Action<string> callback)
    {
        Debug.Log("NativeDialogs: [" + title + "] " + message + " buttons: " + string.Join(" | ", buttons));
        _buttons = buttons;
        _callback = callback;
    }

    /// <summary>
    /// For the host: presses the button with this label on the open box. False if no open box has it.
    /// </summary>
    public static bool Answer(string buttonLabel)
    {
        NativeDialogs dialogs = Instance;
        if (dialogs._callback == null || Array.IndexOf(dialogs._buttons, buttonLabel) < 0)
        {
            Debug.Log("NativeDialogs: no open box with the button '" + buttonLabel + "'");
            return false;
        }
        Action<string> callback = dialogs._callback;
        dialogs._callback = null;
        dialogs._buttons = null;
        callback(buttonLabel);
        return true;
    }
}
