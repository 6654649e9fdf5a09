namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Response Code (See 3.5.3.3), response to IDDCommandData
    /// </summary>
    public enum CCPResponseCode :  byte
    {
        /// <summary>
        /// These values are bit-balanced patterns rather than a sequence, so they must not be
        /// renumbered.
        /// </summary>
        Success = 0x0F, // If Control Command Request was properly processed, and the IDD was successful inperforming the command. Op Code of Response Code is Success.
        OpCodeNotSupported = 0x70, // If IDD determined the Op Code transmitted by the Diabetes Manager was either invalid or not supported. Op Code of Response Code is Op Code Not Supported.
        InvalidOperand = 0x71, // If Operand of the Control Command Request does not exist or if the data length is not valid. Op Code of Response Code is Invalid Operand.
        ProcedureNotCompleted = 0x72, // If the Diabetes Manager commands the IDD to write Basal Rate Profile Template and the Diabetes Manager has not commanded the IDD to switch to a Basal Rate Profile Template other than the target.
        ParameterOutOfRange = 0x73, // If the therapy control state of the IDD is in the Started state and the operational state is in the Ready state and the Diabetes Manager commands the IDD to write Basal Rate Profile Template. 
        ProcedureNotApplicable = 0x74, // If the therapy control state of the IDD is in the Started state and the Diabetes Manager commands the IDD to write Basal Rate Profile Template. Op Code of Response Code is Procedure Not Applicable.
        PlausibilityCheckFailed = 0x75, // If the Diabetes Manager force switches to an active Basal Rate Profile Template such that it would cause the IDD to bolus.
        MaxBolusNumberReached = 0x76 // If the Diabetes Manager commands the IDD to administer a Bolus and the IDD already has the maximum number of active Boluses. This value matches the "value not allowed" from IDD Status.
    }
}
