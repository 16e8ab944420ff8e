/*
 * Builds the Home tab's page carousel once the page list is available. The constructor subscribes
 * to the "ShowPages" message from several senders, and the first message to arrive runs ShowPages.
 * If App.MyPages holds items, ShowPages creates the view model and a carousel and dot indicator,
 * both bound to its Pages and CurrentPage, and arranges them in a RelativeLayout. A loading dialog
 * shown on first appearance is hidden at the end of that first run.
 */
using System;
using Acr.UserDialogs;
using QuavoRia.Controls;
using QuavoRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRia
{
    public partial class HomePage : ContentPage
    {
        private RelativeLayout relativeLayout;
        private SwitcherPageViewModel viewModel;
        /// <summary>
        /// True until ShowPages has run once; it gates both the loading dialog and the one-time
        /// layout build.
        /// </summary>
        private Boolean firstLoad = true;
        public HomePage()
        {
            // Display page tabs
            Title = "Home";
            Icon = "home";

            // App sends this after fetching pages at startup; the other senders are the login and
            // profile pages.
            MessagingCenter.Subscribe<App>(this, "ShowPages", (sender) =>
            {
                this.ShowPages();
            });

            MessagingCenter.Subscribe<LoginPage>(this, "ShowPages", (sender) =>
            {
                this.ShowPages();
            });

            MessagingCenter.Subscribe<LoginPage>(this, "ShowPages", (sender) =>
            {
                this.ShowPages();
            });

            MessagingCenter.Subscribe<MyProfilePage>(this, "ShowPages", (sender) =>
            {
                this.ShowPages();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Shows a loading dialog that stays up until ShowPages runs for the first time and
            // hides it.
            if (firstLoad)
            {
                UserDialogs.Instance.ShowLoading("Loading");
            }
        }

        public void ShowPages()
        {
            // Only the first message builds anything; since firstLoad is cleared below even when
            // MyPages is empty, an empty first list leaves the page without a carousel and later
            // messages change nothing.
            if (firstLoad)
            {
                if (App.MyPages.Count > 0)
                {
                    this.viewModel = new SwitcherPageViewModel();
                    // The bindings on the carousel and indicator resolve against this view model.
                    this.BindingContext = this.viewModel;


                    this.relativeLayout = new RelativeLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = 10
                    };



                    var carousel = CreatePagesCarousel();

                    View pagerIndicatorContainer = this.CreatePagerIndicatorContainer();

                    // The carousel takes the parent's position and full size.
                    this.relativeLayout.Children.Add(carousel,
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.X;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Y;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width;
                        }),
                        Constraint.RelativeToParent(parent =>
                        {
                            return parent.Height;
                        })
                    );

                    // The indicator strip is full width and 18 units tall, placed 18 above the
                    // carousel's bottom so it overlays the carousel's last 18 units; with a
                    // carousel 600 high it starts at y 582.
                    this.relativeLayout.Children.Add(pagerIndicatorContainer,
                                                     Constraint.Constant(0),
                                                     Constraint.RelativeToView(carousel, (parent, sibling) =>
                                                                               {
                                                                                   return sibling.Height - 18;
                                                                               }),
                                                     Constraint.RelativeToParent((parent) =>
                                                     {
                                                         return parent.Width;
                                                     }),
                                                     Constraint.Constant(18));

                    this.Content = relativeLayout;


                }
                if (firstLoad)
                {
                    // Hidden whether or not a carousel was built, which closes the dialog opened
                    // in OnAppearing.
                    UserDialogs.Instance.HideLoading();
                }
            }
            firstLoad = false;



        }




        private View CreatePagerIndicatorContainer()
        {
            var container = new StackLayout();

            container.Children.Add(this.CreatePagerIndicators());
            return container;
        }

        private View CreatePagerIndicators()
        {
            var indicator = new PagerIndicatorDots()
            {
                DotSize = 5,
                DotColor = Color.Black
            };
            indicator.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Pages");
            indicator.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentPage");

            return indicator;
        }




        private CarouselLayout CreatePagesCarousel()
        {
            var carousel = new CarouselLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IndicatorStyle = CarouselLayout.IndicatorStyleEnum.Dots,
                ItemTemplate = new DataTemplate(typeof(HomeView))
            };

            carousel.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            // Two-way so swiping the carousel writes CurrentPage back to the view model, the same
            // property the indicator binds to.
            carousel.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);

            return carousel;
        }
    }
}
