namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	/// <summary>
	/// Sizes are in inches, while the navigation bar height is in dp.
	/// </summary>
	public interface IScreenSizeService
	{
		/// <summary>
		/// Gets Screen Width in Inches.
		/// </summary>
		double GetScreenWidthInches();

		/// <summary>
		/// Gets the Screen Height in Inches.
		/// </summary>
		double GetScreenHeightInches();

		/// <summary>
		/// Gets the height of the bottom soft navigation bar in dp.
		/// Will return 0 if the device doesn't have one?
		/// </summary>
		double GetBottomSoftNavigationHeight();
	}
}
