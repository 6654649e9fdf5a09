/*
 * Builds a touchable view that shows two localized insulin labels and uses its main container as
 * the touch area.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Data
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMedicationEntry : TouchableView
    {
        public AddMedicationEntry()
        {
            // Runs first because it creates the XAML-named labels and container that the following
            // lines use.
            InitializeComponent();

            InsulinLabel.Text = AppResources.LogDataInsulin;
            AddMedicationLabel.Text = AppResources.LogDataInsulinAddMedication;
            TouchableLayout = MainContainer;
        }
    }
}
