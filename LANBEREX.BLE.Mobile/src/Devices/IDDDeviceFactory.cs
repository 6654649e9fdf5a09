/*
 * Hands out one object per pump characteristic, each built once for the device's current
 * peripheral and cached by characteristic id. Every factory method goes through GetCharacteristic,
 * which binds the cache to whatever peripheral the device holds; when that peripheral changes, it
 * unsubscribes from the old one, clears the cache and subscribes to the new one. One change
 * handler finds the cached entry by the notification's id and passes the peripheral and value to
 * that object's own change method. Lookups and peripheral switches share one lock.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IDDDeviceFactory : IIDDDeviceFactory
	{
		readonly IIDDDevice _currentDevice;
		/// <summary>
		/// The device is required, because every later call reads it without a null check.
		/// </summary>
		public IDDDeviceFactory(IIDDDevice currentDevice)
		{
			if (currentDevice == null) {
				throw new ArgumentException("Device cannot be null");
			}
			_currentDevice = currentDevice;
		}

		public IIDDDevice GetCurrentDevice()
		{
			return _currentDevice;
		}

		public ICTSCurrentTime CreateCurrentTime()
		{
			// When the device has no current-time object, a fresh one is built with no peripheral
			// instead of returning null.
			if(_currentDevice.CurrentTime == null)
			{
				return new CTSCurrentTime(null);
			}

			return _currentDevice.CurrentTime;
		}

		public IIDDCommandControlPoint CreateCommandControlPoint()
		{
			return GetCharacteristic(IDDCommandControlPoint.IDD_COMMAND_CONTROL_POINT, p => new IDDCommandControlPoint(p), c => c.OnCharacteristicChanged);
		}

		public IIDDCommandData CreateCommandData()
		{
			return GetCharacteristic(IDDCommandData.IDD_COMMAND_DATA, p => new IDDCommandData(p), c => c.OnCharacteristicChanged);
		}

		public IIDDStatus CreateIddStatus()
		{
			return GetCharacteristic(IDDStatus.IDD_STATUS, p => new IDDStatus(p), c => c.OnCharacteristicChanged);
		}

		public IIDDAnnunciationStatus CreateAnnuciationStatus()
		{
			return GetCharacteristic(IDDAnnunciationStatus.IDD_ANNUNCIATION_STATUS, p => new IDDAnnunciationStatus(p), c => c.OnCharacteristicChanged);
		}

		public IIDDStatusStateChanged CreateStatusChanged()
		{
			return GetCharacteristic(IDDStatusStateChanged.IDD_STATUS_CHANGED, p => new IDDStatusStateChanged(p), c => c.OnCharacteristicChanged);
		}

		public IIDDStatusReaderControlPoint CreateStatusReaderControlPoint()
		{
			return GetCharacteristic(IDDStatusReaderControlPoint.IDD_READER_CONTROL_POINT, p => new IDDStatusReaderControlPoint(p), c => c.OnCharacteristicChanged);
		}

		IBLEPeripheral _peripheral;
		readonly Dictionary<Guid, (object Characteristic, Action<IBLEPeripheral, byte[]> OnChanged)> _characteristics =
			new Dictionary<Guid, (object Characteristic, Action<IBLEPeripheral, byte[]> OnChanged)>();

		/// <summary>
		/// One object per characteristic of the device's peripheral, fed with that characteristic's
		/// notifications; a new peripheral starts a new set.
		/// </summary>
		T GetCharacteristic<T>(string uuid, Func<IBLEPeripheral, T> create, Func<T, Action<IBLEPeripheral, byte[]>> onChanged) where T : class
		{
			var peripheral = _currentDevice.Peripheral;
			if (peripheral == null)
			{
				// With no peripheral, null is returned before the lock and the cache is left as it
				// was, so an earlier peripheral stays subscribed until a new one appears.
				return null;
			}
			lock (_characteristics)
			{
				// Clearing drops the objects built for the old peripheral, so anyone still holding
				// one gets no more notifications through this factory.
				if (peripheral != _peripheral)
				{
					if (_peripheral != null)
					{
						_peripheral.CharacteristicChanged -= OnCharacteristicChanged;
					}
					_characteristics.Clear();
					_peripheral = peripheral;
					_peripheral.CharacteristicChanged += OnCharacteristicChanged;
				}
				var id = Guid.Parse(uuid);
				// A repeat call with the same id returns the cached object, so calling
				// CreateIddStatus twice on one peripheral yields the same instance. Guid.Parse
				// throws on a malformed id.
				if (!_characteristics.TryGetValue(id, out var entry))
				{
					var characteristic = create(peripheral);
					entry = (characteristic, onChanged(characteristic));
					_characteristics.Add(id, entry);
				}
				return (T)entry.Characteristic;
			}
		}

		void OnCharacteristicChanged(object sender, OnCharacteristicChangedEventArgs e)
		{
			(object Characteristic, Action<IBLEPeripheral, byte[]> OnChanged) entry;
			lock (_characteristics)
			{
				// Notifications for characteristics that no caller has requested yet are dropped.
				if (!_characteristics.TryGetValue(e.Uuid, out entry))
				{
					return;
				}
			}
			// The handler runs after the lock is released, so a slow handler does not hold up
			// lookups on other threads.
			entry.OnChanged(e.Peripheral, e.Value);
		}
	}
}
