// Stands in for the in-app checkout (Paddle) SDK that the purchase screens ask whether the
// product was bought (PaddleLauncher: AppHost.InAppConfig.UserInAppReceiptData()). It answers
// unpaid; only a test's own call (SetPaid) records an order. An order registers nothing.
namespace TotalSecurity.Checkout
{
    public sealed class InAppCheckout
    {
        private readonly InAppReceipt receipt = new InAppReceipt();

        public InAppReceipt UserInAppReceiptData()
        {
            return receipt;
        }
    }

    public sealed class InAppReceipt
    {
        private string orderId;

        public bool IsProductPurchased()
        {
            return !string.IsNullOrEmpty(orderId);
        }

        public string GetOrderId()
        {
            return orderId ?? string.Empty;
        }

        /// <summary>For tests only: records an order, as a finished checkout would.</summary>
        public void SetPaid(string order)
        {
            orderId = order;
        }
    }
}
