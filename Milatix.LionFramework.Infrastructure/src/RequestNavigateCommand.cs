/*
 * Command that asks its region manager to show a named view in a named region. It is always
 * enabled.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Navigates the region regionName of its region manager to the view viewName.
    /// </summary>
    public class RequestNavigateCommand : ICommand
    {
        private readonly string viewName;
        private readonly string regionName;
        private readonly IRegionManager regionManager;

        public RequestNavigateCommand(string viewName, string regionName, IRegionManager regionManager)
        {
            this.viewName = viewName;
            this.regionName = regionName;
            this.regionManager = regionManager;
        }

        /// <summary>
        /// This event is never raised, because CanExecute always returns the same value.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is ignored, so every run repeats the same navigation.
        /// </summary>
        public void Execute(object parameter)
        {
            regionManager.RequestNavigate(regionName, viewName);
        }
    }
}
