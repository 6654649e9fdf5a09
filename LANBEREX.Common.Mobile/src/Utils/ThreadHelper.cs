/*
 * Tells whether the caller is on the main UI thread.
 */
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Utils
{
  public class ThreadHelper
  {
    public static bool IsOnMainThread => MainThread.IsMainThread;
  }
}
