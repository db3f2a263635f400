using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Backs the discount tray notifier (DiscountNotifierWindow): the purchase dialog's actions,
    /// and the discount level the notice offers, kept in the dialog's discount field.
    /// </summary>
    public sealed class TrialPopupModel : PurchaseDialogModel
    {
        public void ShowDiscount(cEnums.DiscountLevel type)
        {
            this.LastScanResult = type;
        }
    }
}
