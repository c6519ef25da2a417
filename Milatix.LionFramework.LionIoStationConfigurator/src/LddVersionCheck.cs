/*
 * Compares the devices stored in an Iodb container with the current device list and LDD version
 * read from a data provider, and can update the container to match. The list and version are read
 * once in the constructor, so every check reflects the provider's state at that moment.
 * CheckVersion walks each line's start power supply, start coupler, devices and end coupler,
 * classifies each through CompareDevice and folds the results into one overall result with
 * UpdateResult. ApplyIodbChanges walks the same positions, replaces each device with a clone of
 * the current one matched by order number, and drops positions whose device is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Class for getting version information for Iodb container and lists.
    /// </summary>
    public class LddVersionCheck : ILddVersionCheck
    {
        /// <summary>List of devices.</summary>
        private IList<Device> Devices { get; set; }
        /// <summary>LDD version of devices list.</summary>
        private string LddVersion { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LddVersionCheck()
        {
            // Resolved from the service locator, so a provider must be registered before this
            // class is constructed.
            ILddDataProvider dataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            Devices = dataProvider.GetAllDevices();
            LddVersion = dataProvider.GetLddVersion();
        }

        /// <summary>
        /// Checks if Iodb devices are part of current device list.
        /// </summary>
        /// <param name="iodb">Iodb container to check.</param>
        /// <returns>Check result. <see cref="LddCheckResult"/></returns>
        public LddCheckResult CheckVersion(IodbContainer iodb)
        {
            // LDD Version
            LddCheckResult result = LddCheckResult.Unchanged;
            // A differing list version alone gives MinorChanges, even if every device matches;
            // device results can still raise it to CriticalChanges.
            if (LddVersion != iodb.LddVersion)
            {
                result = LddCheckResult.MinorChanges;
            }

            // Every position is checked even after a critical result, because UpdateResult never
            // lowers the result.
            foreach (LineContainer line in iodb.Lines)
            {
                // Empty positions return NoDevice and leave the result as it is.
                UpdateResult(CompareDevice(line.StartPowerSupply), ref result);
                UpdateResult(CompareDevice(line.StartCoupler), ref result);

                foreach (DeviceContainer<Device> container in line.Devices)
                {
                    UpdateResult(CompareDevice(container), ref result);
                }

                UpdateResult(CompareDevice(line.EndCoupler), ref result);
            }

            return result;
        }

        /// <summary>
        /// Applies changes in device list to Iodb container.
        /// </summary>
        /// <param name="iodb">Iodb container.</param>
        public void ApplyIodbChanges(IodbContainer iodb)
        {
            // Stamping the current version means a later CheckVersion on this instance no longer
            // reports MinorChanges for the version alone.
            iodb.LddVersion = LddVersion;

            foreach (LineContainer line in iodb.Lines)
            {
                ApplyDevice(line.StartPowerSupply);
                // ApplyDevice clears Device when the order number is no longer listed, and the
                // emptied container is then removed from the line; a container that already had no
                // device is removed the same way.
                if (line.StartPowerSupply != null && line.StartPowerSupply.Device == null)
                {
                    line.StartPowerSupply = null;
                }

                ApplyDevice(line.StartCoupler);
                if (line.StartCoupler != null && line.StartCoupler.Device == null)
                {
                    line.StartCoupler = null;
                }

                // Removals are collected and done after the loop, because standard .NET
                // collections do not allow changes while a foreach enumerates them.
                List<DeviceContainer<Device>> remove = new List<DeviceContainer<Device>>();

                foreach (DeviceContainer<Device> container in line.Devices)
                {
                    ApplyDevice(container);

                    if (container.Device == null)
                    {
                        remove.Add(container);
                    }
                }

                foreach (DeviceContainer<Device> container in remove)
                {
                    line.Devices.Remove(container);
                }

                ApplyDevice(line.EndCoupler);
                if (line.EndCoupler != null && line.EndCoupler.Device == null)
                {
                    line.EndCoupler = null;
                }
            }
        }

        /// <summary>
        /// Updates device check result.
        /// </summary>
        /// <param name="deviceResult">Device check result.</param>
        /// <param name="lddResult">Iodb check result.</param>
        private void UpdateResult(DeviceCheckResult deviceResult, ref LddCheckResult lddResult)
        {
            // Results only move upward. NoDevice and ContentUnchanged (which has no case) change
            // nothing, ContentChanged lifts Unchanged to MinorChanges, and DeviceNotFound or
            // VersionChanged forces CriticalChanges. For example, the sequence ContentChanged,
            // VersionChanged, ContentChanged gives Minor, then Critical, and Critical stays.
            switch (deviceResult)
            {
                case DeviceCheckResult.NoDevice:
                    break;
                case DeviceCheckResult.DeviceNotFound:
                case DeviceCheckResult.VersionChanged:
                    lddResult = LddCheckResult.CriticalChanges;
                    break;
                case DeviceCheckResult.ContentChanged:
                    // This guard keeps a later content-only change from downgrading an earlier
                    // critical result.
                    if (lddResult != LddCheckResult.CriticalChanges)
                    {
                        lddResult = LddCheckResult.MinorChanges;
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares iodb device to current device in device list.
        /// </summary>
        /// <param name="iodbDevice">Iodb device container to compare.</param>
        /// <returns>Compare result. <see cref="DeviceCheckResult"/></returns>
        private DeviceCheckResult CompareDevice(DeviceContainer<Device> iodbDevice)
        {
            if (iodbDevice != null && iodbDevice.Device != null)
            {
                // Devices are matched by order number alone; if several list entries share one,
                // the first wins.
                Device currentDevice = Devices.FirstOrDefault(d => d.OrderNumber == iodbDevice.Device.OrderNumber);

                DeviceCheckResult result = DeviceCheckResult.ContentUnchanged;

                if (currentDevice == null)
                {
                    result = DeviceCheckResult.DeviceNotFound;
                }
                else
                {
                    // Version
                    if (iodbDevice.Device.HwVersion != currentDevice.HwVersion ||
                        iodbDevice.Device.SwVersion != currentDevice.SwVersion)
                    {
                        // A hardware or software version difference takes precedence over any
                        // other difference; Device.Equals is consulted only when both versions
                        // match.
                        result = DeviceCheckResult.VersionChanged;
                    }
                    // check for other changes
                    else if (!iodbDevice.Device.Equals(currentDevice))
                    {
                        result = DeviceCheckResult.ContentChanged;
                    }
                    else
                    {
                        result = DeviceCheckResult.ContentUnchanged;
                    }
                }

                return result;
            }

            // A missing container, or one without a device, is neutral rather than a failure.
            return DeviceCheckResult.NoDevice;
        }

        /// <summary>
        /// Applies current device version.
        /// </summary>
        /// <param name="container">Iodb device container.</param>
        private void ApplyDevice(DeviceContainer<Device> container)
        {
            if (container != null && container.Device != null)
            {
                // The same order-number match as CompareDevice is used, so the stored device is
                // replaced whether the difference was a version or only content.
                Device device = Devices.FirstOrDefault(d => d.OrderNumber == container.Device.OrderNumber);

                if (device != null)
                {
                    container.Device = (Device)device.Clone();
                }
                else
                {
                    // The caller then removes or nulls this container, because its device is no
                    // longer in the list.
                    container.Device = null;
                }
            }
        }
    }
}
