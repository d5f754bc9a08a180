/*
 * Shows newsfeed options. Done saves the picked default view to Configuration. Account settings
 * are fetched once on first appearance and bound to toggle cells. Each toggle sends its value to
 * the server, and a failed update shows an alert and flips the cell back.
 */
using Acr.UserDialogs;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class NewsfeedOptionsPage : ContentPage
  {
    private bool hasAppeared;
    /// <summary>
    /// Set while the code itself changes toggles, so OnSettingChanged skips those instead of
    /// sending them to the server.
    /// </summary>
    private bool isLoadingSettings;

    public AccountSettings AccountSettings { get; set; }
    public bool SettingsLoaded => AccountSettings != null;

    public NewsfeedOptionsPage()
    {
      ToolbarItems.Add(new ToolbarItem("Done", null, () =>
      {
        Configuration.NewsfeedDefaultView = DefaultViewPicker.SelectedItem.ToString();
        Configuration.SaveChanges();
        Navigation.PopModalAsync();
      }, ToolbarItemOrder.Default, 0));

      InitializeComponent();
      BindingContext = this;

      DefaultViewPicker.SelectedItem = Configuration.NewsfeedDefaultView;
    }

    protected override async void OnAppearing()
    {
      base.OnAppearing();

      if (hasAppeared) return;
      isLoadingSettings = true;

      using (var cts = new CancellationTokenSource())
      {
        try
        {
          AccountSettings = await Data.Retrieve<AccountSettings>(api => api.GetAccountSettings(cts.Token));
          // SettingsLoaded is derived from AccountSettings, so it needs its own notification.
          OnPropertyChanged(nameof(AccountSettings));
          OnPropertyChanged(nameof(SettingsLoaded));
        }
        catch (Exception e)
        {
          await DisplayAlert("Oops...", e.Message, "Dismiss");
          return;
        }
      }

      isLoadingSettings = false;
      hasAppeared = true;
    }

    private async void OnSettingChanged(object sender, ToggledEventArgs e)
    {
      if (isLoadingSettings) return;

      var cell = sender as SmartCell;
      try
      {
        // The cell's StyleId is passed as the setting key, so each toggle cell must carry one.
        await Data.Update<string>(api => api.SetAccountSetting(cell.StyleId, e.Value));
      }
      catch (Exception ex)
      {
        await DisplayAlert("Oops...", ex.Message, "Dismiss");
        // Guards the revert below from re-entering this handler and resending the old value.
        isLoadingSettings = true;
        cell.On = !e.Value;
        isLoadingSettings = false;
        return;
      }
    }
  }
}
