/*
 * Shows a data report as a non-closeable full-page popup that holds a web view of the report URL
 * and a grid built from the view model's report rows. View-model changes route through
 * OnViewModelPropertyChanged: a new Url reloads the web view, IsSaved switches the bookmark icon,
 * and DataReport rebuilds the grid. CreateDataGrid makes one column per public property of
 * PdrCsvColumnLayout and one grid row per report item plus a header row, filling cells through
 * CreateCell. The seven header cells are kept in fields so the scroll handler can shift them by
 * the scroll offset, which keeps the header row pinned at the visible top.
 */
using System;
using System.Linq;
using System.Reflection;
using LANBEREX.Docstore;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Utils;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public partial class DataReportPage : BDFullPagePopup<DataReportViewModel>
    {
        /// <summary>
        /// Header cells from the latest grid build, kept so OnScrollViewPropertyChanged can move
        /// them; each rebuild replaces them.
        /// </summary>
        StackLayout _header1;
        StackLayout _header2;
        StackLayout _header3;
        StackLayout _header4;
        StackLayout _header5;
        StackLayout _header6;
        StackLayout _header7;

        public DataReportPage() : base(isCloseable: false, addSafeAreaPadding: true, isCircleCloseImage: false)
        {
            InitializeComponent();
            // System padding is turned on for Android only.
            HasSystemPadding = Device.RuntimePlatform == Device.Android;
            // Sets the bookmark icon from the saved state at construction; later changes are
            // handled in OnViewModelPropertyChanged.
            Bookmark.Source = ViewModel.IsSaved ? "selectedBookmark.svg" : "emptyBookmark.svg";
        }

        protected override void OnViewModelPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnViewModelPropertyChanged( sender, e );
            if( e.PropertyName == nameof( ViewModel.Url ) )
            {
                ShowReport( ViewModel.Url );
                return;
            }
            if( e.PropertyName == nameof( ViewModel.IsSaved ) )
            {
                Bookmark.Source = ViewModel.IsSaved ? "selectedBookmark.svg" : "emptyBookmark.svg";
                return;
            }
            if( e.PropertyName == nameof( ViewModel.DataReport ) )
            {
                CreateDataGrid();
            }
        }

        public void ShowReport( string url )
        {
            // On Android "#0" is appended to the URL before it is loaded; other platforms get the
            // URL unchanged.
            WebView.AbsoluteUri = Device.RuntimePlatform == Device.Android
                ? url + "#0"
                : url;
        }

        void CreateDataGrid()
        {
            try
            {
                // One extra row holds the headers; when DataReport is null the count is 0 and the
                // grid has no rows.
                int rowsCount = ViewModel.DataReport?.Count + 1 ?? 0;
                // Columns come from reflection, so adding a public property to PdrCsvColumnLayout
                // adds a column.
                int columnsCount = typeof( PdrCsvColumnLayout ).GetProperties().Count();
                var grid = new Grid
                {
                    Margin = 0,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                };
                var rows = new RowDefinitionCollection();
                var columns = new ColumnDefinitionCollection();

                while( rowsCount-- > 0 )
                    rows.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } );

                while( columnsCount-- > 0 )
                    columns.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );

                grid.RowDefinitions = rows;
                grid.ColumnDefinitions = columns;
                grid.RowSpacing = 0;
                grid.ColumnSpacing = 0;

                int dataReportCsvRowsCount = 1;
                // Grid row 0 is left for headers, so items fill rows 1 to Count; for 3 items the
                // outer loop runs with 1, 2 and 3.
                while( dataReportCsvRowsCount < ViewModel.DataReport?.Count + 1 )
                {
                    for( int rowIndex = 0; rowIndex < typeof( PdrCsvColumnLayout ).GetProperties().Count(); rowIndex++ )
                    {
                        // The loop variable named rowIndex is really the column (property
                        // position) and the outer counter is the grid row; CreateCell takes them
                        // in that order and Add places the cell at left rowIndex, top
                        // dataReportCsvRowsCount.
                        grid.Children.Add( CreateCell( rowIndex, dataReportCsvRowsCount ), rowIndex, dataReportCsvRowsCount );
                    }
                    dataReportCsvRowsCount++;
                }

                // Nonempty header text means CreateCell skips the reflection lookup for these
                // cells.
                _header1 = CreateCell( 0, 0, AppResources.PdrCsvColumnDate, true );
                _header2 = CreateCell( 0, 1, AppResources.PdrCsvColumnTime, true );
                _header3 = CreateCell( 0, 2, AppResources.PdrCsvColumnBloodGlucoseMeasurement, true );
                _header4 = CreateCell( 0, 3, AppResources.PdrCsvColumnInsulinInjectionUnits, true );
                _header5 = CreateCell( 0, 4, AppResources.PdrCsvColumnInsulinInjectionName, true );
                _header6 = CreateCell( 0, 5, AppResources.PdrCsvColumnInsulinInjectionSite, true );
                _header7 = CreateCell( 0, 6, AppResources.PdrCsvColumnActivity, true );

                // Headers are added after the data cells so they sit above them when moved down
                // over scrolled rows.
                grid.Children.Add( _header1, 0, 0 );
                grid.Children.Add( _header2, 1, 0 );
                grid.Children.Add( _header3, 2, 0 );
                grid.Children.Add( _header4, 3, 0 );
                grid.Children.Add( _header5, 4, 0 );
                grid.Children.Add( _header6, 5, 0 );
                grid.Children.Add( _header7, 6, 0 );

                // Content is swapped only after the whole grid is built, so a failure leaves the
                // previous grid on screen.
                scrollView.Content = grid;
                scrollView.PropertyChanged -= OnScrollViewPropertyChanged;
                // Removing before adding keeps a single subscription when the grid is rebuilt many
                // times.
                scrollView.PropertyChanged += OnScrollViewPropertyChanged;

            }
            catch( Exception e )
            {
                Logging.Error( "Error creating datagrid for CSV", e );
            }

        }

        private void OnScrollViewPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // Only vertical scroll changes matter; other ScrollView property changes are ignored.
            if( e.PropertyName.Equals( ScrollView.ScrollYProperty.PropertyName ) && sender is ScrollView scrollView )
            {
                var scrollY = scrollView.ScrollY;

                // Moving each header down by the scroll offset cancels the scroll, so the header
                // row stays at the top of the view.
                _header1.TranslationY = 0 + scrollY;
                _header2.TranslationY = 0 + scrollY;
                _header3.TranslationY = 0 + scrollY;
                _header4.TranslationY = 0 + scrollY;
                _header5.TranslationY = 0 + scrollY;
                _header6.TranslationY = 0 + scrollY;
                _header7.TranslationY = 0 + scrollY;
            }
        }

        StackLayout CreateCell( int rowIndex, int columnIndex, string text = null, bool isHeader = false )
        {
            // The gray outer layout shows through the inner white layout's 0.5 margin, which draws
            // a thin border round each cell.
            var borderStackLayout = new StackLayout { BackgroundColor = ( Color )Application.Current.Resources["Gray2Color"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            var contentStackLayout = new StackLayout { BackgroundColor = ( Color )Application.Current.Resources["WhiteColor"], Margin = 0.5, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            var label = new BDLabel { Padding = 20, Margin = 0, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, Text = text };

            // Here columnIndex is the 1-based grid row, so item columnIndex - 1 is read and
            // rowIndex picks its property; for columnIndex 2 and rowIndex 0 the label shows the
            // first property value of item [1].
            if( string.IsNullOrEmpty( label.Text ) && ViewModel.DataReport.Count >= columnIndex && ViewModel.DataReport[columnIndex - 1].GetType().GetProperties().Count() >= rowIndex )
                label.Text = ViewModel.DataReport[columnIndex - 1]?.GetType()?.GetProperties()[rowIndex]?.GetValue( ViewModel.DataReport[columnIndex - 1] )?.ToString();

            if( isHeader )
            {
                label.TextColor = ( Color )Application.Current.Resources["Gray5Color"];
                label.FontSize = Convert.ToSingle( Application.Current.Resources["Header5StyleFontSize"] );
            }
            contentStackLayout.Children.Add( label );
            borderStackLayout.Children.Add( contentStackLayout );

            // The outer bordered layout is returned, which is the view placed in the grid and
            // moved for headers.
            return borderStackLayout;
        }
    }
}
