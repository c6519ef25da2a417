using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// The result list shown below an editor: newest entries first, each result once.
    /// </summary>
    public class ResultPresenterVM : BaseViewModel
    {
        private ObservableCollection<ResultInfoVM> _infoList = new ObservableCollection<ResultInfoVM>();

        public ObservableCollection<ResultInfoVM> InfoList { get { return _infoList; } }

        public void Add(ResultSet rs)
        {
            if (rs == null)
                return;
            // Inserting the reversed set at index 0 keeps the set in its own order above older entries.
            rs.Results.Reverse().ToList().ForEach(x => Add(x));
        }

        public void Add(Result res)
        {
            if (res != null && _infoList.FirstOrDefault(x => x.Result.ID == res.ID) == null)
            {
                _infoList.Insert(0, new ResultInfoVM(res));
                OnPropertyChanged("InfoList");
            }
        }

        public void Clear()
        {
            _infoList.Clear();
        }

        /// <summary>
        /// Keeps only the warnings.
        /// </summary>
        public void Cleanup()
        {
            _infoList = new ObservableCollection<ResultInfoVM>(_infoList.Where(x => x.Result.Condition == ResultCondition.Warning));
            OnPropertyChanged("InfoList");
        }
    }

    /// <summary>
    /// One entry of the result list.
    /// </summary>
    public class ResultInfoVM : BaseViewModel
    {
        public ResultInfoVM(Result result)
        {
            Result = result;
        }

        public Result Result { get; private set; }

        public ResultCondition Condition { get { return Result.Condition; } }

        public string Text { get { return Result.ResultDescription; } }
    }
}
