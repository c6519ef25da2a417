/*
 * Code-behind for a XAML view; its constructor only loads the components declared in the markup.
 */
namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
   public partial class NsdbSignalDataListView
   {
      public NsdbSignalDataListView()
      {
         InitializeComponent();
      }
   }
}
