// The TRDP slave configurator edits the same TRDP entities as the TRDP SIL2 slave configurator and
// uses its containers where they fit unchanged. These aliases make them visible under their plain
// names in every file.
global using TdbDataType = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.TdbDataType;
global using TdbDataTypeCollection = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.TdbDataTypeCollection;
global using ComParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.ComParameterContainer;
global using SourceContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.SourceContainer;
global using DestinationContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.DestinationContainer;
global using SdtParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.SdtParameterContainer;
global using TargetDeviceContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.TargetDeviceContainer;
global using TdbVersionContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.TdbVersionContainer;
global using TrdpProcessContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.TrdpProcessContainer;
global using MDParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.MDParameterContainer;
global using PDParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.PDParameterContainer;
global using MDComParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.MDComParameterContainer;
global using PDComParameterContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.PDComParameterContainer;
global using FileProtectionContainer = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container.FileProtectionContainer;
