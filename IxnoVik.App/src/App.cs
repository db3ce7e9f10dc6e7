/*
 * Wires the app up in a fixed order: interface mappings first, then the named colour resources,
 * then the stored login state is loaded, and only then is the first page built. AuthService.Init
 * is reached through DependencyService.Get, so it can only come after the registrations.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace IxnoVik.App
{
    /// <summary>
    /// The app's start, called by the platform once it has registered its own services: registers
    /// the app's services, sets the shared resources and shows the tabs.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            // By default, Get on these interfaces returns one shared instance, so the AuthService
            // loaded below is the same one every service resolves.
            DependencyService.Register<IWebAddressService, WebAddressService>();
            DependencyService.Register<IContentService, ContentService>();
            DependencyService.Register<IChatServices, ChatServices>();
            DependencyService.Register<IVersionService, VersionService>();
            DependencyService.Register<IReviews, Reviews>();
            DependencyService.Register<IAuthService, AuthService>();
            DependencyService.Register<IAccountServices, AccountServices>();
            DependencyService.Register<IAppointmentService, AppointmentService>();
            DependencyService.Register<IBannerServices, BannerServices>();
            DependencyService.Register<IHintService, HintService>();
            DependencyService.Register<IResourceService, ResourceService>();

            Resources = new ResourceDictionary
            {
                { "Primary", Color.FromHex("#0096C8") },
                { "Accent", Color.FromHex("#B3D143") },
                { "LightBackgroundColor", Color.FromHex("#F2F2F2") },
                { "ValidationValidColour", Color.FromHex("#4CAF50") },
                { "ValidationErrorColour", Color.FromHex("#D32F2F") },
                { "ValidationDefaultColour", Color.Gray }
            };

            // Without this call every stored value reads as its type's default, so IsLoggedIn
            // would be false after each restart.
            DependencyService.Get<IAuthService>().Init();

            MainPage = new MainPage();
        }
    }
}
