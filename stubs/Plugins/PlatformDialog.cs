// Stand-in for the native OS dialog, which cannot run here: it prints the message and its buttons and keeps the
// callbacks until the host presses a button.
using System;
using UnityEngine;

public static class PlatformDialog
{
	public enum Type {
		SubmitOnly,
		OKCancel,
	}

	private const string DefaultOk = "OK";
	private const string DefaultCancel = "Cancel";

	private static string m_OkLabel = DefaultOk;
	private static string m_CancelLabel = null;
	private static Type m_Type;
	private static string m_ShownOk;
	private static string m_ShownCancel;
	private static Action m_OnSubmit = null;
	private static Action m_OnCancel = null;

	/// <summary>
	/// A dialog is waiting for a button.
	/// </summary>
	public static bool isOpen { get; private set; }

	/// <summary>
	/// Labels for the next Show; a null one takes the OS default.
	/// </summary>
	public static void SetButtonLabel(string ok, string cancel = null)
	{
		m_OkLabel = ok;
		m_CancelLabel = cancel;
	}

	/// <summary>
	/// Replaces a dialog that is still open.
	/// </summary>
	public static void Show(string message, Type type, Action onSubmit, Action onCancel = null)
	{
		m_Type = type;
		m_OnSubmit = onSubmit;
		m_OnCancel = onCancel;
		m_ShownOk = m_OkLabel ?? DefaultOk;
		m_ShownCancel = m_CancelLabel ?? DefaultCancel;
		isOpen = true;
		if(type == Type.SubmitOnly) {
			Debug.Log("Dialog: " + message + " [" + m_ShownOk + "]");
		} else {
			Debug.Log("Dialog: " + message + " [" + m_ShownOk + "] [" + m_ShownCancel + "]");
		}
	}

	/// <summary>
	/// The host presses OK (true) or Cancel (false); a SubmitOnly dialog has only its OK button.
	/// Calls that button's callback once and closes the dialog.
	/// </summary>
	public static void Press(bool ok)
	{
		if(!isOpen) {
			Debug.Log("Dialog pressed: no dialog open");
			return;
		}
		bool submit = ok || m_Type == Type.SubmitOnly;
		Action callback = submit ? m_OnSubmit : m_OnCancel;
		Debug.Log("Dialog pressed: " + (submit ? m_ShownOk : m_ShownCancel));
		// Closed before the callback, which may open the next dialog.
		isOpen = false;
		m_OnSubmit = null;
		m_OnCancel = null;
		if(callback != null) {
			callback();
		}
	}
}
