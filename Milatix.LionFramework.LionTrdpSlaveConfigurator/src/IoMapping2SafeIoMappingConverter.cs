/*
 * A WPF value converter that translates an IoMappingContainer into a SafeIoMappingContainer and
 * back. Each direction builds a new entity and copies ComId and, for each element mapping,
 * DatasetElementIdx, IoSlot and IoOffset. ApplyChanges is called on the new container before it is
 * returned. Any other input type yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class IoMapping2SafeIoMappingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IoMappingContainer)
            {
                // A new container is built on every call, so edits made through the result never
                // reach the source container.
                SafeIoMappingContainer sContainer = new SafeIoMappingContainer(new SafeIoMapping());
                IoMappingContainer io = value as IoMappingContainer;
                sContainer.ComId = io.ComId;
                // Mappings are copied in source order. The index comes from the wrapped Entity,
                // while slot and offset come from the container.
                foreach (ElementMappingContainer element in io.ElementMappings)
                {
                    SafeElementMapping sElementMapping = new SafeElementMapping();
                    sElementMapping.DatasetElementIdx = element.Entity.DatasetElementIdx;
                    sElementMapping.IoSlot = element.IoSlot;
                    sElementMapping.IoOffset = element.IoOffset;
                    sContainer.AddSafeElementMapping(new SafeElementMappingContainer(sElementMapping));

                }
                // Called only after all mappings have been added.
                sContainer.ApplyChanges();
                return sContainer;
            }
            // A null value or any other type also ends here.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SafeIoMappingContainer)
            {

                // The mirror of Convert, building a plain IoMappingContainer from the safe one.
                IoMappingContainer io = new IoMappingContainer(new IoMapping());
                SafeIoMappingContainer sContainer = value as SafeIoMappingContainer;
                io.ComId = sContainer.ComId;
                foreach (SafeElementMappingContainer element in sContainer.SafeElementMappings)
                {

                    ElementMapping elementMapping = new ElementMapping();
                    elementMapping.DatasetElementIdx = element.Entity.DatasetElementIdx;
                    elementMapping.IoSlot = element.IoSlot;
                    elementMapping.IoOffset = element.IoOffset;
                    io.AddElementMapping(new ElementMappingContainer(elementMapping));

                }
                io.ApplyChanges();
                
                return io;
            }
            return null;
        }
    }
}
