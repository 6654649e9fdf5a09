using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Exceptions;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Chat;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Content;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using DocstoreContent = LANBEREX.Docstore.Content;
using enumAttachmentType = LANBEREX.Docstore.Models.enumAttachmentType;
using LANBEREX.IDM.Mobile.Resources;

namespace LANBEREX.IDM.Mobile.ViewModel
{
	public class RalrenorChatViewModel : BaseBottomlessViewModel
	{
		private IChatService chatService => IoCRegistry.Locate<IChatService>();
		/// <summary>
		/// Timestamps all messages in the conversation if the 
		/// messages are posted at least this many minutes apart. 
		/// </summary>
		private static readonly int MESSAGE_TIMESTAMP_CLUSTER_LIMIT = 120;
		/// <summary>
		/// Maximum number of messages to keep in the message list
		/// </summary>
		private static readonly int MAX_MESSAGE_COUNT = 30;

		private readonly SemaphoreSlim messageSemaphore = new SemaphoreSlim(1, 1);

		private bool isSettingUpWorflow = false;
		protected WorkflowModel workflowModel;

		public ExclusiveAsyncCommand PollConversationCommand { get; private set; }
		public ExclusiveRelayCommand<string> PostMessageCommand { get; private set; }
		public ExclusiveAsyncCommand PostMessageObjectCommand { get; private set; }
		public ExclusiveRelayCommand<MessageAttachment> PostChoiceCommand { get; private set; }
		public ExclusiveAsyncCommand AddTutorialIfRequiredCommand { get; private set; }
		public RelayCommand<bool> SendBookmarkAnalyticsCommand { get; private set; }

		public event EventHandler<ChatEventArgs> RaiseChatEvent;

		private Conversation _Conversation;
		private bool _isWaitingForChatResponse;
		private bool _Connected;
		private string _bookmarkArticle;
		private string _unbookmarkArticle;

		public Conversation Conversation
		{
			get { return _Conversation; }
		}

		public List<Message> Messages
		{
			get
			{
				return _Conversation?.Messages;
			}
		}

		public bool IsWaitingForChatResponse
		{
			get
			{
				return _isWaitingForChatResponse;
			}
			private set
			{
				Set(ref _isWaitingForChatResponse, value);
			}
		}

		protected long CurrentWorkflowMessageId = 0L;

		public bool Connected { get { return _Connected; } }

		public string BookmarkArticle
		{
			get { return _bookmarkArticle; }
			set { _bookmarkArticle = value; }
		}

		public string UnbookmarkArticle
		{
			get { return _unbookmarkArticle; }
			set { _unbookmarkArticle = value; }
		}

		public RalrenorChatViewModel() : base()
		{
			PollConversationCommand = new ExclusiveAsyncCommand((args) => { return PollConversation(); });
			PostMessageCommand = new ExclusiveRelayCommand<string>(PostMessage);
			PostMessageObjectCommand = new ExclusiveAsyncCommand((arg) => PostMessageObject(arg as Message));
			PostChoiceCommand = new ExclusiveRelayCommand<MessageAttachment>(PostChoice);
			AddTutorialIfRequiredCommand = new ExclusiveAsyncCommand((arg) => AddTutorialIfRequired());
			SendBookmarkAnalyticsCommand = new RelayCommand<bool>(SendBookmarkAnalytics);
			workflowModel = IoCRegistry.Locate<WorkflowModel>(false, false);
			if (null == workflowModel)
			{
				IoCRegistry.Register<WorkflowModel>();
				workflowModel = IoCRegistry.Locate<WorkflowModel>();
			}
			workflowModel.PropertyChanged += OnViewModelPropertyChanged;
			connectivity.ConnectivityChanged += ConnectivityService_ConnectivityChanged;
			_Connected = connectivity.IsConnected;
			messageQueue.Register<BookmankArticleMessage>(this, OnBookmarkArticleMessage);
			messageQueue.Register<ChatPostMessage>(this, OnChatPostMessage);
		}

		public override void Cleanup()
		{
			_Conversation = null;
			isSettingUpWorflow = false;
			base.Cleanup();
		}

		/// <summary>
		/// Blocks while it loads the user doc, trying up to 9 times, which is attempts 0 through 8.
		/// It goes back if no doc is found. A Message parameter is posted as it is. A string
		/// parameter becomes a link message whose WorkflowContentId is that string.
		/// </summary>
		public override void OnNavigationStarted(object parameters)
		{
			base.OnNavigationStarted(parameters);

			// Retry up to 8 times
			var maxAttempts = 8;

			// Ensure user doc exists, retry a few times or fail and navigate home
			IdmUser userDoc = null;
			for (int currentAttempt = 0; currentAttempt <= maxAttempts; currentAttempt++)
			{
				userDoc = UserProfileService.GetUserDoc().GetAwaiter().GetResult();
				if (null != userDoc)
				{
					break;
				}
			}

			if (null == userDoc)
			{
				navigationService.GoBack();
				return;
			}

			// Ensure conversation has been initialized
			Message inputMessage = null;
			if (parameters is Message)
			{
				inputMessage = (Message)parameters;
			} else if(parameters is string)
			{
				inputMessage = new Message()
				{
					AuthorId = "",
					IsUserMessage = false,
					Attachments = new List<MessageAttachment>()
					{
						new MessageAttachment() {
							Type = enumAttachmentType.Link,
							BindData = new Dictionary<string, string>()
							{
								{ enumBindingFields.WorkflowContentId.ToString(), (string)parameters }
							}
						}
					}
				};
			}
			// When there is no conversation yet, the steps run in this order: poll, then the
			// tutorial, then the initial message. The initial message is only handled if both
			// earlier steps succeed.
			if (Conversation == null)
			{
				// Note - This branch of the if should never be hit in practice since we pull
				// the remote conversation and poll it moments before we enter this view
				PollConversation().ContinueWith((task) =>
				{
					if (null != task)
					{
						if (task.Exception != null)
						{
							LogError("Unable to start conversation", task.Exception);
						}
						else
						{
							AddTutorialIfRequired().ContinueWith((addTutorialTask) =>
							{
								if (null != addTutorialTask)
								{
									if (addTutorialTask.Exception != null)
									{
										LogError("Error adding chat intro message", addTutorialTask.Exception);
									}
									else
									{
										HandleInitialMessage(inputMessage);
									}
								}
							});
						}
					}
				});
			}
			else
			{
				HandleInitialMessage(inputMessage);
			}
		}

		/// <summary>
		/// Called when navigating to the chat window, there may be an initial message to post
		/// post directly from an AMA question on a content view screen
		/// </summary>
		/// <param name="message"></param>
		private void HandleInitialMessage(Message message)
		{
			if (null != message)
			{
				LANBEREX.Common.Mobile.Core.TaskExtensions.ContinueWithExceptionHandler(Task.Run(async () =>
				{
					if (Message.HasWorkflowAttachment(message))
					{
						await SafeAddMessage(message);
						await HandleWorkflowMessage(message);
					}
					else
					{
						// A message without workflow data is sent as text taken from its first
						// attachment. It throws if there are no attachments.
						PostMessage(message.Attachments.ElementAt(0).Text);
					}
				}), (ex) =>
				{
					if (null != ex)
					{
						LogError("Unable to post initial message to chat", ex);
					}
				});
			}
		}

		private void ConnectivityService_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			Set(() => Connected, ref _Connected, e.IsConnected);
		}

		private void OnBookmarkArticleMessage(BookmankArticleMessage message)
		{
			// Ok to handle synchronously as long as there is not Set call to Bookmarked items in subscribers
			if(message.Bookmarked)
			{
				Set(() => BookmarkArticle, ref _bookmarkArticle, message.ContentId);
				RaisePropertyChanged(nameof(BookmarkArticle));
			}
			else
			{
				Set(() => UnbookmarkArticle, ref _unbookmarkArticle, message.ContentId);
				RaisePropertyChanged(nameof(UnbookmarkArticle));
			}
		}

		private void OnChatPostMessage(ChatPostMessage message)
		{
			PostMessageWithOptions(message.MessageText, false);
		}

		private async Task AddTutorialIfRequired()
		{
			// This is true only when Messages exists and is empty. A null conversation adds no
			// tutorial.
			if (Messages?.Count == 0)
			{
				var inputMessage = new Message()
				{
					AuthorId = ChatService.CHAT_BOT_NAME,
					DateTime = DateTimeOffset.Now,
					Attachments = new List<MessageAttachment>()
					{
						new MessageAttachment() { Type = enumAttachmentType.Text, Text = AppResources.ChatTutorial}
					}
				};

				await SafeAddMessage(inputMessage, true);
			}
		}

		private void SendBookmarkAnalytics(bool saved)
		{
			analyticsService.TrackEventInBackground(saved 
				? "Chat - Save Content Article" 
				: "Chat - Removed Save Content Article");
		}

		/**
		 * Clear messages and get conversation from remote
		 */
		private async Task PollConversation()
		{
			await messageSemaphore.WaitAsync();
			try
			{
				IsReady = false;
				// This local shadows the field. The field is set only through Set below, so
				// bindings are notified.
				var _Conversation = await chatService?.GetConversation();

				// Keeps only the newest MAX_MESSAGE_COUNT messages. For example, 45 messages drop
				// the first 15, which leaves 30.
				if (_Conversation?.Messages?.Count > MAX_MESSAGE_COUNT)
				{
					_Conversation.Messages.RemoveRange(0, _Conversation.Messages.Count - MAX_MESSAGE_COUNT);
				}

				// A null conversation from the service throws here, and the general catch logs it.
				// IsReady is still restored in finally.
				SetTimestamps(_Conversation.Messages);
				Set(() => Conversation, ref this._Conversation, _Conversation);

				// Fire callback to update view if/when necessary
				OnRaiseChatEvent(new ChatEventArgs(ChatEventType.ConversationRefreshed, -1, null, true));
			}
			catch(AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not retrieve conversation", ex );
			}
			finally
			{
				messageSemaphore.Release();
				IsReady = true;
			}
		}

		/// <summary>
		/// Iterate through messages to find the workflow node metadata insert to locate the content ID for
		/// the parent dialog of this choice 
		/// </summary>
		/// <param name="toFind"></param>
		/// <returns></returns>
		protected MessageAttachment GetRootWorkflowDataForAttachement(MessageAttachment toFind)
		{
			bool didFind = false;
			int rootCounter = 0;
			for (; rootCounter < Conversation.Messages.Count && !didFind; rootCounter++)
			{
				Message searchMessage = Conversation.Messages[rootCounter];
				for (int attachmentCounter = 0; attachmentCounter < searchMessage.Attachments.Count && !didFind; attachmentCounter++)
				{
					MessageAttachment searchAttachment = searchMessage.Attachments[attachmentCounter];
					// This is a reference comparison, so toFind must be the same instance that is
					// stored in Conversation.Messages. An equal copy is never matched.
					if (toFind == searchAttachment)
					{
						didFind = true;
						// Undoes the outer loop's increment so that rootCounter points at the
						// message that holds the match. The upward search then begins at that
						// message itself.
						rootCounter--;
					}
				}
			}
			// Guards against rootCounter running past the end. When nothing is found the loop ends
			// with rootCounter equal to Count. In that case didFind is false and the while loop is
			// skipped anyway.
			if(rootCounter >= Conversation.Messages.Count)
			{
				rootCounter = Conversation.Messages.Count - 1;
			}
			// Continue going up until attachment has metadata
			while (rootCounter >= 0 && didFind)
			{
				Message component = Conversation.Messages[rootCounter];
				for (int attachmentCounter = 0; attachmentCounter < component.Attachments.Count; attachmentCounter++)
				{
					MessageAttachment candidate = component.Attachments[attachmentCounter];
					if (candidate.BindData != null)
					{
						if (candidate.BindData.ContainsKey(enumBindingFields.WorkflowContentId.ToString()))
						{
							// Found the attachment we want, return it
							return candidate;
						}
					}
				}
				rootCounter--;
			}

			return null;
		}

		/// <summary>
		/// Handles a tap on a quick-reply choice. The whole method runs under messageSemaphore.
		/// Because it is async void, any exception that is not caught here is not returned to the
		/// command.
		/// </summary>
		private async void PostChoice(MessageAttachment attachment)
		{
			await messageSemaphore.WaitAsync();
			try
			{
				if (null != attachment)
				{
					if (null != attachment.BindData)
					{
						if (attachment.BindData.ContainsKey(enumBindingFields.ChoiceId.ToString()))
						{
							errorHandler.LogInfo(this, "Executing choice for chat: " + attachment.BindData[enumBindingFields.ChoiceId.ToString()]);
							attachment.IsUserSelection = true;

							// Get the actual parent dialog bind data
							MessageAttachment rootAttachment = GetRootWorkflowDataForAttachement(attachment);
							if (null == rootAttachment)
							{
								Logging.Warn("Root attachment is null, can't select choice");
							}

							// The workflow is reused only when the model already knows this choice
							// and was loaded for the same parent message. In every other case it
							// is reloaded from the root attachment.
							if (workflowModel != null && workflowModel.HasChoice(attachment.BindData[enumBindingFields.ChoiceId.ToString()])
								&& CurrentWorkflowMessageId == rootAttachment?.ParentMessageId)
							{
							}
							else
							{ //workflow doesn't exist or is going to change, load the one we know about
								// rootAttachment may be null here, since the warning above does
								// not return. The BindData access then throws, and the outer catch
								// logs it.
								if (null != rootAttachment.BindData)
								{
									string workflowContentId = rootAttachment.BindData[enumBindingFields.WorkflowContentId.ToString()];
									string deserializedData = null;
									string serializedData = null;
									if (rootAttachment.BindData.ContainsKey(enumBindingFields.ContentSlug.ToString()))
									{
										serializedData = rootAttachment.BindData[enumBindingFields.ContentSlug.ToString()];
									}
									rootAttachment.BindData.TryGetValue(enumBindingFields.DynamicWorkflowData.ToString(), out deserializedData);
									// Start setting up the workflow
									isSettingUpWorflow = true;

									try
									{
										DialogSubstitutionData data = null;
										if (null != deserializedData)
										{
											data = JsonConvert.DeserializeObject<DialogSubstitutionData>(deserializedData);
										}
										if (null != data)
										{
											await SetupWorkflowModelForChoice(workflowContentId, data, rootAttachment.ParentMessageId);
										}
										else
										{
											await SetupWorkflowModelForChoice(workflowContentId, serializedData, rootAttachment.ParentMessageId);
										}
										// The choice carries the node it was shown on, so the
										// reloaded workflow is rewound to that node before
										// OnContinue. This lets an older choice be answered again.
										if (attachment.BindData.ContainsKey(enumBindingFields.WorkflowNodeId.ToString()))
										{
											// This workflow choice is mapped to a specific node
											// We want to make that the current node instead of progressing from
											// the previous node
											DocstoreContent.Dialog currentDialog = workflowModel.Quiz.Dialogs.Where(
												(q) => q.ContentId == attachment.BindData[enumBindingFields.WorkflowNodeId.ToString()]
											).FirstOrDefault();

											// If we got a valid workflow node mapping from the bind data, make it the current node
											if (null != currentDialog)
											{
												workflowModel.SetCurrentNode(currentDialog);
											}
										}
										// Progress to the next node of the workflow and display the quick response
										// choices in the chat UI for this node
										await workflowModel.OnContinue();
									}
									catch (Exception e)
									{
										Logging.LogExceptionAndUploadToRaygun("Error updating workflow", e);
									}
									finally
									{
										// Done setting up the new workflow
										isSettingUpWorflow = false;
									}
								}
							}
							
							// Mark the chosen selection as chosen in the workflow view model
							workflowModel.SelectChoiceById(attachment.BindData[enumBindingFields.ChoiceId.ToString()]);
							attachment.IsUserSelection = true;

							// Done doing all the things, save the conversation
							await chatService.SaveConversation(Conversation);
						}
					}
				}
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				// attachment can be null here, and a null attachment makes this log line itself
				// throw.
				LogError("Could not post quick response choice \"" + attachment.Text + "\" to remote" , e);
			} finally
			{
				messageSemaphore.Release();
			}
		}

		/**
		 * Post a message to the bot to the chat bot with an object payload rather than text
		 */
		private async Task PostMessageObject(Message message)
		{
			if(Message.HasWorkflowAttachment(message))
			{
				await SafeAddMessage(message);
				// User clicked a workflow link, handle message display
				await HandleWorkflowMessage(message);
			}
			else
			{ // Did not have any workflow metadata attached, hand it off to the chat service
				PostMessage(message.Attachments.ElementAt(0).Text);
			}
		}

		/// <summary>
		/// Message that displays a bunch of ... while we are waiting for a response
		/// after posting a message
		/// </summary>
		/// <returns></returns>
		private Message BuildWaitingMessage()
		{
			return new Message()
			{
				IsResponsePlaceholder = true,
				DateTime = DateTimeOffset.Now,
				Attachments = {
					new MessageAttachment() {
						Text = "..."
					}
				}
			};
		}

		private void PostMessage(string messageText)
		{
			PostMessageWithOptions(messageText);
		}

		/// <summary>
		/// Adds the user's text, which can be skipped with showPostMessage, and a "..."
		/// placeholder. It then swaps the placeholder for the bot reply and saves. Blank or
		/// whitespace text is ignored before the semaphore is taken.
		/// </summary>
		private async void PostMessageWithOptions(string messageText, bool showPostMessage = true)
		{
			LogInfo("PostMessage: " + messageText);

			if (string.IsNullOrWhiteSpace(messageText))
			{
				return;
			}

			Message response = null;
			Message waitingMessage = null;
			try
			{
				// Release happens at the end of finally. If WaitAsync itself threw, the release
				// would still run.
				await messageSemaphore.WaitAsync();

				if (showPostMessage)
				{
					UnsafeAddMessage(await BuildMessageFromText(messageText));
				}

				SetTimestamps(Conversation.Messages);

				IsWaitingForChatResponse = true;

				waitingMessage = BuildWaitingMessage();
				UnsafeAddMessage(waitingMessage);

				// The country is read into a local once and passed with the post.
				var country = CountryName; // For performance reasons, we cache this value and it is CPU intensive to run
				response = chatService != null ? await chatService.PostMessage(messageText, country) : null;
			}
			catch (Exception e)
			{
				LogError("Could not post message to server: " + messageText, e);
			}
			finally
			{
				// At a minimum, we want to remove the waiting message
				// We will later replace it with the actual response plus attachments
				if (null != response)
				{
					LogInfo("Adding response from " + response.AuthorId + " attachments " + response.Attachments.Count);
					// waitingMessage is found by reference. If it has already been removed,
					// IndexOf returns -1 and UnsafeReplaceMessage gets an invalid index.
					UnsafeReplaceMessage(Conversation.Messages.IndexOf(waitingMessage), response);
					// A workflow reply gets a new placeholder right away. It stays until the
					// workflow is set up after the semaphore is released.
					if (Message.HasWorkflowAttachment(response))
					{
						waitingMessage = BuildWaitingMessage();
						UnsafeAddMessage(waitingMessage);
					}

					SetTimestamps(Conversation.Messages);

					// Analytics event for question and response
					try
					{
						StringBuilder buffer = new StringBuilder();
						var analyticsData = new Dictionary<string, string>();
						var attachments = response.Attachments;
						if (attachments.Count() > 0)
						{
							foreach (MessageAttachment attachment in attachments)
							{
								// Ties each reply attachment to its parent message so that
								// GetRootWorkflowDataForAttachement can later match
								// CurrentWorkflowMessageId.
								attachment.ParentMessageId = response.MessageId;
								buffer.Append(attachment.Text);
								if (null != attachment.BindData && attachment.BindData.Count > 0)
								{
									foreach (KeyValuePair<string, string> kv in attachment.BindData)
									{
										// Dictionary.Add throws when two attachments share a
										// BindData key. The catch below then logs it, and this
										// analytics event is not sent.
										analyticsData.Add(kv.Key, kv.Value);
									}
								}
							}
						}
						analyticsData.Add("AMA Question", messageText);
						analyticsData.Add("AMA Response", buffer.ToString());

						analyticsService?.TrackEventInBackground("AMA - Response to Submitted Question", analyticsData);
					}
					catch (Exception e)
					{
						LogWarn("Could not post message to Amplitude: ChatViewModel-Response", e);
					}
				} else // Response was null
				{
					// Remove waiting message if we are not going to replace it
					if (null != Conversation && Conversation.Messages != null)
					{
						UnsafeRemoveMessage(Conversation.Messages.IndexOf(waitingMessage));
					}

					// Analytics event for question and response
					var analyticsData = new Dictionary<string, string>();
					analyticsData.Add("AMA Question", messageText);
					analyticsData.Add("AMA Response", "NULL");
					analyticsService?.TrackEventInBackground("AMA - Response to Submitted Question", analyticsData);

				}
			
				IsWaitingForChatResponse = false;

				try
				{
					await chatService.SaveConversation(Conversation);
				} catch(DocstoreConflictException<Conversation> ex)
				{
					// This shouldn't happen anymore, but let's handle it just in case
					Logging.LogExceptionAndUploadToRaygun("This shouldn't be happening, booting user to home screen and reloading messages", ex);
					// This poll is not awaited. It runs while this method still holds
					// messageSemaphore, so it waits until the Release below.
					PollConversation();
					navigationService.GoBack();
				} catch(Exception ex)
				{
					Logging.LogExceptionAndUploadToRaygun("Error saving conversation", ex);
				}
				messageSemaphore.Release();
			}

			// This runs after the semaphore is released, because SafeRemoveMessage and
			// HandleWorkflowMessage take it themselves. A null response returns false here.
			if (Message.HasWorkflowAttachment(response))
			{
				LogInfo("Response message has workflow attachment.");
				SafeRemoveMessage(Conversation.Messages.IndexOf(waitingMessage));
				// Translated response message had some workflow metadata, let workflow handler deal with it
				await HandleWorkflowMessage(response);
			}
		}

		private async Task<Message> BuildMessageFromText(string messageText)
		{
			try
			{
				var userDoc = await UserProfileService.GetUserDoc();
				Message message = new Message()
				{
					IsUserMessage = true,
					AuthorId = userDoc.Id,
					DateTime = TimeProvider.CurrentDateTime,
					Attachments = new List<MessageAttachment>()
				{
					new MessageAttachment() {
						Type = enumAttachmentType.Text,
						Text = messageText,
						EngagementContext = MessageEngagementContext.MessageSubmitted
					}
				}
				};
				return message;

			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				LogError("Could not assemble message payload for \"" + (messageText?? string.Empty) +  "\"", e);
				throw e;
			}
		}

		protected virtual void OnRaiseChatEvent(ChatEventArgs e)
		{
			EventHandler<ChatEventArgs> handler = RaiseChatEvent;

			// Event will be null if there are no subscribers
			handler?.Invoke(this, e);
		}

		/// <summary>
		/// Iterates the attachments on a message for postback choice attachments that carry no hero image
		/// and moves them to the end (bottom) of the list, so choices that link to content appear first.
		/// </summary>
		/// <param name="message"></param>
		protected void SortAttachments(Message message)
		{
			List<MessageAttachment> postbackLinksToMove = new List<MessageAttachment>();
			for (int i = 0; i < message.Attachments.Count; i++)
			{
				MessageAttachment attachment = message.Attachments[i];
				if (attachment.Type == enumAttachmentType.Postback)
				{
					if (null != attachment.BindData)
					{
						if (attachment.BindData.ContainsKey(enumBindingFields.ChoiceId.ToString()))
						{
							if (!attachment.BindData.ContainsKey(enumBindingFields.HeroImageUrl.ToString()))
							{
								postbackLinksToMove.Add(attachment);
								message.Attachments.Remove(attachment);
								i--;
							}
						}
					}
				}
			}
			if (postbackLinksToMove.Count > 0)
			{
				message.Attachments.AddRange(postbackLinksToMove);
			}
		}

		protected async Task SafeAddMessage(Message message, bool save = false)
		{
			await messageSemaphore.WaitAsync();
			try
			{
				UnsafeAddMessage(message);
				if(save)
				{
					await chatService.SaveConversation(Conversation);
				}
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not retrieve conversation", ex);
			}
			finally
			{
				messageSemaphore.Release();
			}
		}

		protected async Task SafeSetTimestamps(List<Message> messages)
		{
			await messageSemaphore.WaitAsync();

			try
			{
				SetTimestamps(messages);
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not set timestamps", ex);
			}
			finally
			{
				messageSemaphore.Release();
			}
		}

		/// <summary>
		/// The caller must hold messageSemaphore. Ids come from the highest current MessageId plus
		/// 1, so they keep growing even after messages are removed.
		/// </summary>
		protected virtual void UnsafeAddMessage(Message message)
		{
			SortAttachments(message);
			// Give each message a unique id based on number of messages in conversation
			SetMessageId(message);
			Conversation.Messages.Add(message);
			OnRaiseChatEvent(new ChatEventArgs(ChatEventType.MessageAdded, Conversation.Messages.Count - 1, message, true));
		}

		protected virtual async void SafeRemoveMessage(int index)
		{
			await messageSemaphore.WaitAsync();
			try
			{
				UnsafeRemoveMessage(index);
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not retrieve conversation", ex);
			}
			finally
			{
				messageSemaphore.Release();
			}
		}

		/// <summary>
		/// An out-of-range index fails the assertions and then returns without changing anything.
		/// This includes -1 from IndexOf.
		/// </summary>
		protected virtual void UnsafeRemoveMessage(int index)
		{
			Logging.Assert(index >= 0, "Index was less than zero");
			Logging.Assert(index < Conversation.Messages.Count, $"index {index} was out of range. Conversation had {Conversation.Messages.Count} messages");
			// In case of waiting for items that don't exist, dump
			if (index < 0 || index >= Conversation.Messages.Count)
			{
				return;
			}
			Conversation.Messages.RemoveAt(index);
			OnRaiseChatEvent(new ChatEventArgs(ChatEventType.MessageRemoved, index, null, true));
		}

		protected virtual async void SafeReplaceMessage(int index, Message newMessage)
		{
			await messageSemaphore.WaitAsync();
			try
			{
				UnsafeReplaceMessage(index, newMessage);
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not retrieve conversation", ex);
			}
			finally
			{
				messageSemaphore.Release();
			}
		}

		/// <summary>
		/// Swaps the message at index in place and keeps the old MessageId, so a reply that
		/// replaces the waiting placeholder keeps the placeholder's id. The insert comes before the
		/// remove, so the old message sits at index + 1 when it is removed. The index must be in
		/// range, or the indexer throws.
		/// </summary>
		protected virtual void UnsafeReplaceMessage(int index, Message message)
		{
			SortAttachments(message);
			SetMessageId(message, Conversation.Messages[index].MessageId);
			Conversation.Messages.Insert(index, message);
			Conversation.Messages.RemoveAt(index + 1);
			// Inform listeners that something has changed
			OnRaiseChatEvent(new ChatEventArgs(ChatEventType.MessageReplaced, index, message, true));
		}

		/// <summary>
		/// id -1 means the next id is assigned: 1 for an empty list, otherwise the current maximum
		/// plus 1. Every attachment's ParentMessageId is set to match the message id.
		/// </summary>
		private void SetMessageId(Message m, long id = -1)
		{
			try
			{
				if (id == -1 && null != Conversation && null != Conversation.Messages)
				{
					if (Conversation.Messages.Count == 0)
					{
						id = 1;
					}
					else
					{
						id = Conversation.Messages.Max((ma) => ma.MessageId) + 1;
					}
				}
				if (null != m)
				{
					m.MessageId = id;
					foreach (MessageAttachment attachment in m.Attachments)
					{
						attachment.ParentMessageId = id;
					}
				}
			}
			catch (Exception e)
			{
				LogError("Error in chat setting message ID", e);
			}
		}

		private void SetTimestamps(List<Message> messages)
		{
			if (messages is null)
			{
				return;
			}
			// Use cumulative time difference instead of separate difference
			// This ensures that we don't show a timestamp every other message if
			// it has been a few minutes
			DateTime? previousMessageDate = null;

			foreach (Message message in messages)
			{
				// Placeholders, link-only messages and choice-only messages have no Text
				// attachment. They are skipped and do not reset the cluster clock.
				if (message?.Attachments?.Any((a) => a.Type == enumAttachmentType.Text) != true)
				{
					// Do not timestamp messages without a text attachment
					continue;
				}
				DateTime thisMessageDate = message.DateTime.ToLocalTime().DateTime;
				bool hasPreviousTime = false;
				if (null == previousMessageDate)
				{
					hasPreviousTime = true;
				}
				else
				{
					// The gap is measured from the last message that got a timestamp, not from the
					// message just before. With a 120-minute limit and text messages at 0, 70 and
					// 140 minutes, only 0 and 140 get a timestamp. The test is >=, so a gap of
					// exactly 120 minutes also gets one.
					hasPreviousTime = Math.Abs((thisMessageDate - previousMessageDate.Value).TotalMinutes) >= MESSAGE_TIMESTAMP_CLUSTER_LIMIT;
				}
				if (hasPreviousTime)
				{
					BuildTimestampMessage(message, thisMessageDate);
					previousMessageDate = thisMessageDate;
				}
			}
		}

		private void BuildTimestampMessage(Message message, DateTime dt)
		{
			// ie, 5:21 PM, 12:01 AM
			string ampm = (dt.Hour < 12 || dt.Hour == 24) ? "AM" : "PM";
			int hour = dt.Hour == 0 ? 12 : (dt.Hour <= 12 ? dt.Hour : dt.Hour - 12);
			string time = $"{hour}:{dt.Minute:D2} {ampm}";

			var todayLocalTime = TimeProvider.CurrentDateTime;

			if (dt.Date.Equals(todayLocalTime.Date))
			{
				var todayName = AppResources.TodayString;
				message.TimestampText = string.Format(AppResources.TimestampMessageThisWeek, todayName, time);
			}
			else if (dt.Date.Equals(todayLocalTime.AddDays(-1).Date))
			{
				var yesterdayName = AppResources.YesterdayString;
				message.TimestampText = string.Format(AppResources.TimestampMessageThisWeek, yesterdayName, time);
			}
			else
			{
				var dayName = BundleResourceManager.Translate(Enum.GetName(typeof(DayOfWeek), dt.DayOfWeek) + "Long");
				// Dates that differ by 7 or more whole days also show the month and day. Closer
				// dates show only the weekday name.
				if (Math.Abs((dt - todayLocalTime).Days) >= 7)
				{
					string dateName = dt.ToString("MMM d").ToTitleCase();
					message.TimestampText = string.Format(AppResources.TimestampMessage, dayName, dateName, time);
				}
				else
				{
					message.TimestampText = dayName + " " + time;
					message.TimestampText = string.Format(AppResources.TimestampMessageThisWeek, dayName, time);
				}
			}
		}

		/// <summary>
		/// Collects workflow fields from every Link attachment, and later attachments overwrite
		/// earlier ones. A WorkflowContentId takes precedence over SerializedDynamicWorkflow. When
		/// both DynamicWorkflowData and a content slug are present, DynamicWorkflowData wins.
		/// </summary>
		public async Task HandleWorkflowMessage(Message message)
		{
			string workflowContentId = null;
			string contentSlug = null;
			string serializedData = null;
			string serializedWorkflowData = null;
			for (int i = 0; i < message?.Attachments?.Count; i++)
			{
				// Linked content attachments will store binding information that we can use to fire off a workflow
				if (message.Attachments[i].Type == enumAttachmentType.Link)
				{
					IDictionary<string, string> bindData = message.Attachments[i].BindData;
					// A Link attachment with null BindData throws here.
					if (bindData.ContainsKey(enumBindingFields.WorkflowContentId.ToString()))
					{
						workflowContentId = bindData[enumBindingFields.WorkflowContentId.ToString()];
					}
					if (bindData.ContainsKey(enumBindingFields.ContentSlug.ToString()))
					{
						contentSlug = bindData[enumBindingFields.ContentSlug.ToString()];
					}
					if (bindData.ContainsKey(enumBindingFields.DynamicWorkflowData.ToString()))
					{
						serializedData = bindData[enumBindingFields.DynamicWorkflowData.ToString()];
					}
					if (bindData.ContainsKey(enumBindingFields.SerializedDynamicWorkflow.ToString()))
					{
						serializedWorkflowData = bindData[enumBindingFields.SerializedDynamicWorkflow.ToString()];
					}
				} // End make sure attachment was a link
			} // End iterate attachment

			if (!string.IsNullOrEmpty(workflowContentId))
			{
				// The preferred method is to use the workflow content ID published in the content
				if (null != serializedData)
				{
					await SetupWorkflowModel(workflowContentId, JsonConvert.DeserializeObject<DialogSubstitutionData>(serializedData), message.MessageId);
				}
				else
				{
					await SetupWorkflowModel(workflowContentId, contentSlug, message.MessageId);
				}
			}
			else if (null != workflowContentId)
			{
				// An empty workflow identifier can't be started, show an informational message instead
				var fakeMessage = new Message()
				{
					AuthorId = ChatService.CHAT_BOT_NAME,
					IsUserMessage = false,
					DateTime = TimeProvider.CurrentDateTime,
					Attachments = new List<MessageAttachment>()
					{
						new MessageAttachment() { Type = enumAttachmentType.Text, Text = AppResources.ChatWorkflowError }
					}
				};
				UnsafeAddMessage(fakeMessage);
				SetTimestamps(Conversation.Messages);
			}
			else if (null != serializedWorkflowData)
			{
				// Otherwise set up a workflow ourselves with data computed from the chat session
				var workflow = JsonConvert.DeserializeObject<DocstoreContent.WorkflowDoc>(serializedWorkflowData);
				if (null != workflow)
				{
					if (null != serializedData)
					{
						await SetupWorkflowModel(workflow, JsonConvert.DeserializeObject<DialogSubstitutionData>(serializedData), message.MessageId);
					}
					else
					{
						await SetupWorkflowModel(workflow, contentSlug, message.MessageId);
					}
				}
			}
		} // End handle workflow

		private async Task SetupWorkflowModel(string workflowId, string contentId, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			DocBaseModel genericContent = null;
			if (null != contentId)
			{
				genericContent = await ContentService.FindGenericContentById(contentId);
			}
			if (null != genericContent)
			{
				contextData.Add(genericContent);
			}
			await workflowModel.LoadWorkflowById(workflowId, contextData);
			await ValidateWorkflow();
		}

		/// <summary>
		/// DiGA and recommender filtering happens only on this id-based path with substitution
		/// data. The WorkflowDoc overload adds the data unfiltered.
		/// </summary>
		private async Task SetupWorkflowModel(string workflowId, DialogSubstitutionData data, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			if (null != data)
			{
				data.FilterDigaContent(IsUserUnderDiGAProgramActive);
				data.FilterRecommenderShunMeContent();
				contextData.Add(data);
			}
			await workflowModel.LoadWorkflowById(workflowId, contextData);
			await ValidateWorkflow();
		}

		private async Task SetupWorkflowModel(DocstoreContent.WorkflowDoc workflow, string contentId, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			DocBaseModel genericContent = await ContentService.FindGenericContentById(contentId);
			if (null != genericContent)
			{
				contextData.Add(genericContent);
			}
			workflowModel.LoadWorkflow(workflow, contextData);
			await ValidateWorkflow();
		}

		private async Task SetupWorkflowModel(DocstoreContent.WorkflowDoc workflow, DialogSubstitutionData data, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			if (null != data)
			{
				contextData.Add(data);
			}
			workflowModel.LoadWorkflow(workflow, contextData);
			await ValidateWorkflow();
		}

		/// <summary>
		/// Unlike SetupWorkflowModel, the choice variants skip ValidateWorkflow. PostChoice already
		/// holds messageSemaphore, and ValidateWorkflow would wait on it forever.
		/// </summary>
		private async Task SetupWorkflowModelForChoice(string workflowId, DialogSubstitutionData data, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			if (null != data)
			{
				contextData.Add(data);
			}
			await workflowModel.LoadWorkflowById(workflowId, contextData);
		}

		private async Task SetupWorkflowModelForChoice(string workflowId, string contentId, long messageId)
		{
			CurrentWorkflowMessageId = messageId;
			var contextData = new List<object>();
			DocBaseModel genericContent = null;
			if (null != contentId)
			{
				genericContent = await ContentService.FindGenericContentById(contentId);
			}
			if (null != genericContent)
			{
				contextData.Add(genericContent);
			}
			await workflowModel.LoadWorkflowById(workflowId, contextData);
		}


		/// <summary>
		/// Adds an error message when loading produced no DisplayedQuiz. It takes messageSemaphore,
		/// so it must not be called while the semaphore is held.
		/// </summary>
		private async Task ValidateWorkflow()
		{
			await messageSemaphore.WaitAsync();
			try
			{
				if (null == workflowModel.DisplayedQuiz)
				{
					// Failed to continue the workflow by applying the content ID to the open workflow, add an informational message
					// to this effect
					var fakeMessage = new Message()
					{
						AuthorId = ChatService.CHAT_BOT_NAME,
						IsUserMessage = false,
						DateTime = TimeProvider.CurrentDateTime,
						Attachments = new List<MessageAttachment>()
					{
						new MessageAttachment() { Type = enumAttachmentType.Text, Text = AppResources.ChatWorkflowError }
					}
					};
					UnsafeAddMessage(fakeMessage);
					SetTimestamps(Conversation.Messages);
				}
			}
			catch (AssertFailureException e)
			{
				throw e;
			}
			catch (Exception ex)
			{
				errorHandler?.LogError(this, "Could not retrieve conversation", ex);
			}
			finally
			{
				messageSemaphore.Release();
			}
		}

		/// <summary>
		/// Each new workflow node becomes a bot message, with its prompt plus one postback per
		/// choice. Article exit links whose content can't be loaded are left out. This handler is
		/// async void, so exceptions are not observed.
		/// </summary>
		private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentNode")
			{
				// New node edit, deal with it
				if (null != workflowModel?.CurrentNode)
				{
					// If we are setting up a choice, ignore
					if(isSettingUpWorflow)
					{
						return;
					}
					// Build a new message and publish it to the conversation thread
					var inputMessage = new Message()
					{
						AuthorId = "",
						IsUserMessage = false,
						DateTime = TimeProvider.CurrentDateTime,
					};
					var attachments = new List<MessageAttachment>()
					{
						new MessageAttachment() { Type = enumAttachmentType.Text, Text = (null != workflowModel.CurrentNode.PlainTextPrompt)? workflowModel.CurrentNode.PlainTextPrompt : workflowModel.CurrentNode.Prompt }
					};
					inputMessage.Attachments = attachments;
					if (null != workflowModel.CurrentNode.Choices)
					{
						foreach (var choice in workflowModel.CurrentNode.Choices)
						{
							bool doAdd = true;
							Dictionary<string, string> bindData = new Dictionary<string, string>()
							{
								{ enumBindingFields.ChoiceId.ToString(), choice.ContentId },
								{ enumBindingFields.WorkflowNodeId.ToString(), workflowModel.CurrentNode.ContentId }
							};
							// If this is an exit URL then we have an opportunity to set some of the data for the postback
							if (null != choice.ExitUrl)
							{
								var _contentId = parseContentIdFromExitUrl(choice.ExitUrl);
								if (null != _contentId && isArticle(choice.ExitUrl))
								{
									bindData[enumBindingFields.ContentSlug.ToString()] = _contentId;

									// Choice is/has a link to content, so load the data for that and store it as bind data

									var linkedChoiceContent = await ContentService.FindContentById<DocstoreContent.ArticleDoc>(_contentId);
									// We will use the preview content for the bookmark icon, might be null, so bookmark
									// chat can still behave itself and know the difference within the bookmark command
									if(null != linkedChoiceContent)
									{
										Logging.Info("Creating fields for chat article button for " + _contentId);
										// The preview URL will be whatever is set as the icon, so it could be an image url OR
										// a short alphanumeric string like info_user_magenta
										if (null != linkedChoiceContent.HeroImageUrl)
										{
											bindData[enumBindingFields.HeroImageUrl.ToString()] = linkedChoiceContent.HeroImageUrl;
										}
										// If it is an image bookmark, the content type will be set to image, otherwise just use the virtual/semantic content type
										if (null != linkedChoiceContent.ContentType)
										{
											bindData[enumBindingFields.ContentType.ToString()] = linkedChoiceContent.ContentType ?? linkedChoiceContent.VirtualContentType;
										}
									}
									else
									{
										if(null != _contentId && null != choice && null != choice.ContentId)
										{
											Logging.Warn("Failed to load content " + _contentId + " for choice " + choice.ContentId);
										} else if(null != _contentId)
										{
											Logging.Warn("Failed to load content " + _contentId);
										} else if(null != choice && null != choice.ContentId)
										{
											Logging.Warn("Failed to load content for choice " + choice.ContentId);
										} else
										{
											Logging.Warn("Failed to load content for unknown choice");
										}
										// Failed to find article doc, we won't include this button since we couldn't load the content
										doAdd = false;
									}
								}
							}
							if(doAdd)
							{
								// Encode our payload as custom data for the message
								MessageAttachment postBackAttachment = new MessageAttachment()
								{
									Type = enumAttachmentType.Postback,
									BindData = bindData,
									Text = choice.Text ?? choice.PlainText
								};

								// Add the attachment for display to the choice
								attachments.Add(postBackAttachment);
							}
						}
					}

					await SafeAddMessage(inputMessage, true);
					await SafeSetTimestamps(Conversation.Messages);
				}
			}
			else if (e.PropertyName == "SelectedChoices")
			{
				// This call is not awaited, so it runs in the background, and exceptions from it
				// are not observed.
				workflowModel.OnContinue();
			}
		}

		private string parseContentIdFromExitUrl(string url)
		{
			// Only return the content ID if starts with Docstore deeplink format
			if (DocstoreContent.Helpers.DeepLinker.IsDeepLinkUrl(url))
			{
				// The content id is taken as the last path segment of a deep link. Other URLs give
				// null.
				return url.Split('/').Last();
			}
			return null;
		}

		private bool isArticle(string url)
		{
			if (DocstoreContent.Helpers.DeepLinker.IsDeepLinkUrl(url))
			{
				string[] split = url.Split('/');
				// article is always penultimate url segment
				if(split.Count() > 1)
				{
					string segment = split[split.Count() - 2];
					if(segment == "article")
					{
						return true;
					}
				}
			}
			return false;
		}
	}


	// A repeat of ChatEventArgs in RalrenorHomeViewModel.cs, which has the EventType that the chat page reads.
#if CHAT_EVENT_ARGS_REPEAT
	/// <summary>
	/// Payload for RaiseChatEvent. Index is the position in Conversation.Messages that the event
	/// refers to, and it is -1 for ConversationRefreshed. Message is null for refreshes and
	/// removals.
	/// </summary>
	public class ChatEventArgs : EventArgs
	{
		public int Index { get; private set; }
		public Message Message { get; private set; }
		public ChatEventType eventType { get; set; }
		public bool ShouldRefreshLayout { get; set; }

		public ChatEventArgs(ChatEventType type, int index, Message message = null, bool refresh = false)
		{
			this.Index = index;
			this.Message = message;
			this.eventType = type;
			this.ShouldRefreshLayout = refresh;
		}
	}
#endif

	public enum ChatEventType
	{
		ConversationRefreshed,
		MessageAdded,
		MessageRemovedAndShiftBack,
		MessageError,
		MessageClicked,
		ErrorRecoveryClicked,
		MessageReplaced,
		MessageRemoved,
	}
	
}
