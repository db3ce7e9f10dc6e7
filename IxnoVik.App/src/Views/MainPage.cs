/*
 * Hosts the app's five bottom tabs and decides which tab or modal is shown. The constructor builds
 * the tabs. It then either appends an update page and stops, or subscribes to tab-switch, app-link
 * and credential messages. On first appearance a logged-in user is held behind a modal PIN page.
 * After that, each tab change is logged, and tabs marked as requiring a linked account send a
 * logged-out user through account linking. Tab indices 0 to 4 come from InitializePages, and
 * logging, app links, the back button and ResetTabs all depend on them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BottomBar.XamarinForms;
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;

// ReSharper disable VirtualMemberCallInConstructor

namespace IxnoVik.App.Views
{
    public class MainPage : BottomBarPage
    {
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IReviews _reviews = DependencyService.Get<IReviews>();
        private readonly IVersionService _version = DependencyService.Get<IVersionService>();
        private readonly IWebAddressService _WebAddressService = DependencyService.Get<IWebAddressService>();
        /// <summary>
        /// Created once and never replaced, so the PIN flow in OnAppearing can complete only once
        /// per page.
        /// </summary>
        private readonly TaskCompletionSource<bool> _pinCompletionSource = new TaskCompletionSource<bool>();
        private bool _pinAsked;

        public MainPage()
        {
            InitializePages();
            FixedMode = true;
            BarTheme = BarThemeTypes.Light;
            BarBackgroundColor = Color.White;
            SelectedTabColor = (Color)Application.Current.Resources["Primary"];
            UnselectedTabColor = Color.Gray;

            // An outdated app gets an update page appended after the five tabs and skips the
            // message subscriptions, so app links, remote tab switches and ResetTabs never run.
            if (!_version.AmILatest())
            {
                Children.Add(new NeedUpdate());
                return;
            }

            MessagingCenter.Subscribe<Application, int>(this, "CurrentPage", (sender, index) =>
            {
                // The index is used as sent, and a value outside Children's range throws.
                CurrentPage = Children[index];
            });

            MessagingCenter.Subscribe<Application, string>(this, "Uri", DoAppLink);
            MessagingCenter.Subscribe<AuthService>(this, "CredentialsUpdated", ResetTabs);
        }

        /// <summary>
        /// The first time the tabs appear, a logged-in user is asked for the PIN before anything
        /// else; the modal closes once the PIN page completes (false: already logged out and sent
        /// home by the PIN page).
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_pinAsked)
            {
                return;
            }

            // The flag is set before the login check, so a user who logs in later is not asked for
            // the PIN when the tabs reappear.
            _pinAsked = true;
            if (!_auth.IsLoggedIn)
            {
                return;
            }

            await Navigation.PushModalAsync(new PinPage(PinViewModel.EntryMode.Enter, _pinCompletionSource));
            await _pinCompletionSource.Task;
            await Navigation.PopModalAsync();
        }

        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            LogEventForTabSelection();

            if (CurrentPage.GetType().GetTypeInfo().GetCustomAttributes(typeof(RequireLinkedAttribute), true).Any())
            {
                if (!_auth.IsLoggedIn)
                {
                    if (!await LinkAccountPage.TryLinkAccount(Navigation))
                    {
                        // Selecting the home tab raises this handler again, which logs a second
                        // tab event for Home.
                        CurrentPage = Children[0];
                    }
                }
            }
        }

        private void LogEventForTabSelection()
        {
            int index = Children.IndexOf(CurrentPage);
            string source = AnalyticsHelper.Home;
            // Indices follow InitializePages; anything outside 0 to 4, such as -1 or the update
            // page at 5, keeps the Home default.
            switch (index)
            {
                case 0:
                    source = AnalyticsHelper.Home;
                    break;
                case 1:
                    source = AnalyticsHelper.Account;
                    break;
                case 2:
                    source = AnalyticsHelper.Claim;
                    break;
                case 3:
                    source = AnalyticsHelper.HintsAndTips;
                    break;
                case 4:
                    source = AnalyticsHelper.Settings;
                    break;
            }

            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn, source, source);
        }

        private void InitializePages()
        {
            Children.Add(new HomePage());

            Children.Add(new LinkRequiredNavigationPage(new AccountMenuPage())
            {
                Title = "Account",
                Icon = "ic_account_24dp"
            });

            Children.Add(new LinkRequiredNavigationPage(new ClaimsPage())
            {
                Title = "Claims",
                Icon = "ic_claim_24dp"
            });

            Children.Add(new NavigationPage(new HintCategoriesPage())
            {
                Title = "Hints & Tips", Icon = "ic_hints_24dp"
            });

            Children.Add(new NavigationPage(new SettingsPage())
            {
                Title = "Settings", Icon = "ic_settings_24dp"
            });
        }

        // Make Android Back button return to the first tab prior to exiting app
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage is HomePage)
            {
                return base.OnBackButtonPressed();
            }

            // A non-navigation tab other than home jumps straight to home, so the app only exits
            // from the home tab.
            if (!(CurrentPage is NavigationPage navPage))
            {
                CurrentPage = Children[0];
                return true;
            }

            // With pages pushed inside the tab, e.g. a stack of 2, the base handler pops one page;
            // at the stack root the press switches to home instead.
            if (navPage.Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            CurrentPage = Children[0];
            return true;
        }

        private async void DoAppLink(Application application, string url)
        {
            // get rid of extra '/'
            url = url.Trim('/');
            // Trimming both ends lets "/faq/" match "faq". Any path not listed is logged and ignored.
            switch (url)
            {
                case "contact-us":
                    // Contact and FAQ links are dropped while any modal is open, so links never
                    // stack modals.
                    if (Navigation.ModalStack.Count == 0)
                    {
                        await Navigation.PushModalAsync(new ModalNavigationPage(new ContactUsPage()));
                    }
                    break;
                case "faq":
                    if (Navigation.ModalStack.Count == 0)
                    {
                        await Navigation.PushModalAsync(new ModalWebViewPage("FAQs", _WebAddressService.Faqs));
                    }
                    break;
                case "create-claim":
                    // Index 2 is the claims tab; the change goes through OnCurrentPageChanged, so
                    // a logged-out user is asked to link first.
                    CurrentPage = Children[2];
                    break;
                case "home":
                    CurrentPage = Children[0];
                    break;
                default:
                    AnalyticsHelper.LogError("MainPage.DoAppLink", "Unknown app link: " + url);
                    break;
            }
        }

        // Resets the pages back to landing state upon logging out
        private void ResetTabs(AuthService auth)
        {
            // Runs the Children changes on the UI thread whatever thread sent the message.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only a logout resets; an update that leaves the user logged in changes nothing.
                if (auth.IsLoggedIn)
                {
                    return;
                }

                // Removal runs from the highest index down so each index still names the intended
                // tab; home at 0 stays, and fresh pages drop anything pushed in the old tabs.
                Children.RemoveAt(4);
                Children.RemoveAt(3);
                Children.RemoveAt(2);
                Children.RemoveAt(1);
                
                Children.Add(new LinkRequiredNavigationPage(new AccountMenuPage())
                {
                    Title = "Account",
                    IconImageSource = "ic_account_24dp"
                });
    
                Children.Add(new LinkRequiredNavigationPage(new ClaimsPage())
                {
                    Title = "Claims",
                    IconImageSource = "ic_claim_24dp"
                });
    
                Children.Add(new NavigationPage(new HintCategoriesPage())
                {
                    Title = "Hints & Tips", IconImageSource = "ic_hints_24dp"
                });
    
                Children.Add(new NavigationPage(new SettingsPage())
                {
                    Title = "Settings", IconImageSource = "ic_settings_24dp"
                });
            });
        }
    }
}
