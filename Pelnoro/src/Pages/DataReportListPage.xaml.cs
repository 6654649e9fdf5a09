/*
 * Code-behind for a XAML page tied to DataReportListViewModel through the BDContentPage base; its
 * constructor turns on the back button and sets the title from AppResources.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataReportListPage : BDContentPage<DataReportListViewModel>
    {
        public DataReportListPage()
        {
            // Builds the controls declared in the page's compiled XAML.
            InitializeComponent();
            HasBackButton = true;
			PageTitle = AppResources.SavedContentDataReportText;
        }

		void BDListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }
	}
}
