/*
 * Builds a tappable list of dialog questions for a program topic and reports each tap by question
 * id. Setting TopicItemData fires a property-changed callback that calls UpdateTopicView, which
 * replaces the rows in QuestionContainer and records each row's quiz id in dialogLookup. A touch
 * effect on each row sends events to TouchDialogQuestionHandler, which dims the row briefly and,
 * on release, finds the row's id in dialogLookup and passes it to ItemTappedCommand.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;

namespace Pelnoro.Components.Content
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramTopicStepDialogView: ContentView
    {
        /// <summary>
        /// Backing property for TopicItemData; its change callback is the only place where the
        /// question rows are rebuilt.
        /// </summary>
        public static BindableProperty TopicItemProperty =
            BindableProperty.Create("ProgramTopicItem", typeof(ProgramTopicItem), typeof(ProgramTopicStepDialogView),
                null,
                BindingMode.OneWay, null,
                (bindable, oldV, newV) =>
                {
                    // The property is registered on this type, so bindable is expected to be this
                    // view.
                    var self = bindable as ProgramTopicStepDialogView;
                    self.UpdateTopicView(oldV as ProgramTopicItem, newV as ProgramTopicItem);
                });

        /// <summary>
        /// Executed when a row is released, with that row's quiz id as the parameter; it must be
        /// set before any row is tapped, because the handler executes it without a null check.
        /// </summary>
        public static BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create("ItemTappedCommand", typeof(System.Windows.Input.ICommand),
                typeof(ProgramTopicStepDialogView),
                null);
        
        private static readonly BindableProperty TopicDocProperty =
            BindableProperty.Create("TopicDoc", typeof(object), typeof(ProgramTopicStepDialogView), null);

        /// <summary>
        /// Maps each row container to its quiz id, because the touch handler receives only the
        /// sender. It is replaced on every topic change.
        /// </summary>
        protected Dictionary<StackLayout, string> dialogLookup;

        public System.Windows.Input.ICommand ItemTappedCommand
        {
            get { return (System.Windows.Input.ICommand) GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public ProgramTopicStepDialogView()
        {
            InitializeComponent();
        }

        public ProgramTopicItem TopicItemData
        {
            get { return (ProgramTopicItem) GetValue(TopicItemProperty); }
            set{ SetValue(TopicItemProperty, value); }
        }
        public dynamic TopicDoc
        {
            get { return GetValue(TopicDocProperty); }
            set{ SetValue(TopicDocProperty, (object) value); }
        }

        /// <summary>
        /// Rebuilds from scratch and never reads oldProgramTopic. For a topic that is not a
        /// DialogHeader, or whose DialogObjs is null, the container stays empty and only the title
        /// changes; a null topic also clears the title.
        /// </summary>
        private void UpdateTopicView(ProgramTopicItem oldProgramTopic, ProgramTopicItem newProgramTopic)
        {
            // A fresh dictionary keeps the ids of the previous topic's discarded rows from being
            // found.
            dialogLookup = new Dictionary<StackLayout, string>();
            QuestionContainer.Children.Clear();
            
            var topicDoc = newProgramTopic as DialogHeader;
            if (topicDoc != null && topicDoc.DialogObjs != null)
            {
                // The foreach casts each element to DisplayedQuiz, so an element of any other type
                // throws InvalidCastException.
                foreach (DisplayedQuiz quiz in topicDoc.DialogObjs)
                {
                    // main container
                    var container = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0
                    };
                
                    // question text
                    var question = new BDLabel()
                    {
                        TextType = TextType.Html,
                        Text = quiz.Headline,
                        Style = (Style) Application.Current.Resources["Font16Primary2LabelStyle"],
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        InputTransparent = true,
                        AutomationId = "QuestionTitle",
                        Margin = new Thickness(0, 26, 24, 26)
                    };
                    
                    //chevron
                    var chevron = new BDImage()
                    {
                        Source = "md_chevron_right.svg",
                        HeightRequest = 18,
                        WidthRequest = 9,
                        TintColor = (Color)Application.Current.Resources["DefaultTextColor"],
                        InputTransparent = true,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0.0f, 0.0f, 24f, 0.0f),
                    };
                    
                    var divider = new BoxView
                    {
                        Style = (Style)Application.Current.Resources["GrayDividerBoxView"]
                    };
                    
                    container.Children.Add(question);
                    container.Children.Add(chevron);
                    QuestionContainer.Children.Add(container);
                    QuestionContainer.Children.Add(divider);
    
                    // The label and chevron are input transparent, so touches land on the row
                    // container, and that container is the sender the handler uses as its lookup
                    // key.
                    var touchEffect = new TouchEffect();
                    touchEffect.Capture = true;
                    touchEffect.TouchAction += TouchDialogQuestionHandler;
                    container.Effects.Add(touchEffect);
                    
                    // Each container is new, so Add never hits a duplicate key, even when two
                    // quizzes share an id.
                    dialogLookup.Add(container, quiz.Id);
                }
            }

            TitleField.Text = newProgramTopic?.Label;
        }

        private void TouchDialogQuestionHandler(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                // Dims the row to 0.5, then schedules a reset to full opacity after 10 ms on the
                // main thread; returning false makes the timer fire only once.
                case TouchActionType.Pressed:
                    if (sender is View view)
                    {
                        view.Opacity = 0.5;
                        Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                view.Opacity = 1;
                            });

                            return false;
                        });
                    }

                    break;
                case TouchActionType.Released:
                    if (sender is View)
                    {
                        ((View)sender).Opacity = 1;
                    }

                    // The sender is the row container, so it is a key in dialogLookup; any other
                    // sender would throw KeyNotFoundException.
                    var quizId = dialogLookup[sender as StackLayout];
                    ItemTappedCommand.Execute(quizId);
                    break;
                // Any other touch type restores full opacity without executing the command.
                default:
                    if (sender is View)
                    {
                        ((View)sender).Opacity = 1;
                    }
                    break;
            }
        }
    }
}
