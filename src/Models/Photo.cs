/*
 * Holds one photo's metadata as read from JSON, plus the UI actions a page can run on it. Each
 * action takes the calling Page, which it uses for alerts and navigation. Server changes go
 * through Data.Update, and each successful change except a caption edit then sends "MePageUpdated"
 * with the owning Member through MessagingCenter. A negative Id opens the paywall instead of the
 * comments or the viewer. UIShowInViewer may first fetch the correct full-size URL, then opens the
 * photo browser, whose callbacks lead to comments and limit viewing of the other photos in the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using Stormlion.PhotoBrowser;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace OrbiterApp.Models
{
	public class Photo : BasePropertyNotify
	{
		/// <summary>
		/// Indexes in the viewer's photo list that were already allowed, so going back to them
		/// skips the permission check. The list lives on this instance and is never cleared, so it
		/// carries over to later viewer sessions opened from the same Photo.
		/// </summary>
		List<int> PhotoBrowserViewedIndexes = new List<int>();



		public int Id { get; set; }
		public DateTime DatePosted { get; set; }
		public bool IsProfilePhoto { get; set; }



		public string IconUrl { get; set; }
		public string FullSizeUrl { get; set; }
		public int CommentsCount { get; set; }
		public int LikesCount { get; set; }
		public bool LikedByViewer { get; set; }
        /// <summary>
        /// Only Caption raises a change notification, so bound views refresh after an in-place
        /// caption edit; changes to the other properties are not announced.
        /// </summary>
        string _caption;
        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }
		public Member Member { get; set; }
		public bool IsOwner { get; set; }
		public bool IsPublic { get; set; }
		public bool FullSizeQuotaExceeded { get; set; }
		public Guid Guid { get; set; }
		public bool EligibleForReview { get; set; }
		public string RatingText { get; set; }



        /// <summary>
        /// Derived on the client and never serialized: a positive Id gets no transformations, while
        /// an Id of zero or below gets the icon blurred and cropped.
        /// </summary>
        [JsonIgnore]
        public List<ITransformation> IconTransformations
        {
            get
            {
				if (Id > 0)
					return null;
				else
					return new List<ITransformation>
					{
						new BlurredTransformation(10),
						new CropTransformation(1.2, 0, 0)
					};
			}
        }



        /// <summary>
        /// Maps this photo onto a Post for the post views; a set FullSizeQuotaExceeded becomes
        /// QuotaTypes.FullSizePhoto, otherwise QuotaTypes.None.
        /// </summary>
        public Post ToPost()
		{
			return new Post
			{
				DateCreated = DatePosted,
				Member = Member,
				PhotoId = Id,
				CommentsCount = CommentsCount,
				LikesCount = LikesCount,
				PhotoUrl = FullSizeUrl,
				Text = Caption,
				IsLiked = LikedByViewer,
				IsAuthor = IsOwner,
				OverQuota = FullSizeQuotaExceeded ? QuotaTypes.FullSizePhoto : QuotaTypes.None,
				PhotoRatingText = RatingText
			};
		}



		public async Task UINavigateToCommentsAsync(Page page, bool showKeyboard = false, PostDisplayModes postDisplayMode = PostDisplayModes.WithActionButtons, List<Photo> photosContext = null, bool animate = true)
        {
			if (Id < 0)
				await AccountService.PaywallRestriction(page);
			else
				await page.Navigation.PushAsync(new CommentsPage(photoId: Id, showKeyboard: showKeyboard, postDisplayMode: postDisplayMode, photosContext: photosContext) { Title = "Photo" }, animate);
		}



		/// <summary>
		/// Deletes only after the user confirms; the page is popped only when navPop is set and the
		/// delete succeeded, and errors are shown as an alert.
		/// </summary>
		public async Task UIDeleteCommitAsync(Page page, bool navPop = false)
		{
			if (await page.DisplayAlert("Delete Photo", "Are you sure you want to permanently delete this photo?", "Delete", "Cancel"))
			{
                try
                {
                    await Data.Update(api => api.PhotoDelete(Id));
                    MessagingCenter.Send(Member, "MePageUpdated");
                    if (navPop)
                        await page.Navigation.PopAsync();
                }
                catch (Exception exc)
                {
                    await page.DisplayAlert("Oops...", exc.Message, "Dismiss");
                }
            }
		}



		/// <summary>
		/// OnDoneAsync returns true on success; on failure it returns true if the user picks
		/// "Cancel" and false for "Keep Editing".
		/// </summary>
		public async Task UIEditCaptionCommitAsync(Page page, Action callback = null)
		{
			await page.Navigation.PushModalAsync(new SmartNavigationPage(new EditorPage(EditorType.TextEditor)
			{
				Title = "Edit Photo Caption",
				Text = Caption,
				OnDoneAsync = async newText =>
				{
					try
					{
						// Sends a new Photo that carries only the caption; the local Caption
						// changes only after the server accepts it.
						await Data.Update(api => api.EditCaptionOnPhoto(Id, new Photo() { Caption = newText }));
						Caption = newText;
						callback?.Invoke();
						return true;
					}
					catch (Exception exc)
					{
						return await page.DisplayAlert("Oops...", exc.Message, "Cancel", "Keep Editing");
					}
				}
			}), true);
		}



		/// <summary>
		/// Runs with no confirmation; the callback fires before the success alert is shown.
		/// </summary>
		public async Task UISetAsProfile(Page page, Action callback = null)
        {
			try
			{
				await Data.Update(api => api.PhotoSetAsProfile(Id));
				callback?.Invoke();
				await page.DisplayAlert("Success", "This is now your profile photo.", "Dismiss");
				MessagingCenter.Send(Member, "MePageUpdated");
			}
            catch (Exception exc)
            {
                await page.DisplayAlert("Oops...", exc.Message, "Dismiss");
            }
        }



        /// <summary>
        /// Asks for confirmation first, because the change is described to the user as permanent.
        /// </summary>
        public async Task UISetAsPrivate(Page page)
        {
            if (await page.DisplayAlert("Move Photo to Private Folder", "Are you sure you want to make this photo private? This operation is permanent, private photos cannot be made public.", "Make Private", "Cancel"))
            {
                try
                {
                    await Data.Update(api => api.PhotoSetAsPrivate(Id));
                    await page.DisplayAlert("Success", "The photo has been made private. Private photos can only be viewed by members you authorized.", "Dismiss");
                    MessagingCenter.Send(Member, "MePageUpdated");
                }
                catch (Exception exc)
                {
                    await page.DisplayAlert("Oops...", exc.Message, "Dismiss");
                }
            }
        }



		public async Task UIRequestReview(Page page)
        {
			if (await page.DisplayAlert("Request Rating Review", "If you think our Ai-based rating system or human reviewers made a mistake in determining your photo rating or you want to move a photo from your Private folder to Public, you can request a manual review to have the photo rated again. Please keep in mind that each photo can only be reviewed once and the process can take a few hours.", "Request Review", "Cancel"))
			{
                try
                {
                    await Data.Update(api => api.PhotoRequestManualReview(Id));
                    await page.DisplayAlert("Success", "Your photo has been queued for manual review.", "Dismiss");
                    MessagingCenter.Send(Member, "MePageUpdated");
                }
                catch (Exception exc)
                {
                    await page.DisplayAlert("Oops...", exc.Message, "Dismiss");
                }
            }
		}



		public async Task UIShowInViewer(Page page, bool checkQuota = false, List<Photo> photos = null)
        {
			// A non-null photos list turns on multi-photo mode with a grid. parentPage is the page
			// beneath this one, or null at the stack root; it is the target when jumping to
			// comments, so the current page can be popped first.
			var multi = photos is object;
			//if checkQuota = true then this photo comes from a post thus has
			//wrong fullsize URL, therefore need to retrieve the correct fullsize URL from API
			//also quota needs to be checked
			var parentPage = page.Navigation.NavigationStack.Count == 1 ? null : page.Navigation.NavigationStack.ElementAt(page.Navigation.NavigationStack.Count - 2);

			if (Id < 0)
				await AccountService.PaywallRestriction(page);
			else
			{
				// A photo that came from a post carries the wrong full-size URL and must pass the
				// quota check, so it is fetched again from the API; the same happens when no URL
				// is known.
				if (checkQuota || FullSizeUrl is null)
				{
					Photo photo;
					try
					{
						using (UserDialogs.Instance.Loading("", null, null, true))
						{
							var cts = new CancellationTokenSource();
							// Takes the first returned item, or null when Items is null or empty.
							photo = (await Data.Retrieve(api => api.GetPhoto(Id, cts.Token))).Items?.FirstOrDefault();
						}
					}
					catch (Exception exc)
					{
						await page.DisplayAlert("Oops...", exc.Message, "Dismiss");
						return;
					}

					if (photo != null && photo.FullSizeQuotaExceeded)
					{
						await AccountService.PaywallRestriction(page, "Sorry, your daily full-size photos limit has been reached");
						return;
					}
					else
					{
						// With no photo returned, FullSizeUrl becomes null.
						FullSizeUrl = photo?.FullSizeUrl;
					}
				}

				// Default single-photo list, replaced below when a list was passed.
				var browserPhotos = new List<Stormlion.PhotoBrowser.Photo>
				{
					new Stormlion.PhotoBrowser.Photo
					{
						URL = FullSizeUrl,
						Title = Caption.Truncate(250)
					}
				};

				if (multi)
				{
					// Other photos use their full-size URL and fall back to the icon; this photo
					// uses the URL resolved above. Example: for [A (this), B with no FullSizeUrl],
					// B's IconUrl is used.
					browserPhotos = photos.Select(p => new Stormlion.PhotoBrowser.Photo
					{
						URL = p.Id != Id ? p.FullSizeUrl ?? p.IconUrl : FullSizeUrl,
						Title = p.Caption.Truncate(250)
					}).ToList();
				}

				new PhotoBrowser
				{
					// StartIndex is this photo's position, matched by Id; with no match
					// IndexOf(null) gives -1.
					Photos = browserPhotos,
					StartIndex = multi ? photos.IndexOf(photos.FirstOrDefault(p => p.Id == Id)) : 0,
					EnableGrid = multi,
					ActionButtonPressed = index =>
					{
						// In multi mode the browser index maps straight into photos.
						var currentPhoto = multi ? photos[index] : this;
						var actionSheetConfig = new ActionSheetConfig();
						var likesText = currentPhoto.LikesCount > 0 ? $"Likes ({currentPhoto.LikesCount})" : "Likes";
						var commentsText = currentPhoto.CommentsCount > 0 ? $"Comments ({currentPhoto.CommentsCount})" : "Comments";
						actionSheetConfig.Add($"{likesText}, {commentsText} & More", async () =>
						{
							// The browser is closed before navigating, with a 300 ms pause on iOS.
							PhotoBrowser.Close();
							if (Device.RuntimePlatform == Device.iOS)
								await Task.Delay(300);
							// If the comments of this same photo are already open, nothing
							// happens; any other photo's comments page is popped without animation
							// so that the new one replaces it instead of stacking.
							if (page is CommentsPage commentsPage && commentsPage.IsPhoto)
							{
								if (commentsPage.PhotoId == currentPhoto.Id)
									return;
								await page.Navigation.PopAsync(false);
							}
							
							await currentPhoto.UINavigateToCommentsAsync(parentPage ?? page, false, PostDisplayModes.WithActionButtons, photos, false);
						});
						UserDialogs.Instance.ActionSheet(actionSheetConfig.SetCancel());
					},
					DidDisplayPhoto = async index =>
					{
						// Only photos other than the one opened are checked, where IndexOf matches
						// this instance by reference. A photo may be shown if it was seen before,
						// is owned by the viewer, or the server allows "ViewFullsizePhoto".
						if (multi && index != photos.IndexOf(this))
						{
							var currentPhoto = multi ? photos[index] : this;
							var isAllowed = PhotoBrowserViewedIndexes.Contains(index) || currentPhoto.IsOwner;
							try
							{
								// Short-circuits, so the API is called only when not already
								// allowed; errors are swallowed and keep the earlier result.
								isAllowed = isAllowed || await Data.Retrieve(api => api.IsFeatureAllowed("ViewFullsizePhoto"));
							}
							catch
							{ }
							if (isAllowed)
							{
								PhotoBrowserViewedIndexes.Add(index);
							}
							else
							{
								// When denied, the browser closes and the user is offered the
								// premium plans page.
								PhotoBrowser.Close();
								var upgrade = await page.DisplayAlert("Viewing Limit Reached", "Sorry, your daily full-size photos limit has been reached", "Get Premium", "Dismiss");

								if (upgrade)
								{
									await page.Navigation.PushAsync(new PremiumPlansPage());
								}
							}
						}
					}
				}.Show();
			}
		}
	}
}
