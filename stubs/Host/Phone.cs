// Stand-in for the phone: it does what the app's platform project does. It sets up Xamarin.Forms,
// creates the App, sends it start, sleep and resume, shows its pages (they appear and disappear
// as the shown page changes, list rows appear a screenful at a time) and answers dialogs from
// the user's queued answers (Acr.UserDialogs.UserDialogs.Answers).
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
	public static class Phone
	{
		/// <summary>How many list rows one screen shows.</summary>
		public const int ScreenRows = 8;

		public static MainThread MainThread { get; private set; }
		public static OrbiterApp.App App { get; private set; }
		public static ThemingProvider Theming { get; } = new ThemingProvider();
		public static KeyboardProvider Keyboard { get; } = new KeyboardProvider();

		/// <summary>The page on the screen; PageShown is raised with it each time it changes.</summary>
		public static Page ShownPage { get; private set; }
		public static event Action<Page> PageShown;

		static List<Page> shownChain = new List<Page>();
		static readonly Dictionary<ListView, (int Rows, Dictionary<object, Cell> Appeared)> lists = new Dictionary<ListView, (int, Dictionary<object, Cell>)>();

		/// <summary>Starts the app as a phone does: the platform first, then App and its start.</summary>
		public static OrbiterApp.App Start()
		{
			if (MainThread == null)
			{
				Device.Info = new PhoneDeviceInfo();
				Device.SetIdiom(TargetIdiom.Phone);
				DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
				DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer());
				DependencyService.RegisterSingleton<OrbiterApp.Interfaces.IThemingProvider>(Theming);
				DependencyService.RegisterSingleton<OrbiterApp.Interfaces.IKeyboardProvider>(Keyboard);
				MessagingCenter.Subscribe<Page, AlertArguments>(Theming, Page.AlertSignalName, OnAlert);
				MessagingCenter.Subscribe<Page, ActionSheetArguments>(Theming, Page.ActionSheetSignalName, OnActionSheet);
				MessagingCenter.Subscribe<Page, PromptArguments>(Theming, Page.PromptSignalName, OnPrompt);
			}
			else
				End();
			MainThread = new MainThread();
			MainThread.AfterWork += Refresh;
			Device.PlatformServices = new PlatformServices(MainThread);
			return MainThread.Invoke(() =>
			{
				shownChain = new List<Page>();
				ShownPage = null;
				lists.Clear();
				App = new OrbiterApp.App();
				App.SendStart();
				Refresh();
				return App;
			});
		}

		/// <summary>Ends the running app, as its process ends (and before the phone starts it anew): nothing more of it runs.</summary>
		public static void End()
		{
			if (App == null)
				return;
			MainThread.Invoke(() => App?.SignalrClient?.Abort());
			MainThread.Stop();
			App = null;
		}

		public static void Sleep() => MainThread.Invoke(() => App.SendSleep());

		public static void Resume() => MainThread.Invoke(() => App.SendResume());

		/// <summary>Shows the next screenful of a list's rows, as a swipe up does.</summary>
		public static void ScrollDown(ListView list) => MainThread.Invoke(() =>
		{
			if (lists.TryGetValue(list, out var state))
				lists[list] = (state.Rows + ScreenRows, state.Appeared);
			Refresh();
		});

		/// <summary>The element and everything on screen inside it, the headers, footers and rows of its lists included.</summary>
		public static IEnumerable<Element> Descendants(Element element)
		{
			yield return element;
			var children = ((IElementController)element).LogicalChildren.AsEnumerable();
			if (element is ListView list && lists.TryGetValue(list, out var state))
				children = children.Concat(state.Appeared.Values);
			if (element is ListView headed)
				children = new[] { headed.HeaderElement, headed.FooterElement }.OfType<Element>().Concat(children);
			if (element is Page page && NavigationPage.GetTitleView(page) is View titleView)
				children = children.Append(titleView);
			if (element is TableView table)
				children = children.Concat(table.Root.SelectMany(section => section));
			foreach (var child in children.Distinct().ToList())
				foreach (var descendant in Descendants(child))
					yield return descendant;
		}

		static void Refresh()
		{
			if (App?.MainPage == null)
				return;
			var chain = new List<Page>();
			for (Page page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
				chain.Add(page);

			// Each page on screen, or in a navigation stack under it, has a renderer on a phone.
			foreach (var page in chain.Concat(chain.SelectMany(p => p.Navigation.NavigationStack)))
				((IVisualElementController)page).IsPlatformEnabled = true;
			foreach (var gone in shownChain.Except(chain).Reverse().ToList())
				gone.SendDisappearing();
			var previous = shownChain;
			shownChain = chain;
			var changed = ShownPage != chain.Last();
			ShownPage = chain.Last();
			// A page's first frame realises its rows, before any answer to a call its Appearing makes
			// (the in-process server can answer before that call's await).
			ShowRows();
			foreach (var shown in chain.Except(previous).ToList())
				shown.SendAppearing();

			if (changed)
				PageShown?.Invoke(ShownPage);
			ShowRows();
		}

		/// <summary>
		/// The rows of the shown page's lists appear a screenful at a time, as a list renderer realises
		/// them: a row's cell is made when its item comes on screen, and kept while it stays there (a
		/// recycling list's TemplatedItems makes a new cell at each read).
		/// </summary>
		static void ShowRows()
		{
			foreach (var list in Descendants(ShownPage).OfType<ListView>().ToList())
			{
				if (!lists.TryGetValue(list, out var state))
					lists[list] = state = (ScreenRows, new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance));
				var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
				var rows = (items.ListProxy?.Cast<object>() ?? Enumerable.Empty<object>()).Take(state.Rows).Select((item, i) => item ?? i).ToList();
				foreach (var gone in state.Appeared.Keys.Except(rows, ReferenceEqualityComparer.Instance).ToList())
					state.Appeared.Remove(gone);
				for (var i = 0; i < rows.Count; i++)
					if (!state.Appeared.ContainsKey(rows[i]))
						list.SendCellAppearing(state.Appeared[rows[i]] = items[i]);
			}
		}

		static string NextAnswer() => UserDialogs.Answers.Count > 0 ? UserDialogs.Answers.Dequeue() : null;

		static void OnAlert(Page page, AlertArguments args)
		{
			UserDialogs.Shown.Add($"{args.Title}: {args.Message}");
			args.SetResult(args.Accept != null && NextAnswer() == args.Accept);
		}

		static void OnActionSheet(Page page, ActionSheetArguments args)
		{
			UserDialogs.Shown.Add($"{args.Title}: {string.Join(" | ", args.Buttons)}");
			var answer = NextAnswer();
			args.SetResult(args.Buttons.Contains(answer) || answer == args.Destruction ? answer : args.Cancel);
		}

		static void OnPrompt(Page page, PromptArguments args)
		{
			UserDialogs.Shown.Add($"{args.Title}: {args.Message}");
			args.SetResult(NextAnswer());
		}
	}
}
