/*
 * Queues the plain text of each DynamicChoice node this processor is asked to handle, then sends
 * it as a single ChatPostMessage through the message queue when ExecuteQueue runs. Each queued
 * text overwrites the previous one, so the message carries the last one queued.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public class ChatPostExtensionProcessor : BaseExtensionProcessor<TempChatMessage>
    {
        public override string ActionKey
        {
            get { return "chatpost"; }
        }

        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(BaseWorkflowNode node, Extension extension, WorkflowModelState state)
        {
            // Only DynamicChoice nodes have text to post, so other nodes queue nothing.
            if (node == null || !(node is DynamicChoice))
            {
                return null;
            }
            var dchoice = node as DynamicChoice;
            var value = new TempChatMessage();
            value.MessageText = dchoice.PlainText;
            AddQueuedValue(value);
            // The base overload forwards to the two-argument EnqueueExtensionTask with null
            // arguments, which this class does not override, so the result is the extension's Id,
            // ContentContextId and values.
            return base.EnqueueExtensionTask(node, extension, state);
        }

        public override async Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            var messageQueue = IoCRegistry.Locate<IMessageQueue>(true);
            var message = new ChatPostMessage();

            List<TempChatMessage> values = GetAllQueuedValues();
            if (values != null)
            {
                foreach (var value in values)
                {
                    message.MessageText = value.MessageText;
                }
            }
            // Nothing is sent when the queue is empty or the last queued text is null or empty.
            if (!string.IsNullOrEmpty(message.MessageText))
            {
                messageQueue.Send(message);
            }
            return;
        }
    }

    public class TempChatMessage
    {
        public string MessageText;
    }
}
