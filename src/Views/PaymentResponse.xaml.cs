/*
 * Shows the result of a payment by reading static values from Utilities.Common once, in the
 * constructor, and writing them into labels on one of two panels. Those values must be set before
 * the window is built, because later changes do not update an open window. The window closes only
 * through the close image handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for PaymentResponse.xaml
    /// </summary>
    public partial class PaymentResponse : Window
    {
        public PaymentResponse()
        {
            InitializeComponent();
            // The success flag picks which panel is shown. The other panel is set to Hidden,
            // which, unlike Collapsed, still keeps its layout space.
            if(Utilities.Common.IsPaymentSuccessful)
            {
                PaymentSuccessPanel.Visibility = Visibility.Visible;
                PaymentErrorPanel.Visibility = Visibility.Hidden;
                // The method is matched against five known constants in turn. If none matches,
                // lblPaymentMethod keeps whatever content it already has.
                if (Utilities.Common.paymentmethod == Utilities.Common.paymentmethod_paypal)
                {
                    lblPaymentMethod.Content =Utilities.Common.paymentmethoddescr_paypal;
                }else if (Utilities.Common.paymentmethod == Utilities.Common.paymentmethod_alipay)
                {
                    lblPaymentMethod.Content = Utilities.Common.paymentmethoddescr_alipay;
                }
                else if (Utilities.Common.paymentmethod == Utilities.Common.paymentmethod_wechatpay)
                {
                    lblPaymentMethod.Content =Utilities.Common.paymentmethoddescr_wechatpay;
                }else if (Utilities.Common.paymentmethod == Utilities.Common.paymentmethod_applepay)
                {
                    lblPaymentMethod.Content = Utilities.Common.paymentmethoddescr_applepay;
                }else if (Utilities.Common.paymentmethod == Utilities.Common.paymentmethod_usdt)
                {
                    lblPaymentMethod.Content =Utilities.Common.paymentmethoddescr_usdt;
                }
                lblSelectedPlan.Content = Utilities.Common.purchased_planName;
                lblExpireDate.Content = Utilities.Common.expired_date;
                lblTansacId.Content = Utilities.Common.transactionNo;
                // Each amount is the currency text, one space, then the value's default ToString.
                // For example, a currency of "USD" and an amount of 9.99 would read "USD 9.99".
                lblPaymentAmount.Content = Utilities.Common.Currency +" " +Utilities.Common.paid_amount.ToString();
                lblCNYPaymentAmount.Content= Utilities.Common.Currency_Chinese + " " + Utilities.Common.paid_amount_cny.ToString();
            }
            else
            {
                PaymentSuccessPanel.Visibility = Visibility.Hidden;
                PaymentErrorPanel.Visibility = Visibility.Visible;
                // On failure only the transaction number is filled in, so the plan, amounts and
                // method labels stay unset.
                lblFailedTansacId.Content = Utilities.Common.transactionNo;
            } 
        }

        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
