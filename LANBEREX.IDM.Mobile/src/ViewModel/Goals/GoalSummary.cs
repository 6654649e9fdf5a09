using System;
using GalaSoft.MvvmLight;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    /// <summary>
    /// Model of goal for display
    /// </summary>
    public class GoalSummary : ObservableObject
    {
        /// <summary>
        /// Contains the display name of the goal type
        /// </summary>
        private string _primaryText;

        /// <summary>
        /// Contains the status of the goal
        /// </summary>
        private string _secondaryText;

        /// <summary>
        /// Text used for logging the activity
        /// </summary>
        private string _logPromptText;

        /// <summary>
        /// Progress for the goal
        /// </summary>
        private int _progressPercent;

        /// <summary>
        /// Flag whether this goal is active
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Flag whether this goal is locked
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// Flag whether the goal has been acknowledged
        /// </summary>
        private bool _hasBeenAcknowledged;

        /// <summary>
        /// Flag whether goal was logged today
        /// </summary>
        private bool _hasLoggedToday;

        /// <summary>
        /// SVG for active state
        /// </summary>
        private string _iconSvgActive;

        /// <summary>
        /// SVG for inactive state
        /// </summary>
        private string _iconSvgInactive;

        /// <summary>
        /// Color for icon and highlights
        /// </summary>
        private string _primaryColorHex;

        /// <summary>
        /// The goal from content
        /// </summary>
        private Docstore.Content.Goal _goalContent;

        /// <summary>
        /// Stored goal that backs this goal
        /// </summary>
        private IdmGoal _activeGoal;

        /// <summary>
        /// Gets the primary text.
        /// </summary>
        /// <value>The primary text.</value>
        public string PrimaryText
        {
            get { return _primaryText; }
            private set { _primaryText = value; }
        }

        /// <summary>
        /// Gets the secondary text.
        /// </summary>
        /// <value>The secondary text.</value>
        public string SecondaryText
        {
            get { return _secondaryText; }
            private set { _secondaryText = value; }
        }

        /// <summary>
        /// Gets the log prompt text.
        /// </summary>
        /// <value>The log prompt text.</value>
        public string LogPromptText
        {
            get { return _logPromptText; }
            private set { _logPromptText = value; }
        }

        /// <summary>
        /// Gets the progress percent.
        /// </summary>
        /// <value>The progress percent.</value>
        public int ProgressPercent
        {
            get { return _progressPercent; }
            private set { _progressPercent = value; }
        }

        /// <summary>
        /// Gets the is active.
        /// </summary>
        /// <value>The is active.</value>
        public bool IsActive
        {
            get { return _isActive; }
            private set { _isActive = value; }
        }

        /// <summary>
        /// Gets the is locked.
        /// </summary>
        /// <value>The is locked.</value>
        public bool IsLocked
        {
            get { return _isLocked; }
            private set { _isLocked = value; }
        }

        /// <summary>
        /// True when there is no active goal or the date falls outside its range, so a summary
        /// without a stored goal always counts as expired.
        /// </summary>
        public bool HasExpired(DateTimeOffset when)
        {
            return ActiveGoal?.IsDateWithinRange(when) != true;
        }

        /// <summary>
        /// Gets the has been acknowledged.
        /// </summary>
        /// <value>The has been acknowledged.</value>
        public bool HasBeenAcknowledged
        {
            get { return _hasBeenAcknowledged; }
            private set { _hasBeenAcknowledged = value; }
        }

        /// <summary>
        /// Gets the has logged today.
        /// </summary>
        /// <value>The has logged today.</value>
        public bool HasLoggedToday
        {
            get { return _hasLoggedToday; }
            private set { _hasLoggedToday = value; }
        }

        /// <summary>
        /// Gets the icon SVG for the active state.
        /// </summary>
        /// <value>The icon SVG for the active state.</value>
        public string IconSvgActive
        {
            get { return _iconSvgActive; }
            private set { _iconSvgActive = value; }
        }

        /// <summary>
        /// Gets the icon SVG for the inactive state.
        /// </summary>
        /// <value>The icon SVG for the inactive state.</value>
        public string IconSvgInactive
        {
            get { return _iconSvgInactive; }
            private set { _iconSvgInactive = value; }
        }

        /// <summary>
        /// Gets the color of the primary.
        /// </summary>
        /// <value>The color of the primary.</value>
        public string PrimaryColorHex
        {
            get { return _primaryColorHex; }
            private set { _primaryColorHex = value; }
        }

        public Docstore.Content.Goal GoalContent
        {
            get { return this._goalContent; }
            private set { _goalContent = value; }
        }

        public IdmGoal ActiveGoal
        {
            get { return this._activeGoal; }
            private set { _activeGoal = value; }
        }

        /// <summary>
        /// Set the active goal to render this goal as active and link to docstore model for updating after logging
        /// </summary>
        /// <param name="activeGoal"></param>
        public void SetActiveGoal(IdmGoal activeGoal)
        {
            // NULL activeGoal indicates no goal, goal NOT active
            ValidateActiveGoal(_goalContent, activeGoal);
            // A null goal leaves the summary inactive; validation runs first so a mismatched goal
            // changes nothing.
            Set(ref _isActive, activeGoal?.IsActive ?? false, "IsActive");
            Set(ref _activeGoal, activeGoal, "ActiveGoal");
        }

        /// <summary>
        /// Default (Constructor)
        /// </summary>
        public GoalSummary()
        {
        }

        /// <summary>
        /// The isActive argument is not stored here; active state comes only from SetActiveGoal.
        /// </summary>
        public void Set(
            Docstore.Content.Goal goal,
            string statusText,
            bool isLocked,
            bool isActive)
        {
            // Icon data
            Set(ref _iconSvgActive, goal.ActiveIconSvg, "IconSvgActive");
            Set(ref _iconSvgInactive, goal.InactiveIconSvg, "IconSvgInactive");
            Set(ref _primaryColorHex, goal.IconColor, "PrimaryColorHex");

            // Set goal generic data
            Set(ref _primaryText, goal.DisplayName, "PrimaryText");
            Set(ref _isLocked, isLocked, "IsLocked");
            Set(ref _secondaryText, statusText, "SecondaryText");
            Set(ref _goalContent, goal, "GoalContent");
        }

        /// <summary>
        /// Content must be set before SetActiveGoal, because validation compares against the stored
        /// content id.
        /// </summary>
        public void Set(
            Docstore.Content.Goal goal,
            IdmGoal activeGoal,
            string statusText,
            bool isLocked)
        {
            Set(goal, statusText, isLocked, activeGoal?.IsActive ?? false);
            SetActiveGoal(activeGoal);
        }

        private void ValidateActiveGoal(Docstore.Content.Goal goal, IdmGoal activeGoal)
        {
            // Throws ArgumentException when the stored goal belongs to other content; a null goal
            // always passes.
            if (activeGoal != null && activeGoal.GoalContentId != goal.ContentId)
                throw new ArgumentException("Active goal does not match goal content", nameof(activeGoal));
        }
    }
}
