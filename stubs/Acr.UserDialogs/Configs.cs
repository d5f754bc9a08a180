// Stand-in for the Acr.UserDialogs package: the configurations and results of its dialogs and toasts.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Acr.UserDialogs
{
	public class ActionSheetConfig
	{
		public static bool DefaultUseBottomSheet { get; set; }

		internal readonly List<(string Text, Action Action)> Options = new List<(string Text, Action Action)>();
		internal (string Text, Action Action)? Cancel;

		public string Title { get; set; }
		public string Message { get; set; }

		/// <summary>
		/// This stub drops the icon argument; the package's ActionSheetConfig keeps it with the
		/// option.
		/// </summary>
		public ActionSheetConfig Add(string text, Action action = null, string icon = null)
		{
			Options.Add((text, action));
			return this;
		}

		public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null)
		{
			Cancel = (text ?? "Cancel", action);
			return this;
		}
	}

	/// <summary>
	/// Only Bottom exists in this stub; the package's enum also has Top.
	/// </summary>
	public enum ToastPosition { Bottom }

	public class ToastConfig
	{
		public ToastConfig(string message) => Message = message;

		// Driver: the text the toast shows.
		public string Message { get; }
		public ToastPosition Position { get; set; } = ToastPosition.Bottom;
		public Color? BackgroundColor { get; set; }
		public Color? MessageTextColor { get; set; }
		public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
		public string Icon { get; set; }
		public ToastAction Action { get; set; }
	}

	public class ToastAction
	{
		public string Text { get; set; }
		// Driver: the colour set by SetTextColor.
		public Color? TextColor { get; set; }
		public Action Action { get; set; }

		public ToastAction SetText(string text) { Text = text; return this; }
		public ToastAction SetTextColor(Color color) { TextColor = color; return this; }
		public ToastAction SetAction(Action action) { Action = action; return this; }
	}

	public class PromptConfig
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public string Placeholder { get; set; }
		public string CancelText { get; set; }
		public string OkText { get; set; }
	}

	public class PromptResult
	{
		internal PromptResult(bool ok, string text) { Ok = ok; Text = text; }

		public bool Ok { get; }
		public string Text { get; }
	}
}
