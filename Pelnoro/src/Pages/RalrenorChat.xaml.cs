/*
 * Shows a chat conversation as a hand-scrolled stack of message views, each placed by its
 * TranslationY inside VirtualLayout. View-model chat events are queued and applied on a 10 ms
 * timer tick by UpdateUI, which also computes the fling after a touch release, builds every
 * message view when the layout is empty, applies drag movement and steps a one-second linear
 * scroll animation. Touch handlers only record positions, velocities and flags; the timer does the
 * moving. Stopping the loop works by clearing initialized, which the next tick returns to end the
 * timer.
 */
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.Docstore.Models;
using GalaSoft.MvvmLight.Ioc;
using Pelnoro.Components;
using Pelnoro.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RalrenorChat : BDContentPage<RalrenorChatViewModel>
	{
		/// <summary>
		/// Timestamp in Unix milliseconds of the previous touch sample; the gap to the next one is
		/// the divisor for velocity.
		/// </summary>
		protected long lastMoveTime;
		private Point zeroOffset;

		private Point initialPosition;
		/// <summary>
		/// Drag distance accumulated since the last tick; MoveViews applies only its Y and resets
		/// both parts.
		/// </summary>
		private Point movement;

		/// <summary>
		/// Starts true, so the first tick runs HandleTouchRelased once, which clears it.
		/// </summary>
		private bool handleTouchReleased = true;
		private bool animating;
		/// <summary>
		/// Set while a scroll was started by new messages; HandleTouchRelased skips its fling until
		/// StopAnimation clears it.
		/// </summary>
		private bool animatingFromMessage;
		private bool initialized;
		protected long animationLength = 1000;
		/// <summary>
		/// Filled from the view-model event and drained on the timer tick, so layout changes happen
		/// only inside UpdateUI.
		/// </summary>
		private ConcurrentQueue<ChatEventArgs> eventQueue;
		private long lastPressed;

		/// <summary>
		/// Recent drag velocities in pixels per millisecond, averaged to size the fling.
		/// </summary>
		private List<double> velocities = new List<double>();
		/// <summary>
		/// startPos and endPos are interpolated over animationLength; lastPos is the last
		/// interpolated value, so each tick moves the views only by the difference.
		/// </summary>
		private double lastPos;

		private double startPos;
		private double endPos;
		private long startTime;

		public RalrenorChat() : base(true, Color.White)
		{
			InitializeComponent();

			Padding = new Thickness(0);
			PageTitle = AppResources.Chat;
			HasBackButton = true;
			eventQueue = new ConcurrentQueue<ChatEventArgs>();
			ViewModel.RaiseChatEvent += ViewModel_RaiseChatEvent;
			// A touch effect is added only when the layout has none yet.
			if (!VirtualLayout.Effects.OfType<TouchEffect>().Any())
			{

				var touchEffect = new TouchEffect
				{
					Capture = true
				};
				touchEffect.TouchAction += OnTouchEffectAction;
				VirtualLayout.Effects.Add(touchEffect);
			}

			if (Device.RuntimePlatform == "iOS")
			{
				int safeAreaSize = DeviceUtils.GetPhoneType() == PhoneType.IPHONE_NOTCH ? 160 : 120;
				VirtualLayout.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height - SafeArea.HeightRequest - safeAreaSize;
			}
			else
			{
				// Required for layout to work
				VirtualLayout.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height - 110;
			}
			VirtualLayout.SizeChanged += VirtualLayout_SizeChanged;
		}

		protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnViewModelPropertyChanged(sender, e);

			if (e.PropertyName == nameof(ViewModel.BookmarkArticle) || e.PropertyName == nameof(ViewModel.UnbookmarkArticle))
			{
				ForceBookmarkUpdate();
			}
		}

		private void ViewModel_RaiseChatEvent(object sender, ChatEventArgs e)
		{
			eventQueue.Enqueue(e);
		}

		private void VirtualLayout_SizeChanged(object sender, EventArgs e)
		{
			StartUpdateLoop();
		}

		protected void StartUpdateLoop()
		{
			// Height is -1 until the layout is measured; the flag keeps a second timer from
			// starting while one runs.
			if (!initialized && VirtualLayout.Height > -1)
			{
				initialized = true;
				Device.StartTimer(TimeSpan.FromMilliseconds(10), UpdateUI);
			}
		}

		protected void StopUpdateLoop()
		{
			initialized = false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Removing first keeps the handler from being attached twice, since the constructor
			// already subscribed.
			ViewModel.RaiseChatEvent -= ViewModel_RaiseChatEvent;
			ViewModel.RaiseChatEvent += ViewModel_RaiseChatEvent;
			StartUpdateLoop();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel.RaiseChatEvent -= ViewModel_RaiseChatEvent;
			VirtualLayout.SizeChanged -= VirtualLayout_SizeChanged;
			StopUpdateLoop();
		}

		public override void OnKeyBoard(double keyboardHeight)
		{
			// Lifts the whole page by the keyboard height so the input stays visible.
			if (outerLayout != null)
				outerLayout.TranslationY = keyboardHeight * -1;
		}

		protected void HandleChatEvents()
		{
			if (eventQueue.Count == 0)
			{
				return;
			}
			bool removed = true;
			int indexRef = VirtualLayout.Children.Count();
			bool shouldScrollToTop = false;
			//While we have events
			while (eventQueue.Count > 0 && removed)
			{
				ChatEventArgs args = null;
				removed = eventQueue.TryDequeue(out args);
				if (removed)
				{
					if (args.Index < indexRef)
					{
						indexRef = args.Index;
					}

					// Added and replaced messages both create a new view: at index 0 it goes above
					// the first view, at any other index it goes below the last view, whose IsLast
					// flag is cleared.
					if (args.EventType == ChatEventType.MessageAdded ||
						args.EventType == ChatEventType.MessageReplaced)
					{
						if (args.EventType == ChatEventType.MessageReplaced)
						{
							if (VirtualLayout.Children.Count > args.Index)
							{
								VirtualLayout.Children.RemoveAt(args.Index);
							}
							else
							{
								Logging.Warn("Could not replace message, index was greater then gui messages.");
							}
						}

						double posY = 0;
						bool isAtTop;
						shouldScrollToTop = isAtTop = args.Index == 0;
						ChatMessageGroup chatMessage = null;
						if (isAtTop)
						{
							if (VirtualLayout.Children.Count > 0)
							{
								posY = VirtualLayout.Children[0].TranslationY;
							}
						}
						else
						{
							chatMessage = VirtualLayout.Children[VirtualLayout.Children.Count - 1] as ChatMessageGroup;
							// The new view's top starts where the current last view ends.
							posY = chatMessage.TranslationY + chatMessage.GetHeightMeasurement();
						}

						//Remove flags on last once we add new at the bottom.
						if (chatMessage != null)
						{
							chatMessage.IsLast = false;
						}
						AddView(args.Message, posY, isAtTop);
						// Resetting lastPressed lets the next choice press through the one-second
						// limit at once.
						lastPressed = 0;
					}
					else if (args.EventType == ChatEventType.MessageRemoved)
					{
						if (args.Index < VirtualLayout.Children.Count)
						{
							VirtualLayout.Children.RemoveAt(args.Index);
						}
						else
						{
							Logging.Warn($"Could not remove chat message at index {args.Index}");
						}
					}
				}
			}

			// shouldScrollToTop holds the result of the last added or replaced event; the scroll
			// only happens when content overflows.
			if (!EverythingIsInView())
			{
				animatingFromMessage = true;
				if (shouldScrollToTop)
				{
					ScrollToTop();
				}
				else
				{
					ScrollToBottom();
				}
			}
		}

		protected bool EverythingIsInView()
		{
			// Parsed as null layout, or an existing but empty child list; both count as fully in
			// view.
			if (VirtualLayout == null || VirtualLayout.Children != null && VirtualLayout.Children.Count() == 0)
			{
				return true;
			}

			View firstView = VirtualLayout.Children.First();
			View lastView = VirtualLayout.Children.Last();

			bool top = firstView.TranslationY >= 0;
			// True when the last view's bottom edge is within the layout height; the int cast
			// drops fractional overflow below one pixel.
			bool bottom = (int)(VirtualLayout.Height - (lastView.TranslationY + lastView.Height)) >= 0;

			return top && bottom;
		}

		protected void ScrollToTop()
		{

		}

		protected void ScrollToBottom()
		{
			if (EverythingIsInView())
			{
				return;
			}

			var lastView = VirtualLayout.Children.Last();
			// Animates the last view's bottom edge to the layout height; with the bottom at 1100
			// and height 800, the views move by -300 over one second.
			startPos = lastView.TranslationY + lastView.Height;
			lastPos = startPos;
			endPos = VirtualLayout.Height;
			startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
			animating = true;
		}

		protected void OnChoicePressed(object value)
		{
			//Limit how many times button pressed
			var shouldExec = DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastPressed > 1000;
			if (shouldExec)
			{
				ViewModel.PostChoiceCommand.Execute((MessageAttachment)value);
				lastPressed = DateTimeOffset.Now.ToUnixTimeMilliseconds();
			}
		}

		protected List<Message> Messages =>  ViewModel.Conversation.Messages;


		private long Now()
		{
			return DateTimeOffset.Now.ToUnixTimeMilliseconds();
		}

		private void StopAnimation()
		{
			animating = false;
			animatingFromMessage = false;
		}

		protected void HandleTouchRelased()
		{
			handleTouchReleased = false;
			if (animatingFromMessage || EverythingIsInView())
			{
				return;
			}

			animating = true;
			startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
			View lastView = VirtualLayout.Children.Last();
			View firstView = VirtualLayout.Children.First();

			startPos = 0;
			lastPos = 0;
			// Average velocity times 1000 ms gives the fling distance: 0.5 px/ms averages to 500
			// px, and no samples give 0.
			endPos = velocities.DefaultIfEmpty().Average() * animationLength;
			// A fling past the top is cut so the first view lands at 0; with the first view at
			// -200, endPos becomes 200.
			if (firstView.TranslationY + endPos > 0)
			{
				endPos = -1 * firstView.TranslationY;
			}
			else if (endPos + lastView.TranslationY < VirtualLayout.Height - lastView.Height)
			{
				startPos = lastView.TranslationY;
				lastPos = startPos;
				endPos = (VirtualLayout.Height - lastView.Height);
			}
			velocities.Clear();
		}

		protected void OnTouchEffectAction(object sender, TouchActionEventArgs args)
		{
			switch (args.Type)
			{
				case TouchActionType.Pressed:
					{
						if (EverythingIsInView())
						{
							return;
						}
						// Pressing stops any running animation so the finger takes over the
						// scroll.
						lastMoveTime = Now();
						initialPosition = args.Location;
						StopAnimation();
						lastPos = 0;
						break;
					}
				case TouchActionType.Released:
					{
						this.handleTouchReleased = true;
						break;
					}
				case TouchActionType.Moved:
					{
						if (EverythingIsInView())
						{
							return;
						}
						movement.X = movement.X + (args.Location.X - initialPosition.X);
						movement.Y = movement.Y + (args.Location.Y - initialPosition.Y);
						// Incremental delta over elapsed milliseconds; a zero delta in zero time
						// gives NaN, which AddVelocity drops.
						AddVelocity((args.Location.Y - initialPosition.Y) / (Now() - lastMoveTime));
						// Moving the reference point each sample keeps every delta relative to the
						// previous sample.
						initialPosition = args.Location;
						lastMoveTime = Now();
						break;
					}
			}
		}

		protected void BookmarkUpdated(string contentId, string contentType, bool saved)
		{
			for (int i = 0; i < VirtualLayout.Children.Count; i++)
			{
				if (VirtualLayout.Children[i] is ChatMessageGroup)
				{
					(VirtualLayout.Children[i] as ChatMessageGroup).UpdateBookmarks(contentId, contentType, saved);
				}
			}

			// Updates the bookmark state shown in every message group before reporting the change.
			ViewModel.SendBookmarkAnalyticsCommand.Execute(saved);
		}

		protected void ForceBookmarkUpdate()
		{
			for (int i = 0; i < VirtualLayout.Children.Count; i++)
			{
				if (VirtualLayout.Children[i] is ChatMessageGroup)
				{
					(VirtualLayout.Children[i] as ChatMessageGroup).UpdateBookmarks();
				}
			}
		}


		protected void AddVelocity(double current)
		{
			if (Double.IsNaN(current))
			{
				return;
			}
			// Drops the oldest sample once there are more than ten, so the list holds at most
			// eleven.
			if (velocities.Count > 10)
			{
				velocities.RemoveAt(0);
			}
			velocities.Add(current);
		}

		private bool UpdateUI()
		{
			// Keeps polling until the view model has a conversation.
			if (ViewModel.Conversation == null)
				return true;
			try
			{
				if (handleTouchReleased)
				{
					HandleTouchRelased();
				}
				
				UpdateVisibleViews();
				HandleChatEvents();
				MoveViews();
				MaybeAnimateSwipe();
				// Returns initialized so StopUpdateLoop ends the timer on its next tick.
				return initialized; //Keep loop running
			}
			catch (Exception e)
			{
				// Errors are logged and the loop keeps running, since the method still returns
				// initialized.
				Logging.LogExceptionAndUploadToRaygun("Exception updating view", e);
			}
			return initialized;
		}

		protected void UpdateVisibleViews()
		{
			if (VirtualLayout.Children.Count == 0)
			{
				// Rebuilds from the newest message upward, each view stacked above the previous
				// first view, starting at the layout's bottom edge.
				double posY = VirtualLayout.Height;

				// Pending events are discarded because the rebuilt views already show every
				// message.
				eventQueue = new ConcurrentQueue<ChatEventArgs>();
				for (int i = Messages.Count - 1; i >= 0; i--)
				{
					if (VirtualLayout.Children.Count() > 0)
					{
						var view = VirtualLayout.Children.First();
						posY = view.TranslationY;
					}
					// Only the newest message is marked last.
					AddView(Messages[i], posY, true, i == Messages.Count - 1);
				}

				View firstView = VirtualLayout.Children.FirstOrDefault();
				// When the stack's top sits below 0, it is moved up to 0; with the layout 800 high
				// and 300 px of messages, the first view at 500 moves by -500.
				if (firstView != null && firstView.TranslationY + endPos > 0)
				{
					movement.Y = -1 * firstView.TranslationY;
					MoveViews();
				}
			}
		}

		protected void AddView(Message message, double posY, bool isAbove, bool isLast = true)
		{
			var chatMessageGroup = new ChatMessageGroup
			{
				IsLast = isLast,
				OnChoicePressed = OnChoicePressed,
				OnUrlPressed = OnUrlPressed,
				OnBookmarked = BookmarkUpdated
			};
			if (Device.RuntimePlatform == "Android")
			{
				// On Android, touches on the message view are forwarded to the page's scroll
				// handling.
				chatMessageGroup.OnAndroidTouched = OnTouchEffectAction;
			}

			//Update styling model here.
			chatMessageGroup.Padding = new Thickness(8, 4, 8, 4);
			chatMessageGroup.Message = message;
			if (isAbove)
			{
				VirtualLayout.Children.Insert(0, chatMessageGroup);
			}
			else
			{
				VirtualLayout.Children.Add(chatMessageGroup);
			}
			double heightMeasurement = chatMessageGroup.GetHeightMeasurement();
			// Width fills the layout proportionally while height is the measured value.
			AbsoluteLayout.SetLayoutFlags(chatMessageGroup, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(chatMessageGroup,
				new Rectangle(0, 0, 1, heightMeasurement));

			if (isAbove)
			{
				// Placed above means its bottom edge sits at posY.
				chatMessageGroup.TranslationY = posY - heightMeasurement;
			}
			else
			{
				chatMessageGroup.TranslationY = posY;
			}
		}

		protected void OnUrlPressed(object value)
		{ 
			ViewModel.OpenUrlLinkCommand.Execute((string)value);
         
		}

		protected void MoveViews()
		{
			if (movement.X == 0 && movement.Y == 0)
			{
				return;
			}

			// Only vertical movement scrolls the chat.
			MoveViewsBy(movement.Y);
			movement.X = 0;
			movement.Y = 0;
		}

		protected void MoveViewsBy(double y)
		{
			if (Double.IsNaN(y))
			{
				return;
			}

			View firstView = VirtualLayout.Children.First();
			View lastView = VirtualLayout.Children.Last();

			zeroOffset.Y += y;
			// Every child is cast to ChatMessageGroup, so the layout is expected to hold only
			// those views.
			foreach (var view in VirtualLayout.Children)
			{
				(view as ChatMessageGroup).TranslationY += y;
			}
		}

		protected void MaybeAnimateSwipe()
		{
			if (!animating)
			{
				return;
			}
			long time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
			// Clamping to the end time makes the final step land exactly on endPos.
			if (time > startTime + animationLength)
			{
				time = startTime + animationLength;
			}
			long step = time - startTime;
			double next = LinearInterpolation(
				time,
				startTime,
				startTime + animationLength,
				startPos,
				endPos);
			MoveViewsBy(next - lastPos);
			lastPos = next;
			if (step >= animationLength)
			{
				StopAnimation();
			}
		}

		protected double LinearInterpolation(long currentTime, long startTime, long endTime, double startPosition, double endPosition)
		{
			// Straight-line blend of the two positions by elapsed share: from 0 to 500 over 1000
			// ms, at 250 ms gives (0*750 + 500*250) / 1000 = 125.
			return (((startPosition) * (endTime - currentTime)) + ((endPosition) * (currentTime - startTime))) / (endTime - startTime);
		}
	}
}
