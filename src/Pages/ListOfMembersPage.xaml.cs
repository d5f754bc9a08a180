/*
 * Shows a paged list of members, chosen by an intent and a key, and appends each fetched page to a
 * bindable collection. The load-more command and pull-to-refresh both page through
 * FetchFlowListItems. They share lastItemTicks as the cursor and cts as the current request's
 * token source. MessagingCenter subscriptions keep rows in step when a member is unblocked or
 * changes follow state elsewhere, and CleanUpCode removes them. A fetch with the cursor at zero
 * counts as the first page: it sets the total record count and adds it to the page title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;
using MyToolkit.Command;
using OrbiterApp.Controls;
using OrbiterApp.Models;
using OrbiterApp.Backend;

namespace OrbiterApp.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ListOfMembersPage : SmartContentPage
	{
		/// <summary>
		/// Page size passed to every backend call.
		/// </summary>
		const int MEMBERS_LOAD = 14;

		/// <summary>
		/// Paging cursor: 0 means the first page. After each fetch it holds the server's
		/// LastItemTicks or, if that is absent, a running count of items received.
		/// </summary>
		long lastItemTicks;
		CancellationTokenSource cts;



		/// <summary>
		/// Title as it was first set, kept so the count suffix is always added to the bare title
		/// and never stacks.
		/// </summary>
		string originalTitle;



		public ListOfMembersPage(ListOfMembersIntents intent, object key)
		{
			Intent = intent;
			Key = key;
			// Appends only non-empty pages, so a null or empty result leaves the list as it is.
			FlowListLoadingCmd = new AsyncRelayCommand(async () => {
				List<Member> items = await FetchFlowListItems();
				if (items?.Count > 0)
				{
					Items.AddRange(items);
				}
			});

			BindingContext = this;
			InitializeComponent ();

			// Toggles only rows still shown as blocked, so a repeated message cannot flip a row
			// back.
			MessagingCenter.Subscribe<Member>(this, "MemberUnblocked", member => { 
				var item = Items.FirstOrDefault(m => m.Id == member.Id);
				if ((item != null) && !item.IsUnblocked)
				{
					item.UnblockToggle();
				}
			});

			// The message carries the new follow state, which is passed on instead of blindly
			// toggling.
			MessagingCenter.Subscribe<Member>(this, "MemberFollowUnfollow", member => { 
				var item = Items.FirstOrDefault(m => m.Id == member.Id);
				if (item != null)
				{
					item.FollowingToggle(member.IsFollowing);
				}
			});
		}



		#region BINDABLE PROPERTIES

		public ListOfMembersIntents Intent { get; set; }

		public object Key { get; set; }

		public bool ShowFollowActions
		{
			get
			{
				// Relies on enum order: true for every intent from LikingPost through
				// FollowedByMember inclusive.
				return (Intent >= ListOfMembersIntents.LikingPost) && (Intent <= ListOfMembersIntents.FollowedByMember);
			}
		}

		public bool ShowUnlockActions
		{
			get
			{
				return (Intent >= ListOfMembersIntents.Visitors) && (Intent <= ListOfMembersIntents.AuthorizedViewers);
			}
		}

		public bool ShowUnblockActions
		{
			get
			{
				return (Intent >= ListOfMembersIntents.BlockedMembers) && (Intent <= ListOfMembersIntents.Custom1);
			}
		}



		public ICommand FlowListLoadingCmd { get; private set; }



		public FlowObservableCollection<Member> Items { get; set; } = new FlowObservableCollection<Member>();

		#endregion



		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Only the first Title change is captured. The later count-suffixed assignment in
			// FetchFlowListItems raises this again but finds originalTitle already set.
			if (propertyName == TitleProperty.PropertyName)
			{
				if (originalTitle == null)
				{
					originalTitle = Title;
				}
			}
		}

		protected override void CleanUpCode()
		{
			FlowListLoadingCmd = null;

			MessagingCenter.Unsubscribe<Member>(this, "MemberUnblocked");
			MessagingCenter.Unsubscribe<Member>(this, "MemberFollowUnfollow");

			base.CleanUpCode();
		}

		async void OnMemberTapped(object sender, EventArgs e)
		{
			Member member = (sender as BindableObject).BindingContext as Member;
			await member.UINavigateToProfileAsync(this);
		}

		async void OnFollowToggleTapped(object sender, EventArgs e)
		{
			Member member = (sender as Button).CommandParameter as Member;
			await member.UIFollowingToggleCommitAsync(this);
		}

		async void OnUnlockRevokeTapped(object sender, EventArgs e)
		{
			Member member = (sender as Button).CommandParameter as Member;
			await member.UIUnlockRevokeCommitAsync(this);
		}

		async void OnUnblockTapped(object sender, EventArgs e)
		{
			Member member = (sender as Button).CommandParameter as Member;
			await member.UIUnblockCommitAsync(this);
		}

		async void OnFlowListRefreshing(object sender, EventArgs e)
		{
			// Cancels the request on the current token source, then resets the cursor to 0 so the
			// next fetch is treated as the first page and recomputes the total and the title.
			cts.Cancel();
			lastItemTicks = 0;
			Items.Clear();

			List<Member> items = await FetchFlowListItems();
			if (items?.Count > 0)
			{
				Items.Repopulate(items);
			}
		}

		async Task<List<Member>> FetchFlowListItems()
		{
			MembersView response = null;
			try
			{
				// A fresh source for each fetch lets a refresh cancel the latest request.
				cts = new CancellationTokenSource();
				// Like intents expect an int Key and follow intents a string Key. Any intent
				// without a case leaves response null, so the method returns null.
				switch (Intent)
				{
					case ListOfMembersIntents.LikingPost:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMembersWhoLikePost((int)Key, lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.LikingPhoto:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMembersWhoLikePhoto((int)Key, lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.LikingComment:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMembersWhoLikeComment((int)Key, lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.FollowingMember:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMemberFollowings((string)Key, lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.FollowedByMember:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMemberFollowers((string)Key, lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.Visitors:
						response = await Data.Retrieve<MembersView>(
							api => api.GetVisitors(lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.AuthorizedViewers:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMembersUnlocked(lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
					case ListOfMembersIntents.BlockedMembers:
						response = await Data.Retrieve<MembersView>(
							api => api.GetMembersBlocked(lastItemTicks, MEMBERS_LOAD, cts.Token)
						);
						break;
				}
				await FlowList.HideErrorPanelAsync();
			}
			catch (Exception ex)
			{
				await FlowList.ShowErrorPanelAsync(ex, true);

				// The error panel stays visible, but a cached payload is still used as this page.
				if (ex is CacheFallbackException cacheFallbackEx)
				{
					response = cacheFallbackEx.CachePayload as MembersView;
				}
			}
			FlowList.HideSpinners();

			if (response == null)
			{
				return null;
			}

			if (lastItemTicks == 0)
			{
				FlowList.FlowTotalRecords = response.ItemCount ?? 0;
				Title = $"{originalTitle} ({FlowList.FlowTotalRecords})";
			}
			// Example: cursor 14, the server omits LastItemTicks, and 14 items arrive, so the
			// cursor becomes 28.
			lastItemTicks = response.LastItemTicks ?? (lastItemTicks + response.Items.Count);

			// The "empty" panel appears only when nothing arrived, the cursor is still zero and
			// the list holds no rows.
			if ((response.Items.Count == 0) && (lastItemTicks == 0) && (Items.Count == 0))
			{
				await FlowList.ShowErrorPanelAsync(
					new NoRecordsException("This list is empty", "Looks like there's no one to show in this list", IconResource.Default),
					true
				);
			}

			return response.Items;
		}
	}
}
