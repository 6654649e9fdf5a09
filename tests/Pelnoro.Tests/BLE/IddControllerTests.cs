/*
 * Runs an insulin bolus through IDDBolusController from start to finish. The controller writes a
 * Set Bolus command to a FakePeripheral, and control point and status notifications then drive it
 * from Started to Complete and on to a saved dose. AppIddService answers the IIDDService calls
 * through a DispatchProxy. A second test checks that IddTemplateBuilder.ResetBuilder discards a
 * template in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Dispatch;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using Xunit;

namespace Pelnoro.Tests.BLE
{
    public class IddControllerTests
    {
        /// <summary>
        /// The app's IIDDService: one active device document; saved insulin events are kept.
        /// </summary>
        public class AppIddService : DispatchProxy
        {
            public IDDDeviceDocument Document = new IDDDeviceDocument { OsIdentifier = "AA:BB:CC:00:11:22" };
            public List<IDDBolusDose> InsulinEvents = new List<IDDBolusDose>();

            /// <summary>
            /// Answers by method name first, then by return type: Task&lt;bool&gt; calls get true,
            /// other value types get their default, and everything else gets null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(IIDDService.GetActiveIDDDeviceDoc)) return Document;
                // Saved doses are recorded, and the call then falls through to the return-type
                // rules below.
                if (method.Name == nameof(IIDDService.SaveInsulinEventsAsync)) InsulinEvents.AddRange((IEnumerable<IDDBolusDose>)args[1]);
                if (method.ReturnType == typeof(Task<bool>)) return Task.FromResult(true);
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        [Fact]
        public void ABolusRunsFromTheWriteToTheSavedDose()
        {
            var peripheral = new FakePeripheral();
            var service = DispatchProxy.Create<IIDDService, AppIddService>();
            // The proxy object is itself the AppIddService, so the test reads recorded doses from
            // the same instance the controller calls.
            var app = (AppIddService)(object)service;
            // The pump is marked paired and given the peripheral before the controller is built
            // over it.
            var pump = new IDDDevice(service, new InsulinDeliveryService(new IddUpdateChannel()), new IddConfiguration()) { IsPaired = true };
            pump.PopulatePeripheralAndEvents(peripheral, new BLEAdvertisementData());
            var devices = new IDDDeviceFactory(pump);
            var controllerDocument = new IDDControllerDocument();
            var controller = new IDDBolusController(new IDDControllerDocumentFactory(controllerDocument), devices, service, new IDDControllerAction(), new ActivityLogService(devices));
            var events = new List<IDDCommandState>();
            controller.IDDBolusEvent += (s, e) => events.Add(e.Action.State);

            // 0x114B is written little-endian as 0x4B, 0x11; 2.5 U in 1/20 U steps is 50, the 0x32
            // byte.
            Assert.Equal(IDDControllerStatus.Success, controller.SetBolus(2.5f));
            // Set Bolus 0x114B, 2.5 U in 1/20 U steps = 50
            Assert.Equal(new byte[] { 0x4B, 0x11, 0x00, 0x33, 0x32, 0x00, 0x00, 0x00, 0x00, 0x00 }, peripheral.Writes.Single().Value);
            // While the first bolus is open, a second one is refused as Busy.
            Assert.Equal(IDDControllerStatus.Busy, controller.SetBolus(1f));

            var controlPoint = IDDCommandControlPoint.IDD_COMMAND_CONTROL_POINT;
            peripheral.Notify(controlPoint, 0x77, 0x11, 0x05, 0x00);
            // therapy run, bolus running, then ready again with 2960 steps (148 U) left
            peripheral.Notify(IDDStatus.IDD_STATUS, 0x55, 0xA5, 0xC8, 0x0B, 0x00);
            peripheral.Notify(IDDStatus.IDD_STATUS, 0x55, 0x96, 0x90, 0x0B, 0x00);

            // IDDBolusEvent fires twice: once as the bolus starts and once as it completes.
            Assert.Equal(new[] { IDDCommandState.Started, IDDCommandState.Complete }, events);
            var dose = app.InsulinEvents.Single();
            Assert.StartsWith("5-", dose.BolusId);
            Assert.Equal(IDDBolusDoseStatus.CompleteStatus.Complete, dose.Status.DoseState);
            // The full 2.5 U requested is recorded as both the dose and the amount delivered.
            Assert.Equal(2.5, dose.DosageAmount);
            Assert.Equal(2.5, dose.Status.AmountDelivered);
            // 2960 steps at 20 steps per unit is 148 U, stored on the controller document.
            Assert.Equal(148, controllerDocument.UnitsRemainingInReservoir);
            Assert.Equal(IDDControllerStatus.Ready, controller.IsBolusReady);
        }

        [Fact]
        public void AResetTemplateBuilderTakesBlocksForANewTemplate()
        {
            var builder = new IddTemplateBuilder(new IddConfiguration(), null);
            // One 1440-minute block is accepted before the reset.
            Assert.Equal(IddBasalTemplateStatus.Success, builder.AddTimeBlock(new BasalTimeBlock(1440, 20m)));

            builder.ResetBuilder();

            // After ResetBuilder a 600-minute block is accepted and the built template holds only
            // that block, so nothing from before the reset remains.
            Assert.Equal(IddBasalTemplateStatus.Success, builder.AddTimeBlock(new BasalTimeBlock(600, 30m)));
            Assert.Equal(600, builder.BuildTemplate().Blocks.Single().Duration);
        }
    }
}
