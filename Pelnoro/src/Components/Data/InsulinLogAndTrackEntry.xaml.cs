/*
 * Builds one tappable row for a medication, showing its translated name and giving that medication
 * to the row's button command.
 */
using LANBEREX.Docstore.Models;
using Pelnoro.Components.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.Utils;

namespace Pelnoro.Components.Data
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsulinLogAndTrackEntry : TouchableView
    {
        public InsulinLogAndTrackEntry(IdmMedication med)
        {
            InitializeComponent();
            InsulinLabel.Text = med.TranslateName();
            TouchableLayout = MainContainer;
            // The command gets the medication object, so one shared command can tell rows apart.
            LogAndTrackButton.CommandParameter = med;
            // Must run after the label is set, since the automation name reuses its translated
            // text.
            AutomationProperties.SetName(LogAndTrackButton, $"LogAndTrackButton_{InsulinLabel.Text}");
        }
    }
}
