/*
 * Callback type that receives a string result when voice input completes.
 */
namespace LANBEREX.IDM.Mobile.ViewModel.Chat
{
    public delegate void VoiceCompleteDelegate(string result);
}
