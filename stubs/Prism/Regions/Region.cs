// Replacement of Prism 4.1 (Microsoft.Practices.Prism.Regions), which is not served: only the members this
// program calls. A region holds views by name, knows the active ones, drops deactivated views whose KeepAlive
// is false, can hand a view its own (scoped) region manager, and navigates to a view by its name or type name,
// telling the INavigationAware views and view models (OnNavigatedFrom, IsNavigationTarget, OnNavigatedTo).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegion region, string source)
        {
            Region = region;
            Source = source;
        }

        public IRegion Region { get; private set; }

        /// <summary>The view name or type name navigated to.</summary>
        public string Source { get; private set; }
    }

    public interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionManager RegionManager { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);

        void RequestNavigate(string source);
    }

    public class Region : IRegion
    {
        private class ViewsCollection : ObservableCollection<object>, IViewsCollection
        {
        }

        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();

        public string Name { get; set; }

        public IViewsCollection Views
        {
            get { return views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return activeViews; }
        }

        public IRegionManager RegionManager { get; set; }

        public IRegionManager Add(object view)
        {
            return Add(view, null, false);
        }

        public IRegionManager Add(object view, string viewName)
        {
            return Add(view, viewName, false);
        }

        /// <summary>Adds the view; with createRegionManagerScope the view gets a new region manager of its own, which is returned.</summary>
        public IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (viewName != null && GetView(viewName) != null)
            {
                throw new InvalidOperationException("The region " + Name + " already holds a view named " + viewName);
            }
            IRegionManager manager = RegionManager;
            if (createRegionManagerScope)
            {
                manager = RegionManager.CreateRegionManager();
                Regions.RegionManager.AttachScope(view, manager);
            }
            viewNames[view] = viewName;
            views.Add(view);
            return manager;
        }

        public void Remove(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The region " + Name + " does not hold this view.");
            }
            activeViews.Remove(view);
            views.Remove(view);
            viewNames.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The region " + Name + " does not hold this view.");
            }
            if (!activeViews.Contains(view))
            {
                activeViews.Add(view);
            }
        }

        /// <summary>Deactivates the view and removes it when it (or its view model) says KeepAlive false.</summary>
        public void Deactivate(object view)
        {
            if (activeViews.Remove(view))
            {
                var lifetime = (view as IRegionMemberLifetime) ?? (Regions.RegionManager.GetDataContext(view) as IRegionMemberLifetime);
                if (lifetime != null && !lifetime.KeepAlive)
                {
                    Remove(view);
                }
            }
        }

        public object GetView(string viewName)
        {
            return viewNames.Where(p => p.Value == viewName).Select(p => p.Key).FirstOrDefault();
        }

        /// <summary>Navigates to the view added under the name source (or of that type name) that accepts it.</summary>
        public void RequestNavigate(string source)
        {
            var context = new NavigationContext(this, source);
            object target = views.FirstOrDefault(v => (viewNames[v] == source || v.GetType().Name == source || v.GetType().FullName == source)
                && NavigationAware(v).All(n => n.IsNavigationTarget(context)));
            if (target == null)
            {
                return;
            }
            foreach (object active in activeViews.ToList())
            {
                NavigationAware(active).ForEach(n => n.OnNavigatedFrom(context));
            }
            Activate(target);
            NavigationAware(target).ForEach(n => n.OnNavigatedTo(context));
        }

        private static List<INavigationAware> NavigationAware(object view)
        {
            return new[] { view, Regions.RegionManager.GetDataContext(view) }.OfType<INavigationAware>().Distinct().ToList();
        }
    }

    /// <summary>A region with at most one active view (a ContentControl's).</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object active in ActiveViews.Where(v => v != view).ToList())
            {
                Deactivate(active);
            }
            base.Activate(view);
        }
    }
}
