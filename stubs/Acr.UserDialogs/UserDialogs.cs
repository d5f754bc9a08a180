// Stand-in for the Acr.UserDialogs package: shown dialogs are recorded, answers come from a queue the driver fills.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	public enum MaskType { Black, Gradient, Clear, None }

	public interface IProgressDialog : IDisposable { }

	public interface IUserDialogs
	{
		IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
		IDisposable ActionSheet(ActionSheetConfig config);
		IDisposable Alert(string message, string title = null, string okText = null);
		Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
		Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
		Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
		IDisposable Toast(ToastConfig cfg);
	}

	public class UserDialogs : IUserDialogs
	{
		public static IUserDialogs Instance { get; } = new UserDialogs();

		// Driver: every dialog shown, as "{title}: {message}" (action sheets list their options, loading is "Loading: {title}").
		public static readonly List<string> Shown = new List<string>();
		// Driver: the user's answers, taken one per dialog that asks for one.
		public static readonly Queue<string> Answers = new Queue<string>();
		// Driver: every toast shown.
		public static readonly List<ToastConfig> Toasts = new List<ToastConfig>();

		sealed class Dialog : IProgressDialog { public void Dispose() { } }

		static string NextAnswer() => Answers.Count > 0 ? Answers.Dequeue() : null;

		/// <summary>
		/// This stub ignores onCancel, cancelText and maskType, and disposing the returned dialog
		/// does nothing; the package's dialog is hidden when disposed.
		/// </summary>
		public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
		{
			if (show)
				Shown.Add($"Loading: {title}");
			return new Dialog();
		}

		/// <summary>
		/// This stub runs the chosen option's action before returning, where the package shows the
		/// sheet and returns at once; an answer that matches no option runs the cancel action.
		/// </summary>
		public IDisposable ActionSheet(ActionSheetConfig config)
		{
			Shown.Add($"{config.Title}: {string.Join(" | ", config.Options.Select(o => o.Text))}");
			var answer = NextAnswer();
			var chosen = config.Options.FirstOrDefault(o => answer != null && o.Text == answer);
			if (chosen.Text != null)
				chosen.Action?.Invoke();
			else
				config.Cancel?.Action?.Invoke();
			return new Dialog();
		}

		public IDisposable Alert(string message, string title = null, string okText = null)
		{
			Shown.Add($"{title}: {message}");
			return new Dialog();
		}

		public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
		{
			Alert(message, title, okText);
			return Task.CompletedTask;
		}

		public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
		{
			Shown.Add($"{title}: {message}");
			return Task.FromResult(NextAnswer() == (okText ?? "Ok"));
		}

		public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
		{
			Shown.Add($"{config.Title}: {config.Message}");
			var text = NextAnswer();
			return Task.FromResult(new PromptResult(text != null, text));
		}

		public IDisposable Toast(ToastConfig cfg)
		{
			Toasts.Add(cfg);
			return new Dialog();
		}
	}
}
