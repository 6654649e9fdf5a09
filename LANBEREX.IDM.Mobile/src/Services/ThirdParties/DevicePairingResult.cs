/*
 * Carries the outcome of a pairing attempt: a status code plus an optional user-facing message and
 * exception. The shorter constructors pass null for whatever they omit. The protected setters keep
 * values fixed for outside callers while letting subclasses change them.
 */
namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class DevicePairingResult
    {
        public enum StatusCode
        {
            Success,
            Timeout,
            PinFailure,
            FailedToStart,
            CommunicationError,
            UnknownError
        }

        public StatusCode Status { get; protected set; }
        public string TranslatedMessage { get; protected set; }
        public System.Exception Error { get; protected set; }
        public DevicePairingResult(StatusCode code) : this(code, null, null)
        {

        }
        public DevicePairingResult(StatusCode code, string translatedMessage) : this(code, translatedMessage, null)
        {

        }

        public DevicePairingResult(StatusCode code, string translatedMessage, System.Exception error)
        {
            Status = code;
            TranslatedMessage = translatedMessage;
            Error = error;
        }
    }
}
