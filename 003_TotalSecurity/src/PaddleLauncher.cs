/*
 * Opens the purchase screen, or a notice that the product is already bought, depending on the
 * stored in-app receipt. The public ShowPaddle picks a screen type from the receipt and the
 * recheck timing, then passes it to the private overload. That overload closes the open slider and
 * other windows, then hands PaddleDialogState.ShowPaddleWindow to the application dispatcher.
 * PaddleDialogState carries the discount level and screen type into that dispatched call.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using TotalSecurity.Views;
using TotalSecurityEngine.Base;

public sealed partial class PaddleLauncher
{
    public PaddleLauncher()
    {

    }

    /// <summary>
    /// There are three outcomes. If the product is purchased and a recheck is due, the thank-you
    /// screen opens with the receipt's order id. If it is purchased but no recheck is due, an OK
    /// dialog appears. If it is not purchased, the in-app screen opens with an empty order id.
    /// Errors are logged, not thrown.
    /// </summary>
    internal void ShowPaddle(cEnums.DiscountLevel paddleType)
    {
        try
        {

            if (AppHost.InAppConfig.UserInAppReceiptData().IsProductPurchased())
            {
                if (AppHost.IsTimeForRecheckPaddle())
                {

                    ShowPaddle(paddleType, cEnumsAll.ScreenId.ThankYouScreen, AppHost.InAppConfig.UserInAppReceiptData().GetOrderId());
                }
                else
                {

                    DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("ID_PADDLE_PURCHASE_ALREADY_M"),
                    MessageButtons.OK, false, false);
                }
            }
            else
            {

                ShowPaddle(paddleType, cEnumsAll.ScreenId.InAppScreen, "");
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cInAppUtils|ShowPaddle|" , ex);
        }
    }

    private void ShowPaddle(cEnums.DiscountLevel paddleType, cEnumsAll.ScreenId paddleScreenType, string OrderId)
    {
        PaddleDialogState state = new PaddleDialogState();
        state.PurchaseSource = paddleType;
        state.ScreenType = paddleScreenType;

        try
        {
            ((MainWindowViewModel)App.mainWindow.DataContext).CloseOpenSlider(false);
            WindowUtils.CloseOtherWindows("MainWindowWindow", true);

            Dispatcher dispatcher = Application.Current.Dispatcher;
            DispatcherHelper.BeginInvoke(dispatcher, new Action(state.ShowPaddleWindow));

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cInAppUtils|ShowPaddle|" , ex);

        }
    }

    private sealed partial class PaddleDialogState
    {
        public cEnums.DiscountLevel PurchaseSource;
        public cEnumsAll.ScreenId ScreenType;

        /// <summary>The purchase (in-app) screen of the main window.</summary>
        public void ShowPaddleWindow()
        {
            ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.InAppScreen, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, ScreenType, PurchaseSource);
        }
    }
}
