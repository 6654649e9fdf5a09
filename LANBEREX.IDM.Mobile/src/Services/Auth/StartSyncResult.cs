/*
 * Reports whether starting sync succeeded and, optionally, which kind of error stopped it.
 */
namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class StartSyncResult
    {
        public bool IsSuccess { get; set; }

        public StartSyncErrorType? Error { get; set; }

        /// <summary>
        /// Error defaults to null, and the constructor does not check that it agrees with
        /// isSuccess.
        /// </summary>
        public StartSyncResult(bool isSuccess, StartSyncErrorType? error = null)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public enum StartSyncErrorType
        {
            Unspecified,
            Timeout,
            Unauthorized,
            NoSession,
            SyncGatewayStartFailure,
            SyncFailure,
            NoConnectivity,
            NoRegion,
            FailedToOpenDbFile
        }
    }
}
