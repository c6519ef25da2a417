/*
 * Maintains a newest-first list of result view models for display, ignoring any result whose ID is
 * already listed. Sets are added one result at a time, and Cleanup replaces the collection, so it
 * raises a change for InfoList itself.
 */
using System;
using System.Linq;
using Milatix.LionFramework.Infrastructure;
using System.Collections.ObjectModel;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    public class ResultPresenterVM : BaseViewModel
    {
        public ObservableCollection<ResultInfoVM> InfoList { get { return _InfoList; } }
        private ObservableCollection<ResultInfoVM> _InfoList = new ObservableCollection<ResultInfoVM>();

        public ResultPresenterVM()
            : base()
        { 
            
        }

        public void Add(ResultSet rs)
        {
            if (rs == null)
                return;
            // Reversing before inserting at the front keeps the set's order: A, B, C go in as C,
            // B, A, leaving A, B, C on top.
            Enumerable.Reverse(rs.Results).ToList().ForEach(x => Add(x));

            OnPropertyChanged("InfoList");
        }

        private bool IsKnown(Result res)
        {
           return _InfoList.FirstOrDefault(x => x.ID == res.ID) != null ? true : false;
        }

        public void Add(Result res)
        {
            if (!IsKnown(res))
            {
                _InfoList.Insert(0, new ResultInfoVM(res));
                OnPropertyChanged("InfoList");
            }
        }

        public void Clear()
        {
            _InfoList.Clear();
        }

        public void Cleanup()
        {
            // Only warnings survive.
            _InfoList = new ObservableCollection<ResultInfoVM>(_InfoList.Where(x => x.Result.Condition == ResultCondition.Warning));
            OnPropertyChanged("InfoList");
        }
    }
}
