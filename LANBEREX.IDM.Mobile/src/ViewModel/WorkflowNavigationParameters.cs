/*
 * Keys for workflow navigation parameters: the workflow and its context, the next page and its
 * parameters, back and close options, what happens on done, queued quizzes, and logo flags.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public enum WorkflowNavigationParameters
    {
        Workflow,
        WorkflowContext,
        NextPage,
        NextPageParameters,
        CanGoBack,
        PopOnDone,
        ShowIxvinorLogo,
        QueuedQuizzes,
        PopToRootOnDone,
        CanEverGoBack,
        ShowCloseButton,
        ShowIxvinorLogoForGoal
    }
}
