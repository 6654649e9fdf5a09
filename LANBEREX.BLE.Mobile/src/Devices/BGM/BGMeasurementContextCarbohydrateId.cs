/*
 * Meal labels that a glucose measurement context can attach to carbohydrate data.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
    public enum BGMeasurementContextCarbohydrateId 
    {
		NotPreset = 0x00,
		Breakfast = 0x01,
		Lunch = 0x02,
		Dinner = 0x03,
		Snack = 0x04,
		Drink = 0x05,
		Supper = 0x06,
		Brunch = 0x07
    }
}
