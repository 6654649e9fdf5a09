using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    /// <summary>
    /// Base of the data visualization page's sub views (graphs, overview, history): holds the
    /// page's view model as binding context, hands its property changes on, and tells which
    /// sections the user has turned on and which have data.
    /// </summary>
    public abstract class SubViewBase : ContentView
    {
        public DataVisualizationViewModel ViewModel { get; private set; }

        public void AddViewModel(DataVisualizationViewModel viewModel)
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            ViewModel = viewModel;
            BindingContext = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            OnViewModelAdded(viewModel);
        }

        protected virtual void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnViewModelAdded(DataVisualizationViewModel viewModel)
        {
        }

        protected bool IsBGDataEmpty() => !ViewModel.CanShowBGGraph;

        protected bool IsInsulinDataEmpty() => !ViewModel.CanShowInsulinGraph;

        protected bool IsActivityDataEmpty() => !ViewModel.CanShowStepsGraph;

        protected bool IsAllDataEmpty() => IsBGDataEmpty() && IsInsulinDataEmpty() && IsActivityDataEmpty();

        protected bool IsBGGraphLayoutVisible() => ViewModel.IsBGGraphEnabled;

        protected bool IsInsulinGraphLayoutVisible() => ViewModel.IsInsulinGraphEnabled;

        protected bool IsStepsGraphLayoutVisible() => ViewModel.IsStepsGraphEnabled;

        protected bool IsBGOverviewLayoutVisible() => ViewModel.IsBGLoggingAvailable;

        protected bool IsInsulinOverviewLayoutVisible() => ViewModel.IsInsulinLogEnabled;

        protected bool IsStepsOverviewLayoutVisible() => ViewModel.IsStepsAvailable;
    }
}
