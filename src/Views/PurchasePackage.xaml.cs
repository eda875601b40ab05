/*
 * Shows four purchase plans and passes the chosen one on to the payment step. The constructor
 * fetches the package list through Common and copies each recognized package's id, name and two
 * prices into labels. Each plan's click handler reads those labels back, stores the values in
 * shared Common fields, and replaces the grid's content with a ChoosePayment control. The labels
 * are therefore the only place the fetched data is kept between loading and the click. A back
 * button is shown only while Common.back_to_profile is non-empty; it clears that flag and swaps in
 * UserProfile.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for PurchasePackage.xaml
    /// </summary>
    public partial class PurchasePackage : UserControl
    {
        public PurchasePackage()
        {
            InitializeComponent();
            List<PurchasePackageObj> lstPackageList = Common.Request_GetAllPackages_API();
            // A null list leaves every plan label at its XAML content, and the click handlers
            // later read those defaults.
            if (lstPackageList != null)
            {
                this.Bind_Packages(lstPackageList);
            }

            // Any non-empty value shows the button; the value itself is not used.
            if (!String.IsNullOrEmpty(Common.back_to_profile))
            {
                this.BtnBack.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the button's layout space, where Collapsed would not.
                this.BtnBack.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each package is matched to one of four fixed product ids after lowercasing its
        /// productId, and packages with other ids are ignored. If two packages share an id, the
        /// later one overwrites the labels.
        /// </summary>
        private void Bind_Packages(List<PurchasePackageObj> packageList)
        {
            foreach (PurchasePackageObj package in packageList)
            {
                if (package.productId.ToLower().ToString() == "premium_vpn_2_7day")
                {
                    lblbasicplanId.Content = package.id.ToString();
                    lblbasicplan.Content = package.name;
                    // The display label joins the currency symbol with the price text, for example
                    // symbol + "12.5". The separate Amt label keeps the bare number so a click
                    // handler can parse it without stripping the symbol.
                    lblcnbasicprice.Content = Common.Currency_Chinese + package.yuanPrice.ToString();
                    lblcnbasicpriceAmt.Content = package.yuanPrice;
                    lblbasicprice.Content = Common.Currency + package.price.ToString();
                    lblbasicpriceAmt.Content = package.price;
                }
                else if (package.productId.ToLower().ToString() == "premium_vpn_5_1m")
                {
                    lblstandardplanId.Content = package.id.ToString();
                    lblstandardplan.Content = package.name;
                    lblcnstandardprice.Content = Common.Currency_Chinese + package.yuanPrice.ToString();
                    lblcnstandardpriceAmt.Content = package.yuanPrice;
                    lblstandardprice.Content = Common.Currency + package.price.ToString();
                    lblstandardpriceAmt.Content = package.price;
                }
                else if (package.productId.ToLower().ToString() == "premium_vpn_11_3m")
                {
                    lblplusplanId.Content = package.id.ToString();
                    lblplusplan.Content = package.name;
                    lblcnplusprice.Content = Common.Currency_Chinese + package.yuanPrice.ToString();
                    lblcnpluspriceAmt.Content = package.yuanPrice;
                    lblplusprice.Content = Common.Currency + package.price.ToString();
                    lblpluspriceAmt.Content = package.price;
                }
                else if (package.productId.ToLower().ToString() == "premium_vpn_40_1y")
                {
                    lblpremiumplanId.Content = package.id.ToString();
                    lblpremiumplan.Content = package.name;
                    lblcnpremiumplanprice.Content = Common.Currency_Chinese + package.yuanPrice.ToString();
                    lblcnpremiumpriceAmt.Content = package.yuanPrice;
                    lblpremiumplanprice.Content = Common.Currency + package.price.ToString();
                    lblpremiumpriceAmt.Content = package.price;
                }
            }
        }

        private void BtnPremiumPlan_Click(object sender, RoutedEventArgs e)
        {
            // The product id is a literal here rather than a label value, so it must stay equal to
            // the id matched in Bind_Packages. All Common fields are set before ChoosePayment is
            // created.
            Common.selected_planId = this.lblpremiumplanId.Content.ToString();
            Common.selected_planName = this.lblpremiumplan.Content.ToString();
            Common.selected_productId = "premium_vpn_40_1y";
            // If Bind_Packages never filled this plan, the label keeps its XAML content, and text
            // that is not a number makes Convert.ToDecimal throw.
            Common.order_amount = Convert.ToDecimal(this.lblpremiumpriceAmt.Content.ToString());
            Common.order_amount_cny = Convert.ToDecimal(this.lblcnpremiumpriceAmt.Content.ToString());

            ChoosePayment userControl = new ChoosePayment();
            // Clearing PurchaseGrid removes this view's content and puts the next step in the same
            // grid, so navigation stays inside this control.
            this.PurchaseGrid.Children.Clear();
            this.PurchaseGrid.Children.Add(userControl);
        }

        private void BtnPlusPlan_Click(object sender, RoutedEventArgs e)
        {
            Common.selected_planId = this.lblplusplanId.Content.ToString();
            Common.selected_planName = this.lblplusplan.Content.ToString();
            Common.selected_productId = "premium_vpn_11_3m";
            Common.order_amount = Convert.ToDecimal(this.lblpluspriceAmt.Content.ToString());
            Common.order_amount_cny = Convert.ToDecimal(this.lblcnpluspriceAmt.Content.ToString());

            ChoosePayment userControl = new ChoosePayment();
            this.PurchaseGrid.Children.Clear();
            this.PurchaseGrid.Children.Add(userControl);
        }

        private void BtnStandardPlan_Click(object sender, RoutedEventArgs e)
        {
            Common.selected_planId = this.lblstandardplanId.Content.ToString();
            Common.selected_planName = this.lblstandardplan.Content.ToString();
            Common.selected_productId = "premium_vpn_5_1m";
            Common.order_amount = Convert.ToDecimal(this.lblstandardpriceAmt.Content.ToString());
            Common.order_amount_cny = Convert.ToDecimal(this.lblcnstandardpriceAmt.Content.ToString());

            ChoosePayment userControl = new ChoosePayment();
            this.PurchaseGrid.Children.Clear();
            this.PurchaseGrid.Children.Add(userControl);
        }

        private void BtnBasicPlan_Click(object sender, RoutedEventArgs e)
        {
            Common.selected_planId = this.lblbasicplanId.Content.ToString();
            Common.selected_planName = this.lblbasicplan.Content.ToString();
            Common.selected_productId = "premium_vpn_2_7day";
            Common.order_amount = Convert.ToDecimal(this.lblbasicpriceAmt.Content.ToString());
            Common.order_amount_cny = Convert.ToDecimal(this.lblcnbasicpriceAmt.Content.ToString());

            ChoosePayment userControl = new ChoosePayment();
            this.PurchaseGrid.Children.Clear();
            this.PurchaseGrid.Children.Add(userControl);
        }

        private void BtnBack_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Resetting the flag hides the back button on the next PurchasePackage unless it is
            // set again.
            Common.back_to_profile = "";
            UserProfile userControl = new UserProfile();
            this.PurchaseGrid.Children.Clear();
            this.PurchaseGrid.Children.Add(userControl);
        }
    }
}
