using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    /// <summary>
    /// The user's blood glucose target range: loads it in the preferred unit, switches the unit
    /// and saves a new low and high. A range must lie within BGRangeLowLimit and BGRangeHighLimit.
    /// </summary>
    public abstract class BGRangeViewModelBase : BaseBottomlessViewModel
    {
        private UnitOfMeasure _unit = UnitOfMeasure.MilligramsPerDeciliter;
        private string _bgRangeLowText;
        private string _bgRangeHighText;
        private string _instruction;
        private bool _unitsDropdownAvailable;

        protected BGRangeViewModelBase() : base()
        {
            LoadCommand = new ExclusiveAsyncCommand(_ => Load());
            UnitChangeCommand = new ExclusiveAsyncCommand<string>(ChangeUnit);
            UpdateBGRangeCommand = new ExclusiveAsyncCommand<(BDQuantity low, BDQuantity high)>(UpdateBGRange);
        }

        /// <summary>
        /// The lowest value the low end of a range may take.
        /// </summary>
        public BDQuantity BGRangeLowLimit { get; } = new BDQuantity(50, UnitOfMeasure.MilligramsPerDeciliter);

        /// <summary>
        /// The highest value the high end of a range may take.
        /// </summary>
        public BDQuantity BGRangeHighLimit { get; } = new BDQuantity(300, UnitOfMeasure.MilligramsPerDeciliter);

        /// <summary>
        /// The units the picker offers, as UnitChangeCommand takes them.
        /// </summary>
        public List<string> Units { get; } = new List<string> { UnitOfMeasure.MilligramsPerDeciliter.ToString(), UnitOfMeasure.MillimolesPerLiter.ToString() };

        public UnitOfMeasure Unit
        {
            get => _unit;
            private set => Set(() => Unit, ref _unit, value);
        }

        public string BgRangeLowText => _bgRangeLowText;

        public string BgRangeHighText => _bgRangeHighText;

        /// <summary>
        /// Tells the allowed limits in the current unit.
        /// </summary>
        public string Instruction
        {
            get => _instruction;
            private set => Set(() => Instruction, ref _instruction, value);
        }

        public bool UnitsDropdownAvailable
        {
            get => _unitsDropdownAvailable;
            set => Set(() => UnitsDropdownAvailable, ref _unitsDropdownAvailable, value);
        }

        public ExclusiveAsyncCommand LoadCommand { get; }

        public ExclusiveAsyncCommand<string> UnitChangeCommand { get; }

        public ExclusiveAsyncCommand<(BDQuantity low, BDQuantity high)> UpdateBGRangeCommand { get; }

        /// <summary>
        /// Reads the preferred unit and the stored range, shown in that unit.
        /// </summary>
        protected Task Load()
        {
            Unit = AppPreferencesService.GetPreferredBgUnit();
            ShowRange();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores the chosen unit as the preferred one and shows the range in it; a name that is no
        /// unit is ignored.
        /// </summary>
        protected async Task ChangeUnit(string unitName)
        {
            var unit = UnitOfMeasure.GetUnit(unitName);
            if (unit == null)
            {
                return;
            }

            Unit = unit;
            await AppPreferencesService.UpdatePreferredBgUnit(unit);
            ShowRange();
        }

        protected async Task UpdateBGRange((BDQuantity low, BDQuantity high) range)
        {
            await AppPreferencesService.UpdateBgRange(range.low, range.high);
            ShowRange();
        }

        /// <summary>
        /// The range's texts are raised as changed even when they are the same: every range view
        /// shares this view model and fills its entries from these changes when it loads.
        /// </summary>
        private void ShowRange()
        {
            _bgRangeLowText = BGRangeHelper.ConvertToString(AppPreferencesService.TargetBgRangeLow(Unit), Unit);
            RaisePropertyChanged(nameof(BgRangeLowText));
            _bgRangeHighText = BGRangeHelper.ConvertToString(AppPreferencesService.TargetBgRangeHigh(Unit), Unit);
            RaisePropertyChanged(nameof(BgRangeHighText));
            Instruction = BundleResourceManager.Translate("BGRangeInstruction", BGRangeHelper.ConvertToString(BGRangeLowLimit, Unit),
                BGRangeHelper.ConvertToString(BGRangeHighLimit, Unit), Unit);
        }
    }
}
