/*
 * Drives the food swap landing page: it reads content id, greeting format and title from the
 * navigation parameters, shows the greeting at once without a name, then starts two independent
 * asynchronous loads. One fetches the user document to put the user's name into the greeting; the
 * other fetches the workflow whose root prompt becomes the intro text. Choosing a food from the
 * workflow navigates to the detail page with that choice's content id and text.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class FoodSwapPageViewModel : BaseRalrenorViewModel
    {
	    private string _titleText;
	    private string _greetingText;
	    private string _introText;
        private WorkflowDoc _workflow;

        public ExclusiveRelayCommand<DynamicChoice> ViewFoodSwapArticleCommand { get; private set; }

        public FoodSwapPageViewModel()
        {
            ViewFoodSwapArticleCommand = new ExclusiveRelayCommand<DynamicChoice>((food) =>
            {
                ViewFoodSwapArticle(food);
            });
        }

        public override void OnNavigationStarted(object parameters)
        {
            // Parameters are cast and read before the base call, so a missing key or a dictionary
            // of another type throws before base navigation handling runs.
            var paramDict = (Dictionary<string, string>)parameters;
            var contentId = paramDict["contentId"];
            var greeting = paramDict["greeting"];
            var title = paramDict["title"];

            base.OnNavigationStarted(parameters);

            // The greeting is a format string with a {0} slot for the name; formatting it with an
            // empty string shows it right away, so a greeting of "Hi{0}!" reads "Hi!" until the
            // user document arrives.
            GreetingText = String.Format(greeting, "");

            TitleText = title;

            // If the user profile service is null, the greeting text keeps no name.
            UserProfileService?.GetUserDoc().ContinueWith(task =>
            {
                if (task != null)
                {
                    if (task.Exception != null)
                    {
                        LogError($"Error getting user doc", task.Exception);
                    }
                    else
                    {
                        var user = task.Result;

                        var username = user.InformalGivenName;

                        // InformalGivenName is preferred and NickName is the fallback when it is
                        // null or whitespace; a found name gets a leading space, so "Sam" turns
                        // "Hi{0}!" into "Hi Sam!".
                        if (String.IsNullOrWhiteSpace(username))
                        {
                            username = user.NickName;
                        }

                        if (!String.IsNullOrEmpty(username))
                        {
                            username = $" {username}";
                        }
                        else
                        {
                            username = "";
                        }

                        GreetingText = String.Format(greeting, username);
                    }
                }
            });

            ContentService.FindContentById<WorkflowDoc>(contentId).ContinueWith(task =>
            {
                if (task != null)
                {
                    if (task.Exception != null)
                    {
                        LogError($"Error getting food swap workflow", task.Exception);
                    }
                    else
                    {
                        Workflow = task.Result;
                    }
                }
            });
        }

        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                RaisePropertyChanged(nameof(TitleText));
            }
        }

        public string GreetingText
        {
            get => _greetingText;
            set
            {
                _greetingText = value;
                RaisePropertyChanged(nameof(GreetingText));
            }
        }

		public string IntroText
		{
			get => _introText;
			set
			{
				_introText = value;
				RaisePropertyChanged(nameof(IntroText));
			}
		}

        public WorkflowDoc Workflow
        {
            get => _workflow;
            set
            {
                _workflow = value;
                // IntroText changes only when the workflow has a root with a choices list;
                // otherwise it keeps its earlier value.
                if (_workflow?.Root != null && _workflow.Root.Choices != null)
                {
                    IntroText = _workflow.Root.PlainTextPrompt;
                }

                RaisePropertyChanged(nameof(Workflow));
            }
        }

        private void ViewFoodSwapArticle(DynamicChoice food)
        {
            // The keys "contentId" and "title" must match the ones FoodSwapDetailViewModel reads,
            // since it throws on a missing key.
            this.navigationService.NavigateTo<FoodSwapDetailViewModel>(new Dictionary<string, string>
            {
                { "contentId", food.ContentContextId },
                { "title", food.PlainText }
            });
        }
    }
}
