namespace LANBEREX.Common.Mobile.Core.Services.Phone
{
    public interface IPhoneDialer
    {
        /// <summary>
        /// Checks if phone can make phone calls
        /// </summary>
        /// <returns></returns>
        bool CanMakePhoneCalls();

        /// <summary>
        /// The number is passed through as given; any format checks are up to the platform.
        /// </summary>
        void MakePhoneCall(string number);
    }
}
