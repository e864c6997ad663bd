/*
 * Checks the battery estimate in Record against three traces of a seeded Model 3. The
 * VehicleManager and Record singletons are shared across the process, so the car uses its own id.
 * The estimate is total range over total level: (200 + 150) / (80 + 60) × 100 = 250 km at full
 * charge.
 */
using System.Collections.Generic;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Xunit;
using Record = TeslaCoreForms.TeslaBase.Record;

namespace TeslaCoreForms.Tests
{
    public class RecordTests
    {
        [Fact]
        public void CalcBattery_EstimatesModelDegradationAndFullRange_SkippingTracesBelowHalf()
        {
            const string id = "record-test-1";
            var vm = VehicleManager.Instance;
            vm.TryAddVehicle(new Vehicle { id = id, display_name = "T", vin = "5YJ3", state = "online" });
            vm.TryAddVehicleData(new VehicleData { id = id, vehicle_config = new VehicleData_VehicleConfig { car_type = "model3" } });
            vm.SetCurrentVehicle(id);
            Record.Instance.CList[id] = new List<Trace>
            {
                new Trace { id = id, battery_level = 80, battery_range = 200, odometer = 1000 },
                new Trace { id = id, battery_level = 60, battery_range = 150, odometer = 1100 },
                // below 50 %: skipped, else the estimate would be 470 / 180 * 100 = 261.11
                new Trace { id = id, battery_level = 40, battery_range = 120, odometer = 1200 },
            };

            Record.Instance.CalcBattery(id);

            Assert.Equal(250, Record.Instance.ProjectedFull);
            Assert.Equal(250, Record.Instance.BatteryCurrent);
            // 264 is the new-battery range for the model the estimate picks, shown in
            // BatteryModel.
            Assert.Equal(264, Record.Instance.BatteryNew);
            Assert.Equal("MR", Record.Instance.BatteryModel);
            // Degradation is (264 − 250) / 264 × 100 = 5.30, which rounds to 5.3.
            Assert.Equal(5.3, Record.Instance.BatteryDegradation);
        }
    }
}
