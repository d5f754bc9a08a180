/*
 * Options screen for the people list, shown modally: it keeps the grid size and default view in
 * Configuration and manages the server-side "my type" filter. The Done toolbar item raises
 * GridSizeChanged only if the grid size really changed, saves the picker's view and Configuration,
 * then closes the modal. OnAppearing loads the filter's enabled state once. The switch handler
 * stays inert until that load succeeds. Tapping the filter item merges the saved SearchCard into a
 * MemberProfileSearch and opens MemberSearchPage, whose OnDone writes the new card back and
 * notifies listeners through MyTypeFilterChanged.
 */
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Akavache;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;
using OrbiterApp.Models;
using OrbiterApp.Helpers;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using System.Collections.Generic;

namespace OrbiterApp.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PeopleOptionsPage : ContentPage
	{
		bool hasAppeared;

		/// <summary>
		/// Set only by a real change to GridSize after its first value, and read by Done to decide
		/// whether to raise GridSizeChanged.
		/// </summary>
		bool gridSizeChanged = false;

		int _gridSize;
		public int GridSize
        {
            get => _gridSize;

			set
			{
				if (_gridSize == value)
					return;

				// The first assignment from the initial 0 is the value being loaded, not a user
				// change, so it is not flagged.
				if (_gridSize != 0)
					this.gridSizeChanged = true;

				_gridSize = value;
				this.OnPropertyChanged();

				Configuration.PeopleGridSize = value;
			}
        }

        public event Action<int> GridSizeChanged;


		bool _myTypeFilterEnabled;
		public bool MyTypeFilterEnabled
        {
			get => _myTypeFilterEnabled;
			set
            {
				_myTypeFilterEnabled = value;
				this.OnPropertyChanged();
            }
        }

		public event Action MyTypeFilterChanged;


		public PeopleOptionsPage ()
		{
			// Done raises GridSizeChanged before it calls Configuration.SaveChanges and pops the
			// modal.
			this.ToolbarItems.Add(new ToolbarItem("Done", null, () => {
				if (gridSizeChanged)
					this.GridSizeChanged(this.GridSize);

				Configuration.PeopleDefaultView = DefaultViewPicker.SelectedItem.ToString();
				Configuration.SaveChanges();

				this.Navigation.PopModalAsync();
			}));

			InitializeComponent ();
			this.BindingContext = this;

			this.DefaultViewPicker.SelectedItem = Configuration.PeopleDefaultView;
		}


		protected override async void OnAppearing()
        {
			base.OnAppearing();

			// Loading runs once per page instance; a failed load returns before this flag is set,
			// so the next appearance retries.
			if (this.hasAppeared)
				return;

			using (var cts = new CancellationTokenSource()) {
				try {
					this.MyTypeFilterEnabled = await Data.Retrieve(api => api.GetMyTypeFilterEnabled(cts.Token));

					// The switch becomes usable only after the stored state has been loaded.
					this.MyTypeEnabledSwitch.IsEnabled = true;
				} catch (Exception e) {
					await this.DisplayAlert("Oops...", e.Message, "Dismiss");
					return;
				}
			}

			hasAppeared = true;
		}

		async void OnFilterEnabledChanged(object sender, ToggledEventArgs e)
        {
			// Until OnAppearing has finished loading, toggles are not sent to the server, so
			// setting the loaded state cannot echo back as an update.
			if (!hasAppeared)
				return;

			try {
				await Data.Update(api => api.SetMyTypeFilterEnabled(e.Value));

				// Clears every locally cached response so the people list is fetched again under
				// the new filter setting.
				BlobCache.LocalMachine.InvalidateAll();
				MyTypeFilterChanged?.Invoke();
			} catch (Exception exc) {
				await this.DisplayAlert("Oops...", exc.Message, "Dismiss");
				return;
			}
		}

		async void OnFilterConfigTap(object sender, EventArgs e)
        {
			MemberProfileSearch searchProfile = default(MemberProfileSearch);
			SearchCard searchCard = default(SearchCard);

			using (UserDialogs.Instance.Loading()) {
				using (var cts = new CancellationTokenSource()) {
					try {
						searchProfile = await Data.Retrieve(api => api.GetMemberSearchData(cts.Token));
					} catch (CacheFallbackException cfe) {
						searchProfile = cfe.CachePayload as MemberProfileSearch;
					} catch (Exception exc) {
						await this.DisplayAlert("Oops...", exc.Message, "Dismiss");
						return;
					}
				}

				using (var cts = new CancellationTokenSource()) {
					try {
						searchCard = await Data.Retrieve(api => api.GetMyTypeFilter(cts.Token));
					} catch (Exception exc) {
						await this.DisplayAlert("Oops...", exc.Message, "Dismiss");
						return;
					}
				}

				if (searchCard == null)
					searchCard = new SearchCard();

#region Numeric Ranges
				{
					// Bounds are copied only when narrower than the defaults, so the profile keeps
					// its own limits otherwise. For example, an age minimum of 25 against a
					// default minimum of 18 sets AgeMin to 25, while 18 leaves it unchanged.
					var defaults = new SearchCard(true);

					if (searchCard.age?.Count() == 2) {
						if (searchCard.age[0] > defaults.age[0])
							searchProfile.AgeMin = searchCard.age[0];
						if (searchCard.age[1] < defaults.age[1])
							searchProfile.AgeMax = searchCard.age[1];
					}
					
					if (searchCard.height?.Count() == 2) {
						if (searchCard.height[0] > defaults.height[0])
							searchProfile.MinHeight = searchCard.height[0];
						if (searchCard.height[1] < defaults.height[1])
							searchProfile.MaxHeight = searchCard.height[1];
					}

					// The card holds weights in pounds; the profile holds them in the member's unit.
					if (searchCard.weight?.Count() == 2) {
						// A metric member gets kilograms: a card maximum of 200 lb becomes 200 ×
						// 0.45359237 = 90.72, rounded to 91.
						var perPound = searchProfile.WeightUnit == "lb" ? 1 : 0.45359237;
						if (searchCard.weight[0] > defaults.weight[0])
							searchProfile.WeightMin = (int)Math.Round(searchCard.weight[0] * perPound);
						if (searchCard.weight[1] < defaults.weight[1])
							searchProfile.WeightMax = (int)Math.Round(searchCard.weight[1] * perPound);
					}

					if (searchCard.bmi?.Count() == 2) {
						if (searchCard.bmi[0] > defaults.bmi[0])
							searchProfile.BmiMin = searchCard.bmi[0];
						if (searchCard.bmi[1] < defaults.bmi[1])
							searchProfile.BmiMax = searchCard.bmi[1];
					}
				}
#endregion

				searchProfile.SocialTags = searchCard.socialTags;
				searchProfile.WhatImInto = searchCard.kinkTags100;
				searchProfile.Genders = searchCard.kinkTags10;
				searchProfile.InterestedIn = searchCard.kinkTags20;
				searchProfile.Relationships = searchCard.relationships;
				searchProfile.LookingFor = searchCard.interests;
				searchProfile.BodyTypes = searchCard.bodyTypes;
				searchProfile.CommunityInterests = searchCard.kinkTags200;
				searchProfile.SexualInterests = searchCard.kinkTags400;
				searchProfile.Languages = searchCard.languages;
				searchProfile.Ethnicities = searchCard.ethnicities;

				// Each boolean on the card becomes a numeric option code in the profile's Options
				// array.
				var options = new List<int>();
				if (searchCard.hasPhotos) options.Add(1);
				if (searchCard.imTheirBodyType) options.Add(8);
				searchProfile.Options = options.ToArray();
			}

			// Marks the search page as editing the stored filter rather than running an ordinary
			// search.
			searchProfile.IsMyTypeFilter = true;

			await this.Navigation.PushModalAsync(new SmartNavigationPage(new MemberSearchPage(searchProfile) {
				Title = "Filter Configuration",
				OnDone = async (newSearchCard, profile) => {
					try {
						// Only after the new card is saved is the filter switched on, the cache
						// cleared and listeners told. A failure leaves all three untouched.
						await Data.Update(api => api.SetMyTypeFilter(newSearchCard));
						this.MyTypeEnabledSwitch.On = true;
						BlobCache.LocalMachine.InvalidateAll();
						MyTypeFilterChanged?.Invoke();
					} catch (Exception exc) {
						await this.DisplayAlert("Oops...", exc.Message, "Dismiss");
						return;
					}
				}
			}));
		}

		async void OnFilterTips(object sender, EventArgs e)
        {
			// A help page in a web view, pushed on the current navigation stack instead of
			// modally.
			var page = new ContentPage {
				Title = "Filter Overview",
				Content = new WebView {
					Source = "https://support.example/servicedesk/customer/portal/4/topic/31643be6-a388-431b-babf-5b0878975193/article/10485785"
				}
			};

			await this.Navigation.PushAsync(page);
		}
	}
}
