/*
 * Registers a resolver that maps Java class names from one Java package to managed types, so the
 * Android runtime can pick the right managed wrapper when a Java object from that package reaches
 * .NET. RegisterPackages gives TypeManager the package prefix and the resolver for it. The
 * resolver builds its name table on first use and hands the matching to Lookup.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		static string[] package_com_talredex_ble_mappings;

		public static void RegisterPackages ()
		{
			// The two arrays pair up by index: the first package prefix is served by the first
			// converter, so adding a package means adding to both arrays at the same position.
			TypeManager.RegisterPackages (
					new[]{
					"com/caldara/mobile/ble",
					},
					new[]{
					(Converter<string, Type>) lookup_com_talredex_ble_package,
					});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			// Each table entry has the form "javaName:managedName"; p is the managed half of the
			// entry whose Java name matches, or null when the class is not listed, which the
			// caller then sees as a null Type.
			var p = TypeManager.LookupTypeMapping (mappings, javaType);

			if (p == null)
				return null;

			// Type.GetType without the throw flag returns null instead of throwing when the name
			// cannot be resolved, so an unresolvable entry also yields null.
			return Type.GetType (p);
		}

		static Type lookup_com_talredex_ble_package (string klass)
		{
			// The table is built once, on the first lookup, and kept in the static field for later
			// calls; nested Java classes use '$' in their names, as in the
			// BluetoothPeripheralOption entry.
			if (package_com_talredex_ble_mappings == null) {
				package_com_talredex_ble_mappings = new string[]{
					"com/caldara/mobile/ble/BackgroundBluetoothScanReceiver:TalreDex.Android.BLE.BackgroundBluetoothScanReceiver",
					"com/caldara/mobile/ble/BLESharedPrefsManager:TalreDex.Android.BLE.BLESharedPrefsManager",
					"com/caldara/mobile/ble/BluetoothError:TalreDex.Android.BLE.BluetoothError",
					"com/caldara/mobile/ble/BluetoothPeripheral:TalreDex.Android.BLE.BluetoothPeripheral",
					"com/caldara/mobile/ble/BluetoothPeripheral$BluetoothPeripheralOption:TalreDex.Android.BLE.BluetoothPeripheral/BluetoothPeripheralOption",
					"com/caldara/mobile/ble/BluetoothPeripheralController:TalreDex.Android.BLE.BluetoothPeripheralController",
					"com/caldara/mobile/ble/BluetoothScanningService:TalreDex.Android.BLE.BluetoothScanningService",
					"com/caldara/mobile/ble/BluetoothServiceStopReceiver:TalreDex.Android.BLE.BluetoothServiceStopReceiver",
					"com/caldara/mobile/ble/BuildConfig:TalreDex.Android.BLE.BuildConfig",
					"com/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener:TalreDex.Android.BLE.DeprecatedBluetoothPeripheralControllerListener",
					"com/caldara/mobile/ble/PassiveBluetoothManager:TalreDex.Android.BLE.PassiveBluetoothManager",
					"com/caldara/mobile/ble/RACPException:TalreDex.Android.BLE.RACPException",
					"com/caldara/mobile/ble/SimpleBluetoothPeripheralControllerListener:TalreDex.Android.BLE.SimpleBluetoothPeripheralControllerListener",
				};
			}
			return Lookup (package_com_talredex_ble_mappings, klass);
		}
	}
}
