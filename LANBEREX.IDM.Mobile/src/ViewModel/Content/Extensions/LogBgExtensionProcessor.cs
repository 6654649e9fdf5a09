using System;
using System.Globalization;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using CommonServiceLocator;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Log bg extension processor.
    /// </summary>
    public class LogBgExtensionProcessor : BaseExtensionProcessor<BGValue>
    {
        /// <summary>
        /// The deep link handler.
        /// </summary>
        protected IDeepLinkHandler deepLinkHandler;

        /// <summary>
        /// The preferences service.
        /// </summary>
        protected IAppPreferencesService _preferencesService;

        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "logbg";
            }
        }

        /// <summary>
        /// Initializes a new instance of the LogBgExtensionProcessor
        /// </summary>
        public LogBgExtensionProcessor()
        {
            var services = ServiceLocator.Current;
            deepLinkHandler = services.GetInstance<IDeepLinkHandler>();
            _preferencesService = services.GetInstance<IAppPreferencesService>();
        }

        /// <summary>
        /// Executes the extension - enqueuing it within the processor
        /// </summary>
        /// <returns>A serialzed payload for an extension key within a message that OUF can parse.</returns>
        /// <param name="node">Node that contains the extension listed.</param>
        /// <param name="extension">An extension, with values pulled from a DynamicChoice node.</param>
        /// <param name="state">State.</param>
        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                        BaseWorkflowNode node,
                        Extension extension,
                        WorkflowModelState state
                    )
        {
            // Readings are taken only from DynamicChoice nodes; any other node returns a null task
            // rather than a payload.
            if (node == null || !(node is DynamicChoice))
            {
                return null;
            }

            var choice = node as DynamicChoice;
            if (choice.LocalData != null && choice.LocalData.ContainsKey(DataFieldNames.BG_VALUE))
            {
                var bg = new BGValue();
                // A reading keeps its decimal part, such as 5.5 mmol/L. The DATETIME_VALUE key is
                // read without a presence check, so a missing date throws.
                bg.Value = Convert.ToDecimal(choice.LocalData[DataFieldNames.BG_VALUE], CultureInfo.InvariantCulture);
                bg.Date = DateTimeOffset.Parse(choice.LocalData[DataFieldNames.DATETIME_VALUE].ToString());

                AddQueuedValue(bg);
            }

            return base.EnqueueExtensionTask(node, extension, state);
        }

        /// <summary>
        /// Collects the queued values within the extension and executes the action
        /// </summary>
        /// <returns>The queue.</returns>
        public override async Task ExecuteQueue(
                        WorkflowModelState state,
                        ExtensionArguments args = null
                    )
        {
            var msgQueue = IoCRegistry.Locate<IMessageQueue>();
            var service = IoCRegistry.Locate<IPersonalDataService>();

            var values = GetAllQueuedValues();

            var dataChangedMsg = new LogDataChangedMessage();
            dataChangedMsg.ActionType = ActionType.ADD;
            dataChangedMsg.DataTypes.Add(Enums.LogDataType.BLOOD_GLUCOSE);

            var tasks = new List<Task>();

            if (values != null)
            {                
                // The preferred unit is fetched once and applied to every queued reading. No
                // reading is logged without a unit.
                var bgUnit = _preferencesService.GetPreferredBgUnit();
                if (bgUnit == null)
                {
                    throw new Exception("Refusing to guess a BG unit and not available in preferences");
                }

                foreach (var value in values)
                {
                    tasks.Add(service.LogBloodGlucoseLevel(new Docstore.Models.BDQuantity(value.Value, bgUnit), value.Date));
                    dataChangedMsg.Timestamps.Add(value.Date);
                }
            }

            if (tasks.Count > 0)
            {
                //Make sure we send the above event after we've written to the DB.
                Task.WhenAll(tasks).ContinueWith(task =>
                {
                    msgQueue.Send(dataChangedMsg);
                }).ContinueWithExceptionLogging("Error logging bg");
            }
        }
    }

    /// <summary>
    /// Value object of the bg value
    /// </summary>
    public class BGValue
    {
        /// <summary>
        /// The date.
        /// </summary>
        public DateTimeOffset Date;

        /// <summary>
        /// The value.
        /// </summary>
        public decimal Value;
    }
}
