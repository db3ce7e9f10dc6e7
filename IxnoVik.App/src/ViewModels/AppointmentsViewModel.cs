/*
 * Fetches policies and their claim jobs from the appointment service and exposes them as grouped
 * lists: one PolicyViewModel per policy, holding one ClaimViewModel per job. RefreshAsync runs
 * unawaited from the constructor and again from the Refresh command. It clears the flags, fetches,
 * sets NoAppointments or ShowOops, and always ends with IsLoading false. A non-empty result starts
 * a review timer that OnClosed cancels, and the other commands send a contact-us message or
 * replace this page with the claim creation page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Models;
using IxnoVik.App.Views;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class AppointmentsViewModel : ViewModelBase
    {
        public AppointmentsViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // Not awaited; RefreshAsync catches its own errors and reports them through the flags.
            RefreshAsync().ConfigureAwait(false);
        }

        public ICollection<PolicyViewModel> Policies
        {
            get => GetValue<ICollection<PolicyViewModel>>();
            set => SetValue(value);
        }

        public bool IsLoading
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool NoAppointments
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool ShowOops
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public ICommand ContactUs => new Command(OnContactUs);

        public ICommand Refresh => new Command(OnRefresh);

        public ICommand CreateClaim => new Command(OnCreateClaim);

        public void OnClosed()
        {
            _reviewTimer?.Cancel();
        }

        private readonly INavigation _navigation;
        private readonly IAppointmentService _appointments = DependencyService.Get<IAppointmentService>();
        private readonly IReviews _reviews = DependencyService.Get<IReviews>();
        private Timer _reviewTimer;

        private void OnContactUs()
        {
            // Sends "contact-us" as the argument of the "Uri" message from the application object,
            // and whatever subscribes to that message acts on it.
            MessagingCenter.Send(Application.Current, "Uri", "contact-us");
        }

        private async void OnRefresh()
        {
            await RefreshAsync();
        }

        private async void OnCreateClaim()
        {
            // Pops this page first, so the claim page takes its place on the stack instead of
            // sitting above it.
            await _navigation.PopAsync();
            await _navigation.PushAsync(new CreateClaimPage());
        }

        private async Task RefreshAsync()
        {
            IsLoading = true;
            ShowOops = false;
            NoAppointments = false;

            try
            {
                var policies = await _appointments.GetAsync();

                // The arrays are built here so Any() and the bindings do not re-run the
                // projection. A null ClaimJobs or ClaimAddress on any item sends the whole refresh
                // into the catch.
                Policies = policies.Select(p => new PolicyViewModel(p.ClaimJobs.Select(c => new ClaimViewModel(c)).ToArray(), p)).ToArray();

                // A policy with no claim jobs still counts, so NoAppointments is true only when
                // the service returned no policies at all.
                NoAppointments = !Policies.Any();

                if (NoAppointments)
                {
                    AnalyticsHelper.LogEvent("no_appointments", null);
                    return;
                }

                // Reached only when there is at least one policy, so empty results and errors
                // never start a review timer.
                _reviewTimer = new Timer(_reviews.RequestReview, 10, "review", true);
            }
            catch (Exception)
            {
                ShowOops = true;
                AnalyticsHelper.LogEvent("appointments_error", null);
            }
            finally
            {
                // Runs after the early return and after errors, so the loading indicator always
                // stops.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Each group is itself the collection of its claims, the shape a grouped list binds to,
        /// with the policy carried alongside.
        /// </summary>
        public class PolicyViewModel : ObservableCollection<ClaimViewModel>
        {
            public PolicyViewModel(IEnumerable<ClaimViewModel> claims, Policy policy) : base(claims)
            {
                Policy = policy;
            }

            public Policy Policy { get; }
        }

        public class ClaimViewModel
        {
            public ClaimViewModel(ClaimJob claim)
            {
                Claim = claim;
                // Computed once here, so later changes to the claim's address do not show.
                HasAddressLine2 = !string.IsNullOrEmpty(claim.ClaimAddress.AddressLine2);
                // HouseNumber is used before FlatNumber. If both are null, the line starts with a
                // space: null, null and "High St" give " High St".
                AddressLine1 = (claim.ClaimAddress.HouseNumber ?? claim.ClaimAddress.FlatNumber) + " " + claim.ClaimAddress.AddressLine1;
                // new DateTime(0) equals default(DateTime), so an AppointmentDate left at its
                // default hides the slot.
                ShowAppointmentSlot = claim.AppointmentDate != new DateTime(0);
            }

            public ClaimJob Claim { get; }

            /// <summary>
            /// Recomputed on every read: the display status when it is non-empty, otherwise the raw
            /// job status.
            /// </summary>
            public string Status => string.IsNullOrEmpty(Claim.DisplayJobStatus) ? Claim.JobStatus : Claim.DisplayJobStatus;

            public string AddressLine1 { get; }

            public bool HasAddressLine2 { get; }

            public bool ShowAppointmentSlot { get; }
        }
    }
}
