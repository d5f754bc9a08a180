/*
 * Edits a member's profile: tapping a cell opens an editor or picker, and that screen's callback
 * writes the chosen value back into Profile and reloads the table rows. Text and date cells find
 * the property to change by the name ProfileField gives for the cell, and read and write it
 * through reflection, while select cells store keys through ProfileField setters. Each callback
 * ORs its change into NeedsSaving. When the page is popped with pending changes it runs the same
 * save routine as the save button, which sends Profile through Data.Update and then clears the
 * flag.
 */
using OrbiterApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace OrbiterApp.Pages
{
    using Acr.UserDialogs;
    using OrbiterApp.Backend;
    using OrbiterApp.Controls;
    using OrbiterApp.Helpers;

    public partial class MemberEditPage : SmartContentPage
    {
        /// <summary>
        /// Set only with |=, so one changed field keeps it true until the next save attempt resets
        /// it.
        /// </summary>
        bool NeedsSaving;

        public MemberProfileEdit Profile { get; set; }

        public MemberEditPage(MemberProfileEdit memberProfileEdit)
        {
            this.Profile = memberProfileEdit;
            // The page is its own binding context, so the markup reaches profile values through
            // the Profile property.
            this.BindingContext = this;
            this.InitializeComponent();
        }

        public override void OnPoppedFromNavigation(object sender, EventArgs e)
        {
            if (this.NeedsSaving)
            {
                // OnSaveTap is async void and is not awaited, so popping continues while the
                // request is still running.
                this.OnSaveTap(null, EventArgs.Empty);
            }

            base.OnPoppedFromNavigation(sender, e);
        }

        private async void OnSaveTap(object sender, EventArgs e)
        {
            try
            {
                await Data.Update<MemberProfileEdit>(api => api.EditMemberProfile(this.Profile));
                AccountService.ShowToast("Profile changes saved!");
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.Alert(exception.Message, "Oops...", "Dismiss");
            }

            // Cleared whether the update succeeded or threw, so a failed save is not retried when
            // the page is popped.
            this.NeedsSaving = false;
        }

        private async void OnTextFieldTap(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            // A property value of null gives null text rather than throwing, because of the ?.
            // before ToString.
            var currentText = this.Profile.GetType().GetProperty(ProfileField.GetPropertyToUpdate(cell)).GetValue(this.Profile)?.ToString();
            await this.Navigation.PushModalAsync(new SmartNavigationPage(new EditorPage(ProfileField.GetEditorType(cell))
            {
                Title = ProfileField.GetTitle(cell) ?? cell.Detail,
                Text = currentText,
                TextMaxLength = ProfileField.GetTextMaxLength(cell),
                PreventNewLine = ProfileField.GetTextPreventNewLine(cell),
                NumbersOnly = ProfileField.GetNumbersOnly(cell),
                EntryPlaceholder = ProfileField.GetPlaceholder(cell) ?? "Enter some text...",
                Caption = ProfileField.GetCaption(cell),
                OnDoneAsync = async newText =>
                {
                    // Numbers-only fields pass the result of ToNullableInt, so the setter receives
                    // that value instead of the raw string.
                    var param = ProfileField.GetNumbersOnly(cell) ? new object[] { newText.ToNullableInt() } : new object[] { newText };
                    this.Profile.GetType().GetProperty(ProfileField.GetPropertyToUpdate(cell)).SetMethod.Invoke(this.Profile, param);
                    this.TableView1.ReloadRows();
                    // Compared with the text read before the editor opened, so retyping "12" over
                    // "12" does not mark the page dirty.
                    this.NeedsSaving |= currentText != newText;
                    return true;
                }
            }), true);
        }

        private async void OnDateFieldTap(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            // The unboxing cast assumes the named property holds a DateTime value.
            var currentDate = (DateTime)this.Profile.GetType().GetProperty(ProfileField.GetPropertyToUpdate(cell)).GetValue(this.Profile);
            await this.Navigation.PushModalAsync(new SmartNavigationPage(new EditorPage(EditorType.DatePicker)
            {
                Title = ProfileField.GetTitle(cell) ?? cell.Detail,
                DateValue = currentDate,
                Caption = ProfileField.GetCaption(cell),
                OnDateValueDone = newDate =>
                {
                    // Keeps only the picked day, at local midnight. If the stored value was 2:30
                    // pm on that same day, the comparison below still differs and marks the page
                    // dirty.
                    newDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, 0, 0, 0, DateTimeKind.Local);
                    this.Profile.GetType().GetProperty(ProfileField.GetPropertyToUpdate(cell)).SetMethod.Invoke(this.Profile, new object[] { newDate });
                    this.TableView1.ReloadRows();
                    this.NeedsSaving |= currentDate != newDate;
                }
            }), true);
        }

        private async void OnSelectFieldTap(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            // Single-select cells hold one nullable key and multi-select cells hold an array, so
            // the picker gets both kinds as a list.
            var isSingleSelect = ProfileField.GetIsSingleSelect(cell);
            var selectedKeys = new List<int>();
            if (isSingleSelect)
            {
                if (ProfileField.GetSelectedKey(cell) != null)
                {
                    selectedKeys.Add((int)ProfileField.GetSelectedKey(cell));
                }
            }
            else
            {
                // A null key array is treated as an empty selection.
                selectedKeys.AddRange(ProfileField.GetSelectedKeys(cell) ?? new int[] { });
            }

            await this.Navigation.PushAsync(new GenericPicker(
                ProfileField.GetEnumDictionary(cell),
                selectedKeys,
                isSingleSelect,
                ProfileField.GetTitle(cell) ?? cell.Detail,
                (k, hasChanged) =>
                {
                    if (isSingleSelect)
                    {
                        // An empty result clears the key to null instead of keeping the old one.
                        ProfileField.SetSelectedKey(cell, k.Any() ? k.First() : (int?)null);
                    }
                    else
                    {
                        ProfileField.SetSelectedKeys(cell, k.ToArray());
                    }

                    this.TableView1.ReloadRows();
                    this.NeedsSaving |= hasChanged;
                }));
        }

        private async void OnSelectWeightUnitTap(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            // The picker uses key 1 for "lb" and key 2 for any other stored unit. On the way back,
            // key 1 becomes "lb" and any other key becomes "kg".
            await this.Navigation.PushAsync(new GenericPicker(
                this.Profile.WeightUnitsEnum,
                new List<int> { this.Profile.WeightUnit == "lb" ? 1 : 2 },
                true,
                cell.Detail,
                (k, hasChanged) =>
                {
                    // Returns early when nothing was picked or nothing changed, so the unit is not
                    // rewritten and the rows are not reloaded.
                    if (!k.Any() || !hasChanged)
                    {
                        return;
                    }

                    this.Profile.WeightUnit = k.First() == 1 ? "lb" : "kg";
                    this.TableView1.ReloadRows();
                    this.NeedsSaving |= hasChanged;
                }));
        }
    }
}
