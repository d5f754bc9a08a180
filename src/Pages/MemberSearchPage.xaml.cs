/*
 * A modal page lets the user edit the filters of a MemberProfileSearch and shows a live count of
 * matching members. The constructor trims the option lists, binds the page to itself and builds
 * the UI. Each tap handler opens an editor or picker, writes the chosen value back into Profile,
 * reloads the table rows and refreshes the count. Both the count refresh and the Search button
 * turn Profile into a SearchCard through GetSearchCard, which fills any unset range bound from a
 * default SearchCard. On Search, OnDone receives the card and the profile, and then the modal
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    public partial class MemberSearchPage : SmartContentPage
    {
        int _resultsCount;
        /// <summary>
        /// Limits the first count fetch to one time. OnAppearing runs again after returning from a
        /// pushed picker, and those callbacks refresh the count themselves.
        /// </summary>
        private bool hasAppeared = false;

        /// <summary>
        /// Called from OnSearchTap just before the page pops. It may be left unset.
        /// </summary>
        public Action<SearchCard, MemberProfileSearch> OnDone;
        public MemberProfileSearch Profile { get; set; }

        public int ResultsCount
        {
            get { return _resultsCount; }
            // Any assignment shows the results bar, so the bar stays hidden until the first
            // successful count. Both notifications are raised here because IsResultsBarVisible is
            // a plain auto-property that never notifies by itself.
            set 
            { 
                _resultsCount = value;
                IsResultsBarVisible = true;
                OnPropertyChanged(nameof(ResultsCount));
                OnPropertyChanged(nameof(IsResultsBarVisible));
            }
        }

        public bool IsResultsBarVisible { get; set; }

        public MemberSearchPage(MemberProfileSearch memberProfile) : base()
        {
            Profile = memberProfile;

            // Limits the options to keys 1 and 8. GetSearchCard maps these to hasPhotos and
            // imTheirBodyType.
            if (Profile.IsMyTypeFilter)
            {
                Profile.OptionsEnum = new Dictionary<int, string>
                {
                    {1, "With Photos"},
                    {8, "I'm their body type"}
                };
            }

            // Filter out-of-range heights
            var defaults = new SearchCard(true);
            // ToList copies the matching keys before removal, because removing entries from a
            // Dictionary while enumerating it throws. Only keys outside the first and last default
            // heights are removed. For example, if the defaults ran from 60 to 80, keys 59 and 81
            // would go. This runs before InitializeComponent, so the bound picker only sees the
            // trimmed set.
            foreach (var hIdx in Profile.HeightsEnum
                .Where(w => w.Key < defaults.height.First() || w.Key > defaults.height.Last())
                .ToList())
                Profile.HeightsEnum.Remove(hIdx.Key);

            // Set before InitializeComponent so the XAML bindings resolve against this page's
            // properties.
            this.BindingContext = this;

            InitializeComponent();
            
            // Only non-Android platforms keep the toolbar Cancel item.
            if (Device.RuntimePlatform == Device.Android)
                ToolbarItems.Remove(CancelButton);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!hasAppeared)
            {   
                await UpdateCount();
                hasAppeared = true;
            }
        }

        void OnSearchTap(object sender, EventArgs e)
        {
            var searchCard = GetSearchCard();

            OnDone?.Invoke(searchCard, Profile);

            // The pop is not awaited, so OnSearchTap returns before the modal is gone.
            this.Navigation.PopModalAsync();
        }

        void OnCancelTap(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }

        async void OnLocationTap(object sender, EventArgs e)
        {  
            await this.Navigation.PushAsync(new LocationPicker(async (p)=>
            {
                Profile.Placemark = p;

                TableView1.ReloadRows();
                await UpdateCount();
            }, true, true));
        }

        async void OnTextFieldTap(object sender, EventArgs e)
        {
            // The cell's ProfileField attached values name the Profile property to edit.
            // Reflection reads the current value as a string to prefill the editor.
            var cell = sender as SmartCell;
            var propName = ProfileField.GetPropertyToUpdate(cell);
            var val = Profile.GetType().GetProperty(propName).GetValue(Profile)?.ToString();

            await this.Navigation.PushModalAsync(new SmartNavigationPage(
                new EditorPage(ProfileField.GetEditorType(cell))
                {
                    Title = ProfileField.GetTitle(cell) ?? cell.Detail,
                    Text = val,
                    TextMaxLength = ProfileField.GetTextMaxLength(cell),
                    PreventNewLine = ProfileField.GetTextPreventNewLine(cell),
                    NumbersOnly = ProfileField.GetNumbersOnly(cell),
                    EntryPlaceholder = ProfileField.GetPlaceholder(cell) ?? "Enter some text...",
                    Caption = ProfileField.GetCaption(cell),
                    OnDoneAsync = async newText =>
                    {
                        // Numbers-only fields pass the text through ToNullableInt, so numeric
                        // properties get an int? argument rather than a string, which the
                        // reflected setter would reject.
                        var args = ProfileField.GetNumbersOnly(cell)
                            ? new object[] { newText.ToNullableInt() }
                            : new object[] { newText };

                        Profile.GetType().GetProperty(propName).SetMethod.Invoke(Profile, args);

                        TableView1.ReloadRows();
                        await UpdateCount();

                        return true;
                    }
                }), true);
        }

        async void OnSelectFieldTap(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            var isSingleSelect = ProfileField.GetIsSingleSelect(cell);

            // In single-select mode this list holds zero or one key. In multi-select mode a null
            // key array becomes an empty list.
            var selected = new List<int>();
            if(isSingleSelect)
            {
                if (ProfileField.GetSelectedKey(cell) != null)
                    selected.Add(ProfileField.GetSelectedKey(cell).Value);
            }
            else
                selected.AddRange(ProfileField.GetSelectedKeys(cell) ?? new int[] { });

            await this.Navigation.PushAsync(new GenericPicker(
                ProfileField.GetEnumDictionary(cell),
                selected,
                isSingleSelect,
                ProfileField.GetTitle(cell) ?? cell.Detail,
                (k, hasChanged) =>
                {
                    // An empty selection in single-select mode clears the key to null. The
                    // hasChanged flag is not used, so the rows and count refresh even when nothing
                    // changed.
                    if(isSingleSelect)
                        ProfileField.SetSelectedKey(cell, k.Any() ? k.First() : (int?)null);
                    else
                        ProfileField.SetSelectedKeys(cell, k.ToArray());

                    TableView1.ReloadRows();
                    // Unlike the other handlers, this call is not awaited, so the callback returns
                    // before the count arrives.
                    this.UpdateCount();
                }));
        }

        SearchCard GetSearchCard()
        {
            // Supplies the bound for any unset min or max. For example, with AgeMin set and AgeMax
            // null, age becomes {AgeMin, defaults.age.Last()}.
            var defaults = new SearchCard(true);

            // Default vals to defaults min or max
            return new SearchCard
            {
                username = Profile.UserName,
                age = new int[2] {
                    Profile.AgeMin ?? defaults.age.First(),
                    Profile.AgeMax ?? defaults.age.Last()
                },
                height = new int[2] {
                    Profile.MinHeight ?? defaults.height.First(),
                    Profile.MaxHeight ?? defaults.height.Last()
                },
                weight = new int[2] {
                    Profile.WeightMinInPounds ?? defaults.weight.First(),
                    Profile.WeightMaxInPounds ?? defaults.weight.Last()
                },
                bmi = new int[2] {
                    Profile.BmiMin ?? defaults.bmi.First(),
                    Profile.BmiMax ?? defaults.bmi.Last()
                },

                kinkTags10 = Profile.Genders.ToArrayOrNull(),
                kinkTags20 = Profile.InterestedIn.ToArrayOrNull(),
                relationships = Profile.Relationships.ToArrayOrNull(),
                socialTags = Profile.SocialTags.ToArrayOrNull(),
                languages = Profile.Languages.ToArrayOrNull(),
                ethnicities = Profile.Ethnicities.ToArrayOrNull(),
                interests = Profile.LookingFor.ToArrayOrNull(),

                kinkTags100 = Profile.WhatImInto.ToArrayOrNull(),
                kinkTags200 = Profile.CommunityInterests.ToArrayOrNull(),
                kinkTags400 = Profile.SexualInterests.ToArrayOrNull(),
                kinkTags300 = Profile.BodyPartsLiked.ToArrayOrNull(),
                bodyTypes = Profile.BodyTypes.ToArrayOrNull(),
                bodyHair = Profile.BodyHairs.ToArrayOrNull(),
                facialHair = Profile.FacialHairs.ToArrayOrNull(),

                hasPhotos = Profile.Options?.Contains(1) == true,
                hasPrivatePhotos = Profile.Options?.Contains(2) == true,
                isOnline = Profile.Options?.Contains(3) == true,
                isActive = Profile.Options?.Contains(4) == true,
                isNew = Profile.Options?.Contains(5) == true,
                isFollower = Profile.Options?.Contains(6) == true,
                imFollowing = Profile.Options?.Contains(7) == true,
                imTheirBodyType = Profile.Options?.Contains(8) == true,

                location = Profile.Placemark?.LocationLatLng,
            };
        }

        /// <summary>
        /// Sends the current filters to GetMembersFromSearch with both leading arguments set to 0
        /// and keeps only ItemCount. Any exception is swallowed, so on failure ResultsCount and the
        /// bar stay as they were. The token source is never cancelled.
        /// </summary>
        async Task UpdateCount()
        {
            using (var cts = new System.Threading.CancellationTokenSource())
                try
                {
                    var searchCard = GetSearchCard();
                    var membersView = await Data.Retrieve(api => api.GetMembersFromSearch(0, 0, searchCard, cts.Token));
                    // If ItemCount is null, .Value throws, and the empty catch absorbs it.
                    ResultsCount = membersView.ItemCount.Value;
                }
                catch { }
        }
    }
}
