/*
 * Runs a subscription upgrade page. On its first appearance it connects to the platform store and
 * finishes any purchase whose receipt is held in secure storage under a per-community key. With no
 * such receipt, it loads the member account and, for members who are not premium, the community's
 * subscription products, with each one's savings against the priciest monthly plan. Tapping a
 * product buys it (or, on iOS with no parameter, restores the latest purchase) and reports it to
 * the backend. Both paths end in PlanActivated, and every handler disconnects from the store in
 * its finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using OrbiterApp.Controls;

namespace OrbiterApp.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PremiumPlansPage : SmartContentPage {

		MemberAccount _member;
		bool _isLoading;
		bool _noPlans;
		/// <summary>
		/// Set only when two or more products load, and used as the divisor for each item's savings
		/// fraction.
		/// </summary>
		decimal HighestMonthlyPrice;
		/// <summary>
		/// Cancelled and replaced at each load; its token is passed to the member account request.
		/// </summary>
		CancellationTokenSource cts;
		/// <summary>
		/// Makes the store work run once per page instance, so coming back to the page does not
		/// reload plans or retry a pending receipt.
		/// </summary>
		bool hasAppeared;

		AccountService AccountService => (Application.Current as App).AccountService;
		public ObservableCollection<FeatureCard> FeatureCards { get; set; }
		public ObservableCollection<ProductItem> Items { get; set; } = new ObservableCollection<ProductItem>();
		/// <summary>
		/// The community name in the key keeps pending receipts apart per community. On Android the
		/// value is a JSON GoogleSubscription; on iOS it is read as a raw purchase token.
		/// </summary>
		string PendingSubscriptionKey => "PendingSubscriptionKey-" + AccountService.Current.CommunityName;

		public MemberAccount Member {
			get => _member;
			set {
				_member = value;
				OnPropertyChanged(nameof(Member));
			}
		}

		public bool IsLoading {
			get => _isLoading;
			set {
				_isLoading = value;
				OnPropertyChanged(nameof(IsLoading));
			}
		}

		public bool NoPlans {
			get => _noPlans;
			set {
				_noPlans = value;
				OnPropertyChanged(nameof(NoPlans));
			}
		}

		public string PlanName { get; set; }
		/// <summary>
		/// Reads PlanName directly, so it relies on the constructor having set a non-null plan
		/// name.
		/// </summary>
		public string PlanNameUppercase => PlanName.ToUpper();
		public string CurrencyInfo { get; set; }

		public PremiumPlansPage() : base() {
			// Set before InitializeComponent and BindingContext so the first binding pass already
			// sees the community's plan name.
			this.PlanName = this.AccountService.CurrentCommunity.PremiumPlan;
			var colors = new List<Color> { Color.FromHex("#333333"), Color.FromHex("#444444") };
			// Cards alternate between the two background colours, starting with the first.
			this.FeatureCards = new ObservableCollection<FeatureCard> {
				new FeatureCard { Title = "Enjoy all the perks!", Text = "Swipe left to learn more about all the features you can unlock", Icon = "ico64-crown", BackgroundColor = colors[0] },
				new FeatureCard { Title = "More and Better Photos", Text = "View unlimited full-size photos", Icon = "ico64-polaroid-portrait", BackgroundColor = colors[1] },
				new FeatureCard { Title = "No Ads", Text = "Get rid of all ads", Icon = "ico64-sunglasses", BackgroundColor = colors[0] },
				new FeatureCard { Title = "Better Newsfeeds", Text = "See unlimited full-size photos in your newsfeeds", Icon = "ico64-restaurant-menu", BackgroundColor = colors[1] },
				new FeatureCard { Title = "More Messages and Posts", Text = "Send unlimited messages, make unlimited wall posts", Icon = "ico64-send-message", BackgroundColor = colors[0] },
				new FeatureCard { Title = "More Album Photos", Text = "View unlimited photos in albums and lists", Icon = "ico64-grid", BackgroundColor = colors[1] },
				new FeatureCard { Title = "More Private Photo Albums", Text = "Request unlimited private photo album unlocks", Icon = "ico64-unlocked", BackgroundColor = colors[0] },
				new FeatureCard { Title = "More Photo Uploads", Text = "Upload 5x more photos", Icon = "ico64-add", BackgroundColor = colors[1] },
				new FeatureCard { Title = "More Visitors", Text = "See everyone who’s viewed your profile", Icon = "ico64-multiple", BackgroundColor = colors[0] },
				new FeatureCard { Title = "Anonymous Browsing", Text = "Don't leave a trace as you view profiles", Icon = "ico64-incognito", BackgroundColor = colors[1] },
			};
			this.InitializeComponent();
			// The page is its own binding source, which is why the setters above raise
			// OnPropertyChanged.
			this.BindingContext = this;
		}

		protected override async void OnAppearing() {
			base.OnAppearing();
			if(this.hasAppeared) {
				return;
			}
			this.hasAppeared = true;
			var billing = CrossInAppBilling.Current;

			// try a pending payment first
			cts?.Cancel();
			cts = new CancellationTokenSource();
			try {
				var connected = await billing.ConnectAsync(true);
				if(!connected) {
					await this.DisplayAlert("Oops...", "Can't connect to the store.", "Dismiss");
					return;
				}

				if(Device.RuntimePlatform == Device.Android) {
					// first look for a pending subscription
					var pending = await SecureStorage.GetAsync(this.PendingSubscriptionKey);
					// A stored receipt takes priority over loading plans.
					if(pending != null) {
						bool purchaseProcessed = true;
						var receipt = JsonConvert.DeserializeObject<GoogleSubscription>(pending);
						var pendingPurchase = default(InAppBillingPurchase);
						using(UserDialogs.Instance.Loading("Activating purchase...")) {
							// The flag means the receipt was saved while the payment was pending.
							// The store is asked again for a subscription matching both order id
							// and product id, and only the Purchased state lets it through.
							// Otherwise the receipt stays stored for a later visit.
							if(receipt.internalPaymentPending) {
								purchaseProcessed = false;
								var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
								pendingPurchase = purchases.FirstOrDefault(p => p.Id == receipt.orderId && p.ProductId == receipt.productId);
								if(pendingPurchase?.State == PurchaseState.Purchased) {
									purchaseProcessed = true;
								}
							}

							// purchase is good so vend it
							if(purchaseProcessed) {
								// Backend first, then acknowledge, then remove. If either call
								// throws, the receipt stays stored and the next appearance retries
								// it.
								await Data.Update(api => api.ProcessPlayStorePurchase(receipt));
								await billing.AcknowledgePurchaseAsync(receipt.purchaseToken);
								SecureStorage.Remove(this.PendingSubscriptionKey);
							}
						}

						// Payment is still pending
						if(pendingPurchase?.State == PurchaseState.PaymentPending) {
							await this.DisplayAlert("Payment Pending", "Your payment is still pending. Come back to this page when your payment has completed and your account will be upgraded.", "Dismiss");
						}
						if(purchaseProcessed) {
							// success
							await this.PlanActivated();
						}
						// Returns whether or not the payment went through, so no plans are loaded
						// while a receipt is stored.
						return;
					}
				}
				else if(Device.RuntimePlatform == Device.iOS) {
					var purchaseToken = await SecureStorage.GetAsync(this.PendingSubscriptionKey);
					if(purchaseToken != null) {
						using(UserDialogs.Instance.Loading("Activating purchase...")) {
							// The stored token is wrapped in a new purchase object, because it is
							// the only field this call is given here.
							await Data.Update(api => api.ProcessApplePurchase(new InAppBillingPurchase { PurchaseToken = purchaseToken }));
							SecureStorage.Remove(this.PendingSubscriptionKey);
						}

						await this.PlanActivated();
						return;
					}
				}
				// ah there is no outstanding subscription so get member then available plans
				var member = await Data.Retrieve(api => api.GetMemberAccount(true, this.cts.Token));
				this.Member = member;

				// if user is already premium, don't load plans i.e. this is a max plan
				if(!this.Member.IsPremium) {
					// get the local product items
					var productsIds = this.AccountService.CurrentCommunity.InAppProductIds.ToArray();

					// Only Android product ids are lowercased before the store query; iOS ids are
					// passed as configured.
					if(Device.RuntimePlatform == Device.Android) {
						productsIds = productsIds.Select(s => s.ToLowerInvariant()).ToArray();
					}

					var products = await billing.GetProductInfoAsync(ItemType.Subscription, productsIds);
					foreach(var product in products) {
						if(Device.RuntimePlatform == Device.Android) {
							// Keeps the text before the first " (". A name without it makes
							// IndexOf return -1 and Remove throw, which the general catch shows as
							// an alert.
							product.Name = product.Name.Remove(product.Name.IndexOf(" (", StringComparison.Ordinal));
						}
						this.Items.Add(new ProductItem { BillingProduct = product });

						// The currency note comes from the first product only.
						if (this.CurrencyInfo == null) {
							this.CurrencyInfo = "Prices in " + product.CurrencyCode + ". ";
							this.OnPropertyChanged(nameof(this.CurrencyInfo));
						}
					}

					// Savings need at least two items; a single item keeps its default
					// SavingsPercent. Example: monthly prices 10 and 7.5 give 0 and (10 - 7.5) /
					// 10 = 0.25.
					if (this.Items.Count() > 1) {
						this.HighestMonthlyPrice = this.Items.Max(i => i.MonthlyPrice);
						foreach(var item in this.Items) {
							item.SavingsPercent = (this.HighestMonthlyPrice - item.MonthlyPrice) / this.HighestMonthlyPrice;
						}
					}

					// Once set to true, NoPlans stays true.
					this.NoPlans = this.NoPlans || !this.Items.Any();
				}
			}
			catch(InAppBillingPurchaseException billingException) {
				await this.DisplayAlert("Oops...", billingException.Message, "Dismiss");
			}
			catch(Exception ex) {
				await this.DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
			finally {
				this.IsLoading = false;
				await billing.DisconnectAsync();
			}
		}

		async void OnProductTap(object sender, EventArgs args) {
			var targs = args as TappedEventArgs;
			// A tap with no parameter is treated as restore purchases.
			var isRestorePurchases = targs.Parameter == null;
			var billing = CrossInAppBilling.Current;
			try {
				var connected = await billing.ConnectAsync(true);
				if(!connected) {
					await this.DisplayAlert("Oops...", "Can't connect to the store.", "Dismiss");
					return;
				}

				var payload = new PurchasePayload {
					MemberId = this.Member.Id,
				};

				// Only iOS purchases pass a verifier from the DependencyService; Android passes
				// null.
				var verifier = Device.RuntimePlatform == Device.iOS ? DependencyService.Get<IInAppBillingVerifyPurchase>() : null;

				using(UserDialogs.Instance.Loading("Processing...")) {
					// if iOS restore is a diffrent process
					InAppBillingPurchase purchase;
					if(isRestorePurchases && Device.RuntimePlatform == Device.iOS) {
						var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
						// Restore takes the subscription with the latest transaction date, or null
						// when there are none.
						purchase = purchases?.OrderByDescending(p => p.TransactionDateUtc).FirstOrDefault();
					}
					else {
						purchase = await billing.PurchaseAsync(targs.Parameter as string, ItemType.Subscription, verifier);
					}

					if(purchase == null) {
						throw new Exception("There is no purchase to process.");
					}

					// Confirm that the purchase is pending
					if(purchase.State == PurchaseState.PaymentPending && Device.RuntimePlatform == Device.Android) {
						var receipt = new GoogleSubscription {
							productId = purchase.ProductId,
							orderId = purchase.Id,
							purchaseToken = purchase.PurchaseToken,
							internalPaymentPending = true
						};
						await SecureStorage.SetAsync(this.PendingSubscriptionKey, JsonConvert.SerializeObject(receipt));
						await this.DisplayAlert("Payment Pending", "Your payment is pending. Come back to this page when your payment has completed and your account will be upgraded.", "Dismiss");
						await this.Navigation.PopAsync();
						return;
					}

					// Purchased, we can now consume the item or give entitlement
					if(purchase.State != PurchaseState.Purchased) {
						throw new InAppBillingPurchaseException(PurchaseError.GeneralError, $"Unexpected purchase state: {purchase.State}");
					}

					await Task.Delay(2000);

					switch(Device.RuntimePlatform) {
						case Device.Android:
							var receipt = new GoogleSubscription {
								productId = purchase.ProductId,
								orderId = purchase.Id,
								purchaseToken = purchase.PurchaseToken
							};
							// The receipt is saved before the backend call. If processing or
							// acknowledging throws, the next appearance finds it without the
							// pending flag and processes it directly.
							await SecureStorage.SetAsync(this.PendingSubscriptionKey, JsonConvert.SerializeObject(receipt));
							await Data.Update(api => api.ProcessPlayStorePurchase(receipt));
							await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
							SecureStorage.Remove(this.PendingSubscriptionKey);
							break;
						case Device.iOS:
							// The iOS path takes its token from secure storage, not from the
							// purchase just made. When none is stored, it shows an alert and
							// returns without activating or leaving the page.
							var purchaseToken = await SecureStorage.GetAsync(this.PendingSubscriptionKey);
							if(purchaseToken != null) {
								await Data.Update(api => api.ProcessApplePurchase(new InAppBillingPurchase { PurchaseToken = purchaseToken }));
								SecureStorage.Remove(this.PendingSubscriptionKey);
							}
							else {
								this.DisplayAlert("Oops...", "The Purchase Token is null.", "Dismiss");
								return;
							}
							break;
					}

					await Task.Delay(2000);
				}

				await this.PlanActivated(isRestorePurchases);
				await this.Navigation.PopAsync();

			}
			catch(InAppBillingPurchaseException purchaseEx) {
				// Each billing failure is logged with its PurchaseError, including cancellations.
				Analytics.TrackEvent("PremiumPurchase", new Dictionary<string, string> { { "purchase", $"failed: {purchaseEx.PurchaseError}" } });
				string message = string.Empty;
				switch(purchaseEx.PurchaseError) {
					case PurchaseError.AppStoreUnavailable:
						message = "Currently the app store seems to be unavailble. Try again later.";
						break;
					case PurchaseError.BillingUnavailable:
						message = "Billing seems to be unavailable, please try again later.";
						break;
					case PurchaseError.PaymentInvalid:
						message = "Payment seems to be invalid, please try again.";
						break;
					case PurchaseError.PaymentNotAllowed:
						message = "Payment does not seem to be enabled/allowed, please try again.";
						break;
					// A cancellation leaves the message empty, so no alert is shown and the page
					// stays open.
					case PurchaseError.UserCancelled:
						break;
					default:
						message = "Something has gone wrong, please try again or contact support.";
						break;
				}

				if(!string.IsNullOrWhiteSpace(message)) {
					await this.DisplayAlert("Oops...", message, "Dismiss");
					return;
				}
			}
			catch(Exception ex) {
				await this.DisplayAlert("Oops...", ex.Message, "Dismiss");
				return;
			}
			finally {
				await billing.DisconnectAsync();
			}
		}

		async void OnPrivacyPolicyTap(object sender, EventArgs e) {
			await this.AccountService.ShowPrivacyPolicyWebpageAsync(this);
		}

		async void OnTermsOfUseTap(object sender, EventArgs e) {
			await this.AccountService.ShowTermsOfUseWebpageAsync(this);
		}

		/// <summary>
		/// Marks the account premium, then shows the success alert. After that it sends
		/// "MePageUpdated" with a Member holding only the current id, for any subscriber to
		/// refresh.
		/// </summary>
		async Task PlanActivated(bool isRestorePurchases = false) {
			await this.AccountService.UpdateCurrentPremiumStatus(true);
			await this.DisplayAlert("Success", isRestorePurchases ? "Your purchases, if any, have been restored." : $"Your {this.PlanName} plan has been activated. Thank you for your support!", "Dismiss");
			MessagingCenter.Send(new Member { Id = this.AccountService.GetMemberId() }, "MePageUpdated");
		}
	}
}
