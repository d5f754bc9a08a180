using System;
using System.Linq;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Host;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace OrbiterApp.Tests
{
	public class PeopleTests : AppTest
	{
		static void SignedIn(string user = "vega", string password = "Lyra#2026")
		{
			StartApp();
			SignIn("Stargazers", user, password);
			WaitFor(() => Shown is WhatsNewPage, "the what's new page");
			Tap(Find<FFImageLoading.Svg.Forms.SvgCachedImage>(i => i.GestureRecognizers.Any()));
			WaitFor(() => Shown is NewsfeedPage, "the feeds tab");
		}

		static void OpenTab(string title) => OnMain(() =>
		{
			var tabs = (Xamarin.Forms.TabbedPage)Phone.App.MainPage;
			tabs.CurrentPage = tabs.Children.First(c => c.Title == title);
		});

		static void Section(string name) => Tap((View)Find<Label>(l => l.StyleId == name && l.Parent is StackLayout s && s.GestureRecognizers.Any()).Parent);

		/// <summary>The user names of the member tiles or rows on screen.</summary>
		static string[] Listed() => FindAll<Label>(l => l.BindingContext is Member m && l.Text == m.UserName)
			.Select(l => l.Text).Distinct().OrderBy(n => n).ToArray();

		static void WaitForListed(params string[] names)
		{
			try { WaitFor(() => Listed().SequenceEqual(names.OrderBy(n => n)), "the members " + string.Join(", ", names)); }
			catch (Exception e) { throw new Exception(e.Message + "; listed: " + string.Join(", ", Listed()) + "; title: " + OnMain(() => Shown.Title)); }
		}

		/// <summary>The user puts the finger in a field (a focus the platform reports).</summary>
		static void Focus(VisualElement view) => OnMain(() =>
		{
			view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
			view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
		});

		/// <summary>A tap on the row of a list or table on screen.</summary>
		static void TapRow(Func<Cell, bool> fits) => OnMain(() =>
		{
			foreach (var element in Phone.Descendants(Shown).ToList())
				if (element is TableView table && table.Root.SelectMany(s => s).FirstOrDefault(fits) is Cell tableCell)
				{
					((ITableViewController)table).Model.RowSelected(tableCell);
					return;
				}
				else if (element is ListView list && !(list is DLToolkit.Forms.Controls.FlowListView))
				{
					var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
					for (var i = 0; i < cells.Count; i++)
						if (fits(cells[i]))
						{
							list.NotifyRowTapped(i, cells[i]);
							return;
						}
				}
			throw new InvalidOperationException("No such row on " + Shown);
		});

		static void Search(string text)
		{
			Type("SearchBar1", text);
			OnMain(() => ((ISearchBarController)Shown.FindByName<SearchBar>("SearchBar1")).OnSearchButtonPressed());
		}

		[Fact]
		public void PeopleListsOnlineAndNearbyByTheStoredLocationOrAPickedPlace()
		{
			SignedIn();
			OpenTab("People");
			WaitFor(() => Shown is PeoplePage && Shown.Title == "People (2)", "the online count");
			WaitForListed("cassie", "orion");

			Section("Nearby");
			WaitForListed("orion");
			Focus(Find<SearchBar>());
			WaitFor(() => Shown is LocationPicker, "the location picker");
			Search("Paris");
			WaitFor(() => FindAll<TextCell>(t => t.Text == "Paris, Île-de-France, France").Any(), "the place");
			TapRow(c => (c as TextCell)?.Text == "Paris, Île-de-France, France");
			WaitFor(() => Shown is PeoplePage, "the people page");
			WaitForListed("cassie");

			Focus(Find<SearchBar>());
			WaitForListed("orion");
			Assert.Equal("People (1)", OnMain(() => Shown.Title));
		}
	}
}
