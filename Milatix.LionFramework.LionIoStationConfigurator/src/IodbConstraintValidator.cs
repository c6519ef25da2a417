/*
 * Validates an IO station layout line by line, marks each device container valid or invalid with
 * error codes, and sums each line's size, weight and power into LineInfo records and system
 * totals. ValidateContent walks every line in order: the start power supply, then the start
 * coupler (a bus coupler on the first line, a line coupler on later lines), then the device slots,
 * and on the first two lines the end coupler. Each slot validator converts the device's
 * dimensions, weight and power to millimetres, kilograms and watts and adds them to running totals
 * passed by ref. It also subtracts the device's current from the budget set by the last valid
 * supply. An empty slot sets invalidateFollowing, which is never cleared within a call, so every
 * later slot holding a device, in that line and in later lines, gets DeviceMissing. Each valid
 * supply opens a power group container, which then collects the IO devices it feeds and their
 * total power.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Holds its working state in static properties, which every call shares; ValidateContent
    /// resets the counters before using them.
    /// </summary>
    public static class IodbConstraintValidator
    {
        /// <summary>
        /// Number of groups opened so far in the current line. ValidateContent resets it to 0 at
        /// each line and ValidatePowerSupply increments it for each valid supply, so CounterPS - 1
        /// is the index of the line's newest container.
        /// </summary>
        public static int CounterPS { get; set; }
        /// <summary>
        /// Running number of valid supplies across all lines of one ValidateContent call, stamped
        /// into each container as PowerSupplyNumberInSystem.
        /// </summary>
        public static int CounterPS_InSystem { get; set; }

        /// <summary>
        /// Layout being validated. ValidatePowerSupply searches its lines to find where a supply
        /// sits, so it must be set before any supply is checked; ValidateContent sets it first.
        /// </summary>
        public static IodbContainer Iodb { get; set; }
        /// <summary>
        /// Clears lineInfos and refills it with one LineInfo per line, in line order. systemWeight
        /// is the sum of the unrounded line weights in kg, and systemPower is the sum of each
        /// line's power in watts. Device containers inside iodb are changed in place: their errors
        /// are cleared and refilled and IsValid is set.
        /// </summary>
        public static void ValidateContent(IodbContainer iodb, ref ObservableCollection<LineInfo> lineInfos, out double systemWeight, out double systemPower)
        {
            Iodb = iodb;
            // Remaining current budget in amperes. ValidatePowerSupply overwrites it with a
            // supply's maximum current, and each coupler and device after that subtracts its own
            // draw.
            double current = 0;
            // Set by any empty slot and kept across lines, so a single gap invalidates everything
            // after it.
            bool invalidateFollowing = false;
            // Not reset per line: ValidateDevice compares this system-wide IO device count with
            // ValidationRules.MaxIoDevicesTotal.
            int deviceCount = 0;
            int lineDeviceCount = 0;
            // Per-line power in watts. It is reset at each line and added to
            // systemPowerConsumption at the end of the line.
            double power = 0;
            double length = 0;
            double weight = 0;
            double systemPowerConsumption = 0;
            // Current budget of the most recent supply placed inside a line. Devices after the
            // first supply draw from this, not from the start supply's budget. It is reset per
            // line.
            double systemCurrentMax = 0;
            // Restarts the system-wide supply numbering for this call.
            CounterPS_InSystem = 0;
            // The caller's collection is emptied in place, so it holds only this call's results.
            lineInfos.Clear();
            foreach (var line in iodb.Lines)
            {
                current = 0;
                systemCurrentMax = 0;
                length = 0;
                power = 0;
                // Tallest and deepest device in the line, in mm. Widths are summed into length
                // instead.
                double maxLineHeight = 0;
                double maxLineDepth = 0;
                double weightInKgLine = 0;
                double devicePower = 0;
                // Restarts the per-line group numbering, so the CounterPS - 1 indexes below refer
                // only to this line's containers.
                CounterPS = 0;
                int index = 0;
                // This line's group containers, in the order their supplies are found. Index 0
                // belongs to the first valid supply, which is normally the start supply.
                var powerConsumptions = new ObservableCollection<CalculatingPowerConsumptionContainer>();
                // The start supply goes first. If it is a real supply, it sets current to its
                // budget and adds container 0 whose PowerConsumption is its own power. If the slot
                // is empty, invalidateFollowing is set and no container is made.
                ValidatePowerSupply(line.StartPowerSupply, ref invalidateFollowing, ref power, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine, ref powerConsumptions);
                // The first line starts with a bus coupler or logic controller; later lines start
                // with a line coupler. Both subtract their draw from the start supply's current.
                if (iodb.Lines.IndexOf(line) == 0)
                {
                    ValidateBusCoupler(line.StartCoupler, ref invalidateFollowing, ref power, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine);
                    if (powerConsumptions.Any())
                    {
                        // Refreshes container 0 so that it includes the coupler's power as well as
                        // the supply's.
                        powerConsumptions[0].PowerConsumption = power;
                    }
                }
                else
                {
                    ValidateLineCoupler(line.StartCoupler, ref invalidateFollowing, ref power, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine);
                    if (powerConsumptions.Any())
                    {
                        // Only the start supply has been checked so far, so CounterPS is 1 here
                        // and this is container 0.
                        powerConsumptions[CounterPS - 1].PowerConsumption = power;
                    }
                }

                LineInfo info;
                // Group bookkeeping runs only when a supply already opened a container and the
                // line has devices. Otherwise the else branch checks the devices against current
                // alone.
                if (powerConsumptions.Any() && line.Devices.Any())
                {
                    foreach (var device in line.Devices)
                    {
                        // Inside this branch CounterPS is at least 1, so this picks the newest
                        // group, the one opened by the last valid supply to the left.
                        int powerGroupIndex = CounterPS == 0 ? CounterPS : CounterPS - 1;
                        if (device.Device is IoDevice)
                        {
                            powerConsumptions[powerGroupIndex].DevicesOnPowerSupply.Add(device);
                            // Checked in slot order, so an empty slot only affects the devices to
                            // its right. Group 0 draws from the start supply's remaining current,
                            // after the coupler has already been subtracted; a later group draws
                            // from systemCurrentMax, which holds its own supply's budget until the
                            // next supply.
                            if (powerGroupIndex == 0)
                            {
                                ValidateDevice(device, ref invalidateFollowing, ref devicePower, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine, ref powerConsumptions);
                            }
                            else
                            {
                                ValidateDevice(device, ref invalidateFollowing, ref devicePower, ref systemCurrentMax, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine, ref powerConsumptions);
                            }
                        }
                        else
                        {
                            // The slot's position within line.Devices, found by IndexOf.
                            index = line.Devices.IndexOf(device);

                            // A supply inside the line gets its own budget in systemCurrentMax and
                            // adds a new container. devicePower starts from zero here, so that
                            // container's consumption starts with the supply's own power.
                            devicePower = 0;
                            // Every non-IO slot goes through the supply check. A real supply
                            // resets systemCurrentMax to its maximum current and increments
                            // CounterPS. A coupler or other device gets WrongDevice and opens no
                            // group, and an empty slot sets invalidateFollowing.
                            ValidatePowerSupply(device, ref invalidateFollowing, ref devicePower, ref systemCurrentMax, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine, ref powerConsumptions);
                            // Sets the newest group's PowerSupplyIndex to this slot's position.
                            powerConsumptions[CounterPS - 1].PowerSupplyIndex = index;
                        }
                    }

                    // Each group's power is added up after all groups exist. A group inside the
                    // line starts with its supply's own power.
                    for (var i = 0; i < powerConsumptions.Count; i++)
                    {
                        // Example: a start supply of 5 W and a coupler of 2 W give power 7. Group
                        // 0 with devices of 1 W and 3 W adds 4, so container 0 reports 11. A later
                        // supply of 6 W with one 2 W device reports 8, and power becomes 19.
                        devicePower = i == 0 ? 0 : powerConsumptions[i].PowerConsumption;
                        foreach (var deviceContainer in powerConsumptions[i].DevicesOnPowerSupply)
                        {
                            // Sums each device's own MaxPower, passed as watts. The power values
                            // that ValidateDevice added to devicePower are discarded by the reset
                            // above.
                            devicePower += UnitConverter.GetPowerInWatt(deviceContainer.Device.General.PowerConsumption.MaxPower, PowerUnit.Watt);
                        }

                        power += devicePower;
                        if (i == 0)
                        {
                            // Group 0's total includes the start supply and coupler power held in
                            // power. Later groups report their own supply and devices.
                            powerConsumptions[i].PowerConsumption = power;
                        }
                        else
                        {
                            powerConsumptions[i].PowerConsumption = devicePower;
                        }

                        // A group is valid only if none of its IO devices has any error. The
                        // supply's own errors are not checked here.
                        powerConsumptions[i].IsPowerConsumptionValid = IsPowerConsumptionValid(powerConsumptions[i]);
                    }
                }
                else
                {
                    // Without a group, every slot goes to ValidateDevice. It hands supplies on to
                    // ValidatePowerSupply, which can still open containers, and subtracts every
                    // other device's draw from current.
                    foreach (var device in line.Devices)
                    {
                        ValidateDevice(device, ref invalidateFollowing, ref devicePower, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine, ref powerConsumptions);
                    }
                }

                // Only the end couplers of the first two lines are checked. An empty end coupler
                // slot sets invalidateFollowing through ValidateLineCoupler, which marks every
                // filled slot of later lines DeviceMissing.
                if (iodb.Lines.IndexOf(line) < 2)
                {
                    // devicePower is reused to capture only the end coupler's power.
                    devicePower = 0;
                    // If a supply inside the line set a budget, the end coupler draws from that
                    // last budget. A budget already used up to zero or below falls back to what
                    // remains of current.
                    if (systemCurrentMax > 0)
                    {
                        ValidateLineCoupler(line.EndCoupler, ref invalidateFollowing, ref devicePower, ref systemCurrentMax, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine);
                    }
                    else
                    {
                        ValidateLineCoupler(line.EndCoupler, ref invalidateFollowing, ref devicePower, ref current, ref deviceCount, ref lineDeviceCount, ref length, ref maxLineHeight, ref maxLineDepth, ref weightInKgLine);
                    }

                    if (line.EndCoupler != null)
                    {
                        // The end coupler's power is counted only when the slot object exists, and
                        // it is added to the newest group.
                        power += devicePower;
                        if (CounterPS > 0)
                        {
                            powerConsumptions[CounterPS-1].PowerConsumption += devicePower;
                            // The last group stays valid only while the end coupler, too, has
                            // none of the listed errors.
                            powerConsumptions[CounterPS-1].IsPowerConsumptionValid = IsPowerConsumptionValid(powerConsumptions[CounterPS-1]) && IsLineCouplerValid(line.EndCoupler);
                        }
                    }
                }

                // Added before the rounding below, so systemWeight is the sum of the raw line
                // weights.
                weight += weightInKgLine;
                // power already holds the supplies, the coupler, group devices and the end
                // coupler.
                systemPowerConsumption += power;

                // Rounded to two decimals for the LineInfo only; the running totals already used
                // the raw values.
                maxLineDepth = Math.Round(maxLineDepth, 2);
                maxLineHeight = Math.Round(maxLineHeight, 2);
                length = Math.Round(length, 2);
                weightInKgLine = Math.Round(weightInKgLine, 2);
                // Id is 1-based line order. The units match the converters used, millimetres for
                // size and kilograms for weight.
                info = new LineInfo
                {
                    Id = iodb.Lines.IndexOf(line) + 1,
                    Width = length,
                    Depth = maxLineDepth,
                    Height = maxLineHeight,
                    Weight = weightInKgLine,
                    UnitDim = "mm"
                };
                info.UnitWeight = "kg";
                // Both branches add the info. Only a line with at least one group gets
                // PowerConsumptionProLine set.
                if (powerConsumptions.Any())
                {
                    info.PowerConsumptionProLine = powerConsumptions;
                    lineInfos.Add(info);
                }
                else
                {
                    lineInfos.Add(info);
                }
            }

            systemWeight = weight;
            systemPower = systemPowerConsumption;
        }

        /// <summary>
        /// Returns true for a null container, or for a group whose IO devices all have empty Errors
        /// lists. A single device with any error makes it false.
        /// </summary>
        public static bool IsPowerConsumptionValid(CalculatingPowerConsumptionContainer powerConsumption)
        {
            var foundDevice = powerConsumption?.DevicesOnPowerSupply.FirstOrDefault(d => d.Errors.Count != 0);
            return foundDevice == null;
        }

        /// <summary>
        /// False for a missing coupler or for one whose Errors contain any code from
        /// ValidationErrors.searchListe. Errors not in that list do not count.
        /// </summary>
        public static bool IsLineCouplerValid(DeviceContainer<Device> lineCoupler)
        {
            return lineCoupler != null && !ValidationErrors.searchListe.Any(code => lineCoupler.Errors.Contains(code));
        }

        /// <summary>
        /// Clears the slot's errors and adds the device's size, weight and power to the running
        /// totals. A real supply then overwrites current with its largest per-voltage current and
        /// appends a new group container. A non-supply device gets WrongDevice and leaves current
        /// as it was; an empty slot sets invalidateFollowing.
        /// </summary>
        private static void ValidatePowerSupply(DeviceContainer<Device> powerSupply, ref bool invalidateFollowing, ref double power, ref double current, ref int deviceCount, ref int lineDeviceCount, ref double lineLength, ref double maxLineHeight, ref double maxLineDepth, ref double weight, ref ObservableCollection<CalculatingPowerConsumptionContainer> powerConsumption)
        {
            powerSupply?.ClearErrors();

            // Raw values in the device's own units. They are read only when a device is present,
            // and converted before use.
            double uH = 0, uW = 0, uD = 0, uWe = 0;
            var dimensionUnit = DimensionUnit.Millimeter;
            double maxPower = 0;
            WeightUnit weightUnit = WeightUnit.Kg;

            if (powerSupply?.Device != null)
            {
                uH = powerSupply.Device.General.Dimensions.Height;
                uW = powerSupply.Device.General.Dimensions.Width;
                uD = powerSupply.Device.General.Dimensions.Depth;
                uWe = powerSupply.Device.General.Weight.Value;
                dimensionUnit = powerSupply.Device.General.Dimensions.Unit;
                maxPower = powerSupply.Device.General.PowerConsumption.MaxPower;
                weightUnit = powerSupply.Device.General.Weight.Unit;
            }

            // After an earlier gap the device still counts toward size, weight and power, but it
            // gets DeviceMissing and opens no group or current budget.
            if (invalidateFollowing)
            {
                if (powerSupply?.Device != null)
                {
                    var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                    var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                    var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                    var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                    var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                    if (uHmm > maxLineHeight)
                        maxLineHeight = uHmm;
                    if (uDmm > maxLineDepth)
                        maxLineDepth = uDmm;
                    lineLength += uWmm;
                    weight += uWkg;
                    power += uPW;
                    lineDeviceCount++;

                    powerSupply.IsValid = false;
                    powerSupply.AddError(ValidationErrors.ErrorCodes.DeviceMissing);
                }
            }
            else
            {
                int index;
                if (powerSupply?.Device != null)
                {
                    {
                        // Finds the line holding this container, first among the device slots and
                        // then as a line's start supply. If neither matches, index stays -1.
                        index = Iodb.Lines.Select((line, i) => new { line, i }).FirstOrDefault(x => x.line.Devices.Contains(powerSupply))?.i ?? -1;
                        if (index < 0)
                            index = Iodb.Lines.Select((line, i) => new { line, i }).FirstOrDefault(x => Equals(x.line.StartPowerSupply, powerSupply))?.i ?? -1;
                    }
                    // The last position in that line's slots. A start supply is not among them, so
                    // it gets position 0 when the line has a start supply.
                    int devicePos = Iodb.Lines[index].Devices.Select((device, i) => new { device, i }).LastOrDefault(x => Equals(x.device, powerSupply))?.i ?? -1;
                    if (devicePos < 0 && Iodb.Lines[index].StartPowerSupply != null)
                        devicePos = 0;
                    var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                    var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                    var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                    var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                    var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                    if (uHmm > maxLineHeight)
                        maxLineHeight = uHmm;
                    if (uDmm > maxLineDepth)
                        maxLineDepth = uDmm;
                    lineLength += uWmm;
                    weight += uWkg;
                    power += uPW;
                    lineDeviceCount++;


                    // Any other device type in a supply slot is rejected, and it adds no group.
                    if (!(powerSupply.Device is PowerSupplyDevice))
                    {
                        powerSupply.IsValid = false;
                        powerSupply.AddError(ValidationErrors.ErrorCodes.WrongDevice);
                    }
                    else
                    {
                        var ps = powerSupply.Device as PowerSupplyDevice;
                        if (ps != null)
                        {
                            // The budget is the largest current across the supply's voltage
                            // entries, in amperes, and it replaces whatever budget was left. For
                            // example, entries of 10 A and 4 A give 10, not 14.
                            var maximumCurrent = ps.PowerSupply.Voltage.Max(v => UnitConverter.GetCurrentInAmpere(v.MaxCurrentValue, v.CurrentUnit));
                            current = maximumCurrent;
                        }

                        powerSupply.IsValid = true;

                        // Counted only for a real supply, so the caller's CounterPS - 1 indexes
                        // this new container.
                        CounterPS++;
                        CounterPS_InSystem++;
                        // PowerConsumption takes the running power as it stands once this supply's
                        // watts are added. The caller later adds coupler and device power to it.
                        var powerConsumptionContainer = new CalculatingPowerConsumptionContainer
                        {
                            PowerSupplyNumberInLine = CounterPS,
                            PowerSupplyNumberInSystem = CounterPS_InSystem,
                            PowerSupplyIndex = devicePos,
                            PowerConsumption = power,
                            DevicesOnPowerSupply = new List<DeviceContainer<Device>>()
                        };
                        powerConsumption.Add(powerConsumptionContainer);
                    }
                }
                else
                {
                    // An empty slot object counts as valid itself; the failure lands on the slots
                    // after it.
                    if (powerSupply != null)
                        powerSupply.IsValid = true;
                    invalidateFollowing = true;
                }
            }

            // Checked after this slot's width is added, so the slot that pushes the running length
            // past ValidationRules.MaxLineLength is the first one flagged. A length exactly equal
            // to the limit passes. This also runs for a slot already marked DeviceMissing.
            if (powerSupply?.Device != null && lineLength > ValidationRules.MaxLineLength)
            {
                powerSupply.IsValid = false;
                powerSupply.AddError(ValidationErrors.ErrorCodes.InvalidLineLength);
            }
        }

        /// <summary>
        /// Checks the first line's start coupler. A bus coupler or logic controller passes the type
        /// check and subtracts its MaxCurrent from current, and it stays valid only while current
        /// remains above zero. Any other device gets WrongDevice, and an empty slot sets
        /// invalidateFollowing.
        /// </summary>
        private static void ValidateBusCoupler(DeviceContainer<Device> device, ref bool invalidateFollowing, ref double power, ref double current, ref int deviceCount, ref int lineDeviceCount, ref double lineLength, ref double maxLineHeight, ref double maxLineDepth, ref double weight)
        {
            device?.ClearErrors();

            double uH = 0, uW = 0, uD = 0, uWe = 0;
            var dimensionUnit = DimensionUnit.Millimeter;
            double maxPower = 0;
            WeightUnit weightUnit = WeightUnit.Kg;

            if (device?.Device != null)
            {
                uH = device.Device.General.Dimensions.Height;
                uW = device.Device.General.Dimensions.Width;
                uD = device.Device.General.Dimensions.Depth;
                uWe = device.Device.General.Weight.Value;
                dimensionUnit = device.Device.General.Dimensions.Unit;
                maxPower = device.Device.General.PowerConsumption.MaxPower;
                weightUnit = device.Device.General.Weight.Unit;
            }
            if (invalidateFollowing)
            {
                if (device?.Device != null)
                {
                    var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                    var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                    var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                    var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                    var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                    if (uHmm > maxLineHeight)
                        maxLineHeight = uHmm;
                    if (uDmm > maxLineDepth)
                        maxLineDepth = uDmm;
                    lineLength += uWmm;
                    weight += uWkg;
                    power += uPW;
                    deviceCount++;
                    lineDeviceCount++;

                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.DeviceMissing);
                }
            }
            else if (device?.Device != null)
            {
                var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);

                if (uHmm > maxLineHeight)
                    maxLineHeight = uHmm;
                if (uDmm > maxLineDepth)
                    maxLineDepth = uDmm;
                lineLength += uWmm;
                weight += uWkg;
                power += uPW;
                lineDeviceCount++;

                if (!(device.Device is BusCouplerDevice) && !(device.Device is LogicControllerDevice))
                {
                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.WrongDevice);
                }
                else
                {
                    var deviceCurrent = 0.0D;
                    // Both accepted types take their draw from the same General.PowerConsumption
                    // fields.
                    if (device.Device is BusCouplerDevice)
                    {
                        var dev = device.Device as BusCouplerDevice;
                        deviceCurrent = UnitConverter.GetCurrentInAmpere(dev.General.PowerConsumption.MaxCurrent, dev.General.PowerConsumption.CurrentUnit);
                    }
                    else if (device.Device is LogicControllerDevice)
                    {
                        var dev = device.Device as LogicControllerDevice;
                        deviceCurrent = UnitConverter.GetCurrentInAmpere(dev.General.PowerConsumption.MaxCurrent, dev.General.PowerConsumption.CurrentUnit);
                    }

                    // Example: a 10 A budget and a 0.5 A coupler leave 9.5 A. A result of exactly
                    // 0 already counts as InsufficientCurrent.
                    current -= deviceCurrent;
                    if (current > 0)
                    {
                        device.IsValid = true;
                    }
                    else
                    {
                        device.IsValid = false;
                        device.AddError(ValidationErrors.ErrorCodes.InsufficientCurrent);
                    }
                }
            }
            else
            {
                // The empty coupler slot itself stays valid, but everything after it will be
                // marked DeviceMissing.
                invalidateFollowing = true;
                if (device != null)
                    device.IsValid = true;
            }

            if (device?.Device != null && lineLength > ValidationRules.MaxLineLength)
            {
                device.IsValid = false;
                device.AddError(ValidationErrors.ErrorCodes.InvalidLineLength);
            }
        }

        /// <summary>
        /// Applies the same checks as ValidateBusCoupler, but accepts only LineCouplerDevice. It is
        /// used for the start couplers of later lines and for end couplers. It reads no static
        /// state.
        /// </summary>
        public static void ValidateLineCoupler(DeviceContainer<Device> lineCoupler, ref bool invalidateFollowing, ref double power, ref double current, ref int deviceCount, ref int lineDeviceCount, ref double lineLength, ref double maxLineHeight, ref double maxLineDepth, ref double weight)
        {
            lineCoupler?.ClearErrors();

            double uH = 0, uW = 0, uD = 0, uWe = 0;
            var dimensionUnit = DimensionUnit.Millimeter;
            double maxPower = 0;
            WeightUnit weightUnit = WeightUnit.Kg;

            if (lineCoupler?.Device != null)
            {
                uH = lineCoupler.Device.General.Dimensions.Height;
                uW = lineCoupler.Device.General.Dimensions.Width;
                uD = lineCoupler.Device.General.Dimensions.Depth;
                uWe = lineCoupler.Device.General.Weight.Value;
                dimensionUnit = lineCoupler.Device.General.Dimensions.Unit;
                maxPower = lineCoupler.Device.General.PowerConsumption.MaxPower;
                weightUnit = lineCoupler.Device.General.Weight.Unit;
            }

            if (invalidateFollowing)
            {
                if (lineCoupler?.Device != null)
                {
                    var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                    var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                    var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                    var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                    var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                    if (uHmm > maxLineHeight)
                        maxLineHeight = uHmm;
                    if (uDmm > maxLineDepth)
                        maxLineDepth = uDmm;
                    lineLength += uWmm;
                    weight += uWkg;
                    power += uPW;
                    lineDeviceCount++;

                    lineCoupler.IsValid = false;
                    lineCoupler.AddError(ValidationErrors.ErrorCodes.DeviceMissing);
                }
            }
            else if (lineCoupler?.Device != null)
            {
                var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);

                if (uHmm > maxLineHeight)
                    maxLineHeight = uHmm;
                if (uDmm > maxLineDepth)
                    maxLineDepth = uDmm;
                lineLength += uWmm;
                weight += uWkg;
                power += uPW;
                lineDeviceCount++;

                if (!(lineCoupler.Device is LineCouplerDevice))
                {
                    lineCoupler.IsValid = false;
                    lineCoupler.AddError(ValidationErrors.ErrorCodes.WrongDevice);
                }
                else
                {
                    var dev = lineCoupler.Device as LineCouplerDevice;
                    var deviceCurrent = UnitConverter.GetCurrentInAmpere(dev.General.PowerConsumption.MaxCurrent, dev.General.PowerConsumption.CurrentUnit);
                    // Draws from whichever budget the caller passed: the start supply's remainder,
                    // or the last inner supply's budget for an end coupler.
                    current -= deviceCurrent;
                    if (current > 0)
                    {
                        lineCoupler.IsValid = true;
                    }
                    else
                    {
                        lineCoupler.IsValid = false;
                        lineCoupler.AddError(ValidationErrors.ErrorCodes.InsufficientCurrent);
                    }
                }
            }
            else
            {
                // A null or empty end coupler slot also lands here, so a missing end coupler on
                // the first two lines invalidates every later line.
                invalidateFollowing = true;
                if (lineCoupler != null)
                    lineCoupler.IsValid = true;
            }

            if (lineCoupler?.Device != null && lineLength > ValidationRules.MaxLineLength)
            {
                lineCoupler.IsValid = false;
                lineCoupler.AddError(ValidationErrors.ErrorCodes.InvalidLineLength);
            }
        }

        /// <summary>
        /// Checks one device slot against the current budget passed in. A supply is handed to
        /// ValidatePowerSupply, and a bus or line coupler gets WrongDevice. Any other device
        /// subtracts its MaxCurrent from the budget. The method also raises InvalidTotalDeviceCount
        /// once the system-wide IO count passes ValidationRules.MaxIoDevicesTotal.
        /// </summary>
        private static void ValidateDevice(DeviceContainer<Device> device, ref bool invalidateFollowing, ref double power, ref double current, ref int deviceCount, ref int lineDeviceCount, ref double lineLength, ref double maxLineHeight, ref double maxLineDepth, ref double weight, ref ObservableCollection<CalculatingPowerConsumptionContainer> powerConsumption)
        {
            device?.ClearErrors();

            double uH = 0, uW = 0, uD = 0, uWe = 0;
            var dimensionUnit = DimensionUnit.Millimeter;
            double maxPower = 0;
            var weightUnit = WeightUnit.Kg;

            if (device?.Device != null)
            {
                uH = device.Device.General.Dimensions.Height;
                uW = device.Device.General.Dimensions.Width;
                uD = device.Device.General.Dimensions.Depth;
                uWe = device.Device.General.Weight.Value;
                dimensionUnit = device.Device.General.Dimensions.Unit;
                maxPower = device.Device.General.PowerConsumption.MaxPower;
                weightUnit = device.Device.General.Weight.Unit;
            }

            if (invalidateFollowing)
            {
                if (device?.Device != null)
                {
                    var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                    var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                    var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                    var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                    var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                    if (uHmm > maxLineHeight)
                        maxLineHeight = uHmm;
                    if (uDmm > maxLineDepth)
                        maxLineDepth = uDmm;
                    lineLength += uWmm;
                    weight += uWkg;
                    power += uPW;
                    // IO devices count toward the system-wide limit even when marked
                    // DeviceMissing.
                    if (device.Device is IoDevice)
                        deviceCount++;
                    lineDeviceCount++;

                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.DeviceMissing);
                    return;
                }
            }
            else if (device?.Device != null)
            {
                // Delegating resets current to the new supply's budget and may open a group. Its
                // power still goes into the same ref power.
                if (device.Device is PowerSupplyDevice)
                {
                    ValidatePowerSupply(device, ref invalidateFollowing, ref power, ref current, ref deviceCount, ref lineDeviceCount, ref lineLength, ref maxLineHeight, ref maxLineDepth, ref weight, ref powerConsumption);
                    return;
                }

                var uHmm = UnitConverter.GetDiminMillimeter(uH, dimensionUnit);
                var uWmm = UnitConverter.GetDiminMillimeter(uW, dimensionUnit);
                var uDmm = UnitConverter.GetDiminMillimeter(uD, dimensionUnit);
                var uWkg = UnitConverter.GetWeightInKg(uWe, weightUnit);
                var uPW = UnitConverter.GetPowerInWatt(maxPower, PowerUnit.Watt);
                if (uHmm > maxLineHeight)
                    maxLineHeight = uHmm;
                if (uDmm > maxLineDepth)
                    maxLineDepth = uDmm;
                lineLength += uWmm;
                weight += uWkg;
                power += uPW;
                // Only IO devices count toward the system-wide limit, while lineDeviceCount counts
                // every device processed.
                if (device.Device is IoDevice)
                    deviceCount++;
                lineDeviceCount++;
                if (device.Device == null)
                {
                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.WrongDevice);
                }
                else if (device.Device is LineCouplerDevice || device.Device is BusCouplerDevice)
                {
                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.WrongDevice);
                }
                else
                {
                    double deviceCurrent;
                    var dev = device.Device;
                    deviceCurrent = UnitConverter.GetCurrentInAmpere(dev.General.PowerConsumption.MaxCurrent, dev.General.PowerConsumption.CurrentUnit);

                    // Example: with 3 A left, a 1 A device leaves 2 A and is valid. A following 2
                    // A device leaves 0 and gets InsufficientCurrent.
                    current -= deviceCurrent;
                    if (current > 0)
                    {
                        device.IsValid = true;
                    }
                    else
                    {
                        device.IsValid = false;
                        device.AddError(ValidationErrors.ErrorCodes.InsufficientCurrent);
                    }
                }

                // Same length rule as the supply and coupler checks, applied after this device's
                // width is added.
                if (device?.Device != null && lineLength > ValidationRules.MaxLineLength)
                {
                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.InvalidLineLength);
                }

                // deviceCount spans all lines of the call, so the first IO device past the limit,
                // and every one after it, gets InvalidTotalDeviceCount. A count exactly equal to
                // the limit passes.
                if (device?.Device is IoDevice && deviceCount > ValidationRules.MaxIoDevicesTotal)
                {
                    device.IsValid = false;
                    device.AddError(ValidationErrors.ErrorCodes.InvalidTotalDeviceCount);
                    return;
                }
            }
            else
            {
                // The empty slot itself is valid. Only the slots after it, in this line and in
                // later lines, become DeviceMissing.
                invalidateFollowing = true;
                if (device != null)
                    device.IsValid = true;
            }
        }
    }
}
