using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Plugin.InAppBilling;

namespace OrbiterApp.Models
{
    /// <summary>
    /// A subscription offered by the store. The number in the product id is the plan's length in
    /// months (e.g. "premium.12months"), so the monthly price is the price divided by it.
    /// </summary>
    public class ProductItem : BasePropertyNotify
    {
        private decimal _savingsPercent;

        public InAppBillingProduct BillingProduct { get; set; }

        public int Months => int.TryParse(Regex.Match(BillingProduct.ProductId, @"\d+").Value, out var months) && months > 0 ? months : 1;

        public decimal MonthlyPrice => decimal.Parse(new string(BillingProduct.LocalizedPrice.Where(c => char.IsDigit(c) || c == '.').ToArray()), CultureInfo.InvariantCulture) / Months;

        public decimal SavingsPercent
        {
            get => _savingsPercent;
            set
            {
                _savingsPercent = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Savings));
            }
        }

        public string Savings => SavingsPercent > 0 ? $"Save {SavingsPercent:P0}" : null;
    }
}
