/*
 * Lets the user pay for the plan chosen earlier, reading the plan name and amounts from static
 * fields on Common and writing the chosen method, transaction number and payment result back to
 * them. Alipay and USDT clicks set Common.paymentmethod, call the make-payment request and, on a
 * non-null reply, store its transaction number, reveal the status button and open the returned
 * URL. The status button later branches on that same Common.paymentmethod: PayPal and USDT use one
 * internal check, while every other method goes through an external check and then an internal
 * one. Each outcome sets Common.IsPaymentSuccessful and opens a PaymentResponse dialog over a
 * blurred grid.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using BRANOBEX.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for ChoosePayment.xaml
    /// </summary>
    public partial class ChoosePayment : UserControl
    {
        public ChoosePayment()
        {
            InitializeComponent();

            // The labels are filled once, at construction, from Common, so later changes to those
            // fields are not shown unless a new ChoosePayment is created.
            lblSelectedPlan.Content = Common.selected_planName;
            lblSelectedPlanCNYPrice.Content = Common.Currency_Chinese + Common.order_amount_cny.ToString();
            lblSelectedPlanPrice.Content = Common.Currency + Common.order_amount.ToString();
            // The total text is the currency prefix joined to the amount's default string form,
            // with no number formatting applied.
            lblOrdertotalAmt.Text = Common.Currency + Convert.ToString(Common.order_amount);
            lblOrderCNYtotalAmt.Text = Common.Currency_Chinese + Convert.ToString(Common.order_amount_cny);
        }


        //Back button
        private void BtnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PurchasePackage GoToPurchasePackageScreen = new PurchasePackage();
            // Clearing first leaves the new PurchasePackage as the grid's only child, replacing
            // this screen's content rather than stacking on top of it.
            this.ChoosePaymentMethodGrid.Children.Clear();
            this.ChoosePaymentMethodGrid.Children.Add(GoToPurchasePackageScreen);
        }

        private void BtnWechatPay_Click(object sender, RoutedEventArgs e)
        {
            // WeChat Pay makes no payment request; it only shows the text held by the WechatDevMsg
            // element.
            string WechatPayDevMsg = WechatDevMsg.Text.ToString();
            MessageBox.Show(WechatPayDevMsg);
        }


        private void BtnAliPay_Click(object sender, RoutedEventArgs e)
        {
            // CanBuyPlan gates the request; the else branch shows a message and leaves Common
            // unchanged.
            if (CanBuyPlan() == true)
            {
                // The method must be stored before the request, and it also decides which branch
                // BtnCheckPaymentStatus_Click takes later, so Alipay ends up on the
                // external-then-internal path.
                Common.paymentmethod = Common.paymentmethod_alipay;

                PaymentObj payObj = Common.Request_MakePayment_API();

                // A null reply means the order was not made, so the status button stays as it was
                // and no transaction number is stored.
                if (payObj != null)
                {
                    //Second : If Call Making Order API is successful. After Paying via external provider, calling CheckPaymentTransaction API
                    //Check Payment Status if clicked on external URL link
                    this.BtnCheckPaymentStatus.Visibility = System.Windows.Visibility.Visible;

                    // The Alipay status check passes this stored number to the external API, so it
                    // has to be saved before the user clicks the status button.
                    Common.transactionNo = payObj.transactionNo;

                    // The URL is handed to Process.Start only when one came back; an empty URL
                    // still leaves the status button visible.
                    if (!String.IsNullOrEmpty(payObj.url))
                    {
                        System.Diagnostics.Process.Start(payObj.url);
                    }
                }
            }
            else
            {
                MessageBox.Show("Plan is already existed! Please, purchase after the expiration date.");
            }
        }

        private void BtnUSDT_Click(object sender, RoutedEventArgs e)
        {
            if (CanBuyPlan() == true)
            {
                // Same flow as Alipay, but with the USDT method, the status check later uses the
                // single internal API with no transaction number argument.
                Common.paymentmethod = Common.paymentmethod_usdt;

                PaymentObj payObj = Common.Request_MakePayment_API();

                if (payObj != null)
                {
                    //Second : If Call Making Order API is successful. After Paying via external provider, calling CheckPaymentTransaction API
                    //Check Payment Status if clicked on external URL link
                    this.BtnCheckPaymentStatus.Visibility = System.Windows.Visibility.Visible;

                    Common.transactionNo = payObj.transactionNo;

                    if (!String.IsNullOrEmpty(payObj.url))
                    {
                        System.Diagnostics.Process.Start(payObj.url);
                    }
                }
            }
            else
            {
                MessageBox.Show("Plan is already existed! Please, purchase after the expiration date.");
            }
        }

        private void BtnPayPal_Click(object sender, RoutedEventArgs e)
        {
            // Like WeChat Pay, PayPal only shows the text of its message element here and sends no
            // payment request.
            string PaypalPayDevMsg = PaypalDevMsg.Text.ToString();
            MessageBox.Show(PaypalPayDevMsg);
        }

        private void BtnCheckPaymentStatus_Click(object sender, RoutedEventArgs e)
        {
            // Only PayPal and USDT take this single-call path; Alipay, WeChat Pay or any other
            // stored value falls through to the two-step check.
            if (Common.paymentmethod == Common.paymentmethod_paypal || Common.paymentmethod == Common.paymentmethod_usdt)
            {
                CheckPaymentObj checkPaymentObj = Common.Request_CheckPaymentTransaction_API();

                if (checkPaymentObj != null)
                {
                    // On success the purchased plan, both paid amounts and the expiry date come
                    // from the check reply, not from the order values shown on this screen.
                    if (checkPaymentObj.paymentSuccess == true)
                    {
                        Common.IsPaymentSuccessful = true;
                        Common.purchased_planName = checkPaymentObj.packageName;
                        Common.paid_amount = (decimal)checkPaymentObj.packagePrice;
                        Common.paid_amount_cny = (decimal)checkPaymentObj.packageYuanPrice;
                        Common.expired_date = checkPaymentObj.expiredDate;
                    }
                    else
                    {
                        Common.IsPaymentSuccessful = false;
                    }

                    //open a payment response popup
                    this.ChoosePaymentMethodGrid.Effect = new System.Windows.Media.Effects.BlurEffect();
                    PaymentResponse getPaymentResponse = new PaymentResponse();
                    // ShowDialog blocks until the popup closes, so the blur set just before stays
                    // on for exactly as long as the dialog is open.
                    getPaymentResponse.ShowDialog();

                    this.ChoosePaymentMethodGrid.Effect = null;

                }
                else
                {
                    // A null check reply is treated as a failed payment and still opens the same
                    // response popup.
                    Common.IsPaymentSuccessful = false;
                    //open a payment response popup
                    this.ChoosePaymentMethodGrid.Effect = new System.Windows.Media.Effects.BlurEffect();
                    PaymentResponse getPaymentResponse = new PaymentResponse();
                    getPaymentResponse.ShowDialog();

                    this.ChoosePaymentMethodGrid.Effect = null;
                }
            }
            else //for alipay and wechatpay
            {
                //Step 1 : Alipay and Wechatpay Check EXTERNAL API
                CheckAliAndWechatPaymentObj checkAliAndWechatPaymentObj = Common.Request_CheckAliAndWechatPaymentTransaction_ExternalAPI(Common.transactionNo);

                // The internal check is only made when the external check returns something,
                // because its input is that external result.
                if (checkAliAndWechatPaymentObj != null)
                {
                    //Step 2 : After Alipay or Wechatpay, calling Check Payment API
                    CheckPaymentObj checkPaymentObj = Common.Request_CheckAliAndWechatPaymentTransaction_InternalAPI(checkAliAndWechatPaymentObj);

                    if (checkPaymentObj != null && checkPaymentObj.paymentSuccess == true)
                    {
                        Common.IsPaymentSuccessful = true;
                        Common.purchased_planName = checkPaymentObj.packageName;
                        Common.paid_amount = (decimal)checkPaymentObj.packagePrice;
                        Common.paid_amount_cny = (decimal)checkPaymentObj.packageYuanPrice;
                        // Unlike the PayPal/USDT branch, this overwrites transactionNo with the
                        // internal check result's.
                        Common.transactionNo = checkPaymentObj.transactionNo;
                        Common.expired_date = checkPaymentObj.expiredDate;
                    }
                    else
                    {
                        Common.IsPaymentSuccessful = false;
                        // Only this internal-step failure is logged; a null external result in the
                        // outer else is not.
                        Common.Write_LogFile("TransactionId : " + Common.transactionNo + " Response Message :  Failed at Request_CheckAliAndWechatPaymentTransaction_InternalAPI!");
                    }

                    //open a payment response popup
                    this.ChoosePaymentMethodGrid.Effect = new System.Windows.Media.Effects.BlurEffect();
                    PaymentResponse getPaymentResponse = new PaymentResponse();
                    getPaymentResponse.ShowDialog();

                    this.ChoosePaymentMethodGrid.Effect = null;
                }
                else
                {
                    // The flag is set to false before the popup is constructed, as in every other
                    // branch.
                    Common.IsPaymentSuccessful = false;

                    //open a payment response popup
                    this.ChoosePaymentMethodGrid.Effect = new System.Windows.Media.Effects.BlurEffect();
                    PaymentResponse getPaymentResponse = new PaymentResponse();
                    getPaymentResponse.ShowDialog();

                    this.ChoosePaymentMethodGrid.Effect = null;
                }
            }
        }

        /// <summary>
        /// Returns true with no check, so every Alipay or USDT click goes on to the payment
        /// request.
        /// </summary>
        private bool CanBuyPlan()
        {
            return true;
        }
    }
}
