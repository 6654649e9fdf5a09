/*
 * Shows an editable blood-glucose-style low/high range backed by a BGRangeViewModel taken from
 * IoCRegistry, and checks typed values against the view model's limits. Text edits and leaving
 * either entry run Validate, which either keeps the parsed pair and restores the instruction or
 * shows an error message and sets Error. Save, reached from unfocus when AutoSave is on or from
 * SaveRange, sends the last accepted pair to UpdateBGRangeCommand only while Error is false. View
 * model text changes flow back into the entries on the main thread, and a tapped unit frame opens
 * the picker and restyles that frame's icon, label and border.
 */
namespace Pelnoro.Components
{
    using System;
    using System.ComponentModel;
    using LANBEREX.Docstore.Models;
    using LANBEREX.IDM.Mobile.Resources.Bundles;
    using LANBEREX.IDM.Mobile.ViewModel.BGRange;
    using LANBEREX.IDM.Mobile.Utils.MVVMLight;
    using GalaSoft.MvvmLight.Command;
    using Xamarin.Forms;

    /// <summary>
    /// Interaction logic for BGRangeView.xaml.
    /// </summary>
    public partial class BGRangeView : ContentView, IDisposable
    {
        /// <summary>
        /// StyleId of the unit frame last tapped in OnClickUnits, compared with the BgRangeUnitType
        /// names to decide which side to restyle.
        /// </summary>
        private string _type = string.Empty;
        /// <summary>
        /// Original instruction colour, read once in the constructor so ResetInstruction can
        /// restore it after Validate paints the label with the error colour.
        /// </summary>
        private Color _colorInstruction;
        /// <summary>
        /// Set by OnClickUnits after it focuses the picker, and cleared by the first IsFocused
        /// change that sees it.
        /// </summary>
        private bool _pickerFocus;
        /// <summary>
        /// Last range accepted by Validate; Save sends these fields, not the current entry text.
        /// </summary>
        private BDQuantity _low;
        private BDQuantity _high;

        public BGRangeView()
        {
            this.InitializeComponent();

            this.Error = false;
            this.entryRangeMin.UnfocusChanged += this.OnUnfocused;
            this.entryRangeMax.UnfocusChanged += this.OnUnfocused;
            this.entryRangeMin.TextChanged += this.OnTextChanged;
            this.entryRangeMax.TextChanged += this.OnTextChanged;

            // Captured before any validation can recolour the label.
            this._colorInstruction = this.labelInstruction.TextColor;

            // ViewModel must be assigned before Update, because ResetInstruction reads
            // ViewModel.Instruction.
            this.ViewModel = IoCRegistry.Locate<BGRangeViewModel>(true, true);
            this.BindingContext = this.ViewModel;
            this.pickerUnits.SelectedIndexChanged += this.OnSelectedIndexChanged;
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
            this.pickerUnits.PropertyChanged += this.PickerUnits_PropertyChanged;
            // Resets the label and flags, then asks the view model to load the stored range; the
            // resulting text changes reach the entries through ViewModel_PropertyChanged.
            this.Update();
        }

        private void PickerUnits_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Focus gain and loss both arrive here; the frame named by _type is restyled, and both
            // frames lose their shadow first.
            if (e.PropertyName == "IsFocused")
            {
                this.MinRangeFrame.HasShadow = false;
                this.MaxRangeFrame.HasShadow = false;
                if (this._type == BgRangeUnitType.MinUnit.ToString())
                {
                    // The first change after a tap uses Primary2Color with the icon at 90 degrees;
                    // later changes use Accent12Color at 270 degrees.
                    if (this._pickerFocus)
                    {
                        this._pickerFocus = false;
                        this.MinRangeIcon.TintColor = this.MinRangeLabel.TextColor = this.MinRangeFrame.BorderColor =
                            (Color)App.Current.Resources["Primary2Color"];
                        this.MinRangeIcon.Rotation = 90;
                    }
                    else
                    {
                        this.MinRangeIcon.TintColor = this.MinRangeLabel.TextColor = this.MinRangeFrame.BorderColor =
                            (Color)App.Current.Resources["Accent12Color"];
                        this.MinRangeIcon.Rotation = 270;
                    }
                }

                if (this._type == BgRangeUnitType.MaxUnit.ToString())
                {
                    if (this._pickerFocus)
                    {
                        this._pickerFocus = false;
                        this.MaxRangeIcon.TintColor = this.MaxRangeLabel.TextColor = this.MaxRangeFrame.BorderColor =
                            (Color)App.Current.Resources["Primary2Color"];
                        this.MaxRangeIcon.Rotation = 90;
                    }
                    else
                    {
                        this.MaxRangeIcon.TintColor = this.MaxRangeLabel.TextColor = this.MaxRangeFrame.BorderColor =
                            (Color)App.Current.Resources["Accent12Color"];
                        this.MaxRangeIcon.Rotation = 270;
                    }
                }
            }
        }

        public BGRangeViewModel ViewModel { get; set; }

        public bool Error { get; set; }

        public bool IsUpdated { get; private set; }

        public bool AutoSave { get; private set; }

        public void EnableUnitControls(bool flag)
        {
            this.ViewModel.UnitsDropdownAvailable = flag;
        }

        public void EnableAutoSave(bool flag)
        {
            this.AutoSave = flag;
        }

        public void Update()
        {
            this.ResetInstruction();

            this.ViewModel.LoadCommand.Execute(null);
        }

        public void Focus()
        {
            this.entryDummy.Focus();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.Validate();
        }

        /// <summary>
        /// Called when [unfocused].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void OnUnfocused(object sender, FocusEventArgs args)
        {
            // Only the two range entries lead to validation and auto-save.
            var entry = sender as BDBorderlessEntry;

            if ((entry == this.entryRangeMin) || (entry == this.entryRangeMax))
            {
                this.Validate();

                if (this.AutoSave)
                {
                    this.Save();
                }
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        private void Validate()
        {
            try
            {
                // Empty or non-numeric text makes decimal.Parse throw; the empty catch then skips
                // the message choice, so the label keeps its text but still turns to the error
                // colour and Error becomes true.
                var low = new BDQuantity(decimal.Parse(this.entryRangeMin.Text), this.ViewModel.Unit);
                var high = new BDQuantity(decimal.Parse(this.entryRangeMax.Text), this.ViewModel.Unit);

                // The view model's limits are converted into the current unit, so the entries and
                // limits are compared in the same unit.
                var lowLimit = new BDQuantity(BGRangeHelper.ConvertToDecimal(this.ViewModel.BGRangeLowLimit, this.ViewModel.Unit), this.ViewModel.Unit);
                var upperLimit = new BDQuantity(BGRangeHelper.ConvertToDecimal(this.ViewModel.BGRangeHighLimit, this.ViewModel.Unit), this.ViewModel.Unit);

                // With limits 4 and 10, entries 5 and 8 pass; 8 and 5 show the
                // lower-should-be-less message, 5 and 5 the same-value message, and 3 and 8 fall
                // back to the view model's instruction.
                if ((low >= lowLimit && low < upperLimit) && (high > low && high <= upperLimit))
                {
                    this._low = low;
                    this._high = high;

                    this.ResetInstruction();

                    // Returning here skips the error colouring below; ResetInstruction has already
                    // cleared Error.
                    return;
                }
                else if (low > high)
                {
                    this.labelInstruction.Text = AppResources.BGRangeInstructionLowerLimitShouldBeLess;
                }
                else if (low == high)
                {
                    this.labelInstruction.Text = AppResources.BGRangeInstructionSameValue;
                }
                else
                {
                    this.labelInstruction.Text = this.ViewModel.Instruction;
                }
            }
            catch
            {
            }

            this.labelInstruction.TextColor = (Color)App.Current.Resources["ErrorMessageColor"];

            this.Error = true;
        }

        private void Save()
        {
            // A failed Validate leaves _low and _high at their last accepted values, so nothing is
            // sent and IsUpdated stays false.
            if (this.Error)
            {
                return;
            }

            this.ViewModel.UpdateBGRangeCommand.Execute((this._low, this._high));

            this.IsUpdated = true;
        }

        /// <summary>
        /// Returns true only when this call both validated the entries and sent them to the view
        /// model.
        /// </summary>
        public bool SaveRange()
        {
            this.IsUpdated = false;
            this.Validate();
            this.Save();

            return this.IsUpdated;
        }

        private void ResetInstruction()
        {
            this.labelInstruction.Text = this.ViewModel.Instruction;
            this.labelInstruction.TextColor = this._colorInstruction;
            this.Error = false;
            // Any earlier save is forgotten, so IsUpdated is true only until the next reset or
            // successful validation.
            this.IsUpdated = false;
        }

        private void UpdateEntry(BDBorderlessEntry entry, string range)
        {
            // The assignment is marshalled to the main thread whichever thread raises
            // PropertyChanged; setting Text then raises TextChanged, which re-runs Validate.
            Device.BeginInvokeOnMainThread(() =>
            {
                entry.Text = range;
            });
        }

        /// <summary>
        /// Handles the PropertyChanged event of the ViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("BgRangeLowText"))
            {
                this.UpdateEntry(this.entryRangeMin, this.ViewModel.BgRangeLowText);
            }
            else if (e.PropertyName.Equals("BgRangeHighText"))
            {
                this.UpdateEntry(this.entryRangeMax, this.ViewModel.BgRangeHighText);
            }
        }

        /// <summary>
        /// Called when [clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnClickUnits(object sender, EventArgs e)
        {
            var advanceframe = sender as AdvancedFrame;

            // While the dropdown is disabled through EnableUnitControls, a tap leaves _type and
            // the picker untouched.
            if (this.ViewModel.UnitsDropdownAvailable)
            {
                this._type = advanceframe?.StyleId;
                this.pickerUnits.Focus();
                this._pickerFocus = true;
            }
        }

        /// <summary>
        /// Called when [selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item's text is passed to the view model, which handles the unit switch.
            this.ViewModel.UnitChangeCommand.Execute(this.pickerUnits.Items[this.pickerUnits.SelectedIndex]);
        }

        /// <summary>
        /// Removes every handler the constructor attached; the ViewModel subscription is guarded
        /// because ViewModel has a public setter.
        /// </summary>
        public void Dispose()
        {
            this.pickerUnits.SelectedIndexChanged -= this.OnSelectedIndexChanged;
            if (this.ViewModel != null)
            {
                this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            }

            this.entryRangeMin.UnfocusChanged -= this.OnUnfocused;
            this.entryRangeMax.UnfocusChanged -= this.OnUnfocused;
            this.pickerUnits.PropertyChanged -= this.PickerUnits_PropertyChanged;
            this.entryRangeMin.TextChanged -= this.OnTextChanged;
            this.entryRangeMax.TextChanged -= this.OnTextChanged;
        }
    }
}
