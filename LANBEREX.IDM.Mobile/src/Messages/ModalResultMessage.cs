
/*
 * Read-only result holder: the constructor fixes a Positive, Negative or Neutral status, and the
 * two-argument form adds an object payload, which otherwise stays null.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class ModalResultMessage
    {
        public enum ModalResultStatus { Positive, Negative, Neutral }
        public ModalResultStatus Result { get; }
        public object ResultData { get; }

        public ModalResultMessage(ModalResultStatus result)
        {
			Result = result;
        }

		public ModalResultMessage(ModalResultStatus result, object resultData) : this(result)
        {
			ResultData = resultData;
		}
    }
}
