using System;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator
{
  [Module(ModuleName = "LionPlcSlaveConfiguratorModule")]
  public class LionPlcSlaveConfiguratorModule : BaseModule, ILionPlcSlaveConfiguratorModule
  {
    public LionPlcSlaveConfiguratorModule()
    {
      Name = "LionPlcSlaveConfigurator";
      Category = "Main";
    }

    protected override void PreInitialize()
    {

    }

    protected override void CreateViews()
    {
    }

    protected override void RegisterViewsAndServices()
    {
      // Registers this instance so later resolves of the interface return this module rather than
      // a new one.
      ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionPlcSlaveConfiguratorModule>(this);

      // The handler subscribes to file events in its constructor, so it is created and kept here
      // once.
      ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());

      // Named registration lets the view be resolved by the key "NsdbFileView".
      ServiceLocator.Instance.RegisterType<Object, NsdbPlcFileView>("NsdbFileView");
      ServiceLocator.Instance.RegisterType<INsdbPlcFileViewModel, NsdbPlcFileViewModel>();
      ServiceLocator.Instance.RegisterType<IPlcNavigationViewModel, PlcNavigationViewModel>();
    }
  }
}
