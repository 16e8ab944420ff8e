/*
 * Shows the products in App.MyProducts as grid tiles and pushes a product page for a tapped tile;
 * a Close toolbar item pops this page off the modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRia
{
    public partial class MyProductsPage : ContentPage
    {
        public MyProductsPage()
        {
            InitializeComponent();

            var closeButton = new ToolbarItem
            {
                Text = "Close",
                Command = new Command(Close)
            };

            ToolbarItems.Add(closeButton);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = new MyProductsPageViewModel();
            viewModel.Products = App.MyProducts;
            GrdView.Command = new Command(productTapped);
            // The tiles are rebuilt every time the page appears, including after a pushed product
            // page is popped.
            await GrdView.BuildTiles(viewModel.Products);
        }

        private void productTapped(object product)
        {
            // The command parameter is cast to Product, so any other type throws
            // InvalidCastException.
            Navigation.PushAsync(new ProductPage((Product)product));
        }

        private void Close()
        {
            Navigation.PopModalAsync(true);
        }
    }
}
