using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Base of the view models: property change notification by name, by caller or by an expression naming a
    /// property or field. As navigation target it accepts every navigation and does nothing on it; view models
    /// that need more implement INavigationAware themselves.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            OnPropertyChanged(((MemberExpression)body).Member.Name);
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
