/*
 * Declares the navigation contract: links back to its file view model, holds a device container
 * and offers a TDB tree refresh.
 */
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ITdbSil2NavigationViewModel
  {
    ITdbSil2FileViewModel FileViewModel { get; set; }
    DeviceContainer DeviceContainer { get; set; }

    void UpdateTdbTree();
  }
}
