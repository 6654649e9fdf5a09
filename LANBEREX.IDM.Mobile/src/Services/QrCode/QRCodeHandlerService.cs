/*
 * Turns a scanned QR value into a workflow dialog. The value is resolved through a reference table
 * kept in the local repository, then through the content selector service into a quiz, and the
 * quiz is shown by going to the workflow page. A parse that finds nothing and a program topic that
 * is already active both reach the caller as QRParsingException with a localized message. Problems
 * while navigating are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.ViewModel;

namespace LANBEREX.IDM.Mobile.Services.QrCode
{
    public class QRCodeHandlerService : ServiceBase, IQRCodeHandler
    {
        private readonly IContentSelectorService _contentSelectorService;
        private readonly IFeatureEnabledService _featureEnabledService;

        public QRCodeHandlerService(IErrorHandler errorHandler, IContentSelectorService contentSelectorService, IFeatureEnabledService featureEnabledService)
            : base(errorHandler)
        {
            _contentSelectorService = contentSelectorService;
            _featureEnabledService = featureEnabledService;
        }

        public async Task HandleQRCodeAction(string scannedQRValue)
        {
            DisplayedQuiz qrDisplayDialog = await ParseQRCode(scannedQRValue);

            // ParseQRCode turns every failure into null, so any lookup, selector or parse error
            // ends up here as the generic parsing message.
            if (qrDisplayDialog == null)
            {
                throw new QRParsingException(AppResources.QRParsingErrorMessage);
            }

            var isActive = await _featureEnabledService.IsProgramTopicActive(qrDisplayDialog.Workflow.ContentId);
            // An active topic counts as already scanned, so the dialog is not shown again.
            if (isActive)
            {
                throw new QRParsingException(AppResources.AlreadyScannedQRErrorMessage);
            }

            DisplayQRWorkflowDialog(qrDisplayDialog);
        }

        private void DisplayQRWorkflowDialog(DisplayedQuiz qrDisplayDialog)
        {
            try
            {
                var classParameterLookup = new Dictionary<WorkflowNavigationParameters, object>();
                // The close button is hidden and back navigation is turned off, so the workflow
                // page cannot be left through those controls.
                classParameterLookup.Add(WorkflowNavigationParameters.Workflow, qrDisplayDialog);
                classParameterLookup.Add(WorkflowNavigationParameters.ShowCloseButton, false);
                classParameterLookup.Add(WorkflowNavigationParameters.CanGoBack, false);

                NavigationService.NavigateTo<WorkflowPageViewModel>(classParameterLookup);
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to preprocess QR dialog", ex);
            }
        }

        private async Task<DisplayedQuiz> ParseQRCode(string scannedValue)
        {
            try
            {
                // Sorts the value into URI or plain text; a URI value returns null, which the
                // caller reports as a parsing error.
                var techResult = new ScannedCode(scannedValue);

                string foundScannableValue = string.Empty;
                
                // at this point, all of our use cases weed out if the value scanned was either 
                // a deeplink or a valid http address 
                if (techResult.IsUri)
                {
                    return null;
                }
                else
                {
                    // plain QR code case
                    var referenceLookup = Repo.GetAllDocumentsOfType<LANBEREX.Docstore.Models.ReferenceLookup>().FirstOrDefault();
                    
                    var referenceValues = new List<LANBEREX.Docstore.Models.ReferenceLookup.ReferenceLookupValue>();
                    if (referenceLookup.Lut.TryGetValue(scannedValue, out referenceValues))
                    {
                        // Only the first entry's ValueContextIds is used, and that id is then
                        // handed to the content selector.
                        foundScannableValue = referenceValues[0]?.ValueContextIds;
                    }

                    // Covers both a value missing from the table and an entry with no context ids.
                    if (string.IsNullOrEmpty(foundScannableValue))
                    {
                        return null;
                    }
                }

                return await _contentSelectorService.GetDisplayedQuiz(foundScannableValue);
            }
            catch (Exception ex)
            {
                // Every exception is logged with the scanned value and turned into null, so the
                // caller never sees the original exception.
                LogError("Error while attempting to parsing QR code- " + scannedValue, ex);
                return null;
            }
        }
    }

    /// <summary>
    /// Thrown by HandleQRCodeAction with messages from the app resources, so the caller can tell QR
    /// failures apart from other errors.
    /// </summary>
    public class QRParsingException : Exception
    {
        public QRParsingException()
        {
            ;
        }

        public QRParsingException(string message) : base(message)
        {
            ;
        }
    }
}
