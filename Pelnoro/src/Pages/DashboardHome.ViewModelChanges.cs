using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Model;
using Xamarin.Essentials;
using Pelnoro.Components;
using LANBEREX.Common.Mobile.Core;
using Lottie.Forms;
using LANBEREX.BLE.Mobile;

namespace Pelnoro.Pages
{
		public partial class DashboardHome : BDContentPage<DashboardHomeViewModel>
		{
				/// <summary>
				/// Builds the page and routes view-model property changes to the matching widgets.
				/// The handler is attached once here and never detached, so it lives as long as the
				/// view model does.
				/// </summary>
				DashboardHome(bool showTopNav, Color topNavBackgroundColor, bool topMarginForFullPage)
						: base(showTopNav, topNavBackgroundColor, topMarginForFullPage)
				{
						InitializeComponent();

						CleanToolbar();

						// Each case reads the current view-model values when it runs, not values
						// captured at subscription time.
						ViewModel.PropertyChanged += (sender, e) =>
						{
								switch (e.PropertyName)
								{
                    case nameof(ViewModel.Promo):
                        // The promo is fetched off the main thread, at the page's start and again
                        // after the first sync; its tile is replaced on the main thread, one at a time.
                        Device.BeginInvokeOnMainThread(RenderPromoStarter);
                        break;
                    // Migration status always overwrites the cleanup view; the final true argument
                    // sets it apart from plain cleanup updates.
                    case nameof(ViewModel.FhirR4MigrationStatus):
                    BGCleanupInProgressView?.UpdateStatus(ViewModel.FhirR4MigrationStatus, ViewModel.MigrationStatusInPercentage, true);
							break;
								case nameof(ViewModel.BGStatus):
								    // While a FHIR migration runs, cleanup status is dropped so it
								    // cannot hide migration progress.
								    if (!ViewModel.IsFhirMigrationInProgress)
									BGCleanupInProgressView?.UpdateStatus(ViewModel.BGStatus, ViewModel.MigrationStatusInPercentage, false);
										break;
								case nameof(ViewModel.IsPromoVisible):
										// Set off the main thread with the promo's fetch; the view is set on the
										// main thread, like the Promo case's tile.
										Device.BeginInvokeOnMainThread(() => TopTitleView.IsPromoVisible = ViewModel.IsPromoVisible);
										break;
								case nameof(ViewModel.RecentInsulinData):
										RenderInjectionTrackingShortcut(); break;
								case nameof(ViewModel.IsDataLoadingCompleted):
									// The spinner is the inverse of loading completion, so it
									// shows until data has finished loading.
									IsSpinnerShowing = !ViewModel.IsDataLoadingCompleted; break;
								default:
										break;
						}
				};
				// The insight card shows while the insight view model holds an insight (a tap on its
				// button clears it).
				ViewModel.InsightViewModel.PropertyChanged += (sender, e) =>
				{
						if (e.PropertyName == nameof(ViewModel.InsightViewModel.Insight))
								ViewModel.InsightViewModel.InsightTriggered(ViewModel.InsightViewModel.Insight != null);
				};
				                    }

				/// <summary>
				/// The dashboard shows no toolbar items.
				/// </summary>
				void CleanToolbar()
				{
						ToolbarItems.Clear();
				}
		}
}
