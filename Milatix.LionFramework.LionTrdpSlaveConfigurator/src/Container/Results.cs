using System.Collections.Generic;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// One check or load result with its condition and a text for the user.
    /// </summary>
    public class Result
    {
        public Result(ResultCondition condition)
        {
            Condition = condition;
        }

        public ResultCondition Condition { get; private set; }

        public virtual string ResultDescription => Condition.ToString();

        public override string ToString() => ResultDescription;
    }

    /// <summary>
    /// A result that carries its own text.
    /// </summary>
    public class ResultText : Result
    {
        private readonly string _text;

        public ResultText(ResultCondition condition, string text) : base(condition)
        {
            _text = text;
        }

        public override string ResultDescription => _text;
    }

    /// <summary>
    /// A failed or doubtful step of loading a TRDP file.
    /// </summary>
    public class Result_TRDP_Load : Result
    {
        public Result_TRDP_Load(ResultCondition condition, ResultReason_TRDP_Load reason, string filename, string detail = null) : base(condition)
        {
            Reason = reason;
            Filename = filename;
            Detail = detail;
        }

        public ResultReason_TRDP_Load Reason { get; private set; }
        public string Filename { get; private set; }
        public string Detail { get; private set; }

        public override string ResultDescription => "TRDP file " + Filename + ": " + Reason + (string.IsNullOrEmpty(Detail) ? "" : " (" + Detail + ")");
    }

    /// <summary>
    /// Collects results and keeps one overall condition that only escalates: Success, then
    /// Warning, then Error (same rule as the MVB slave's result set).
    /// </summary>
    public class ResultSet
    {
        private readonly List<Result> _resultList = new List<Result>();

        public ResultCondition Condition { get; private set; }

        public Result[] Results => _resultList.ToArray();

        public void Add(Result res)
        {
            if (res == null) return;
            Escalate(res.Condition);
            _resultList.Add(res);
        }

        public void Add(ResultSet rs)
        {
            if (rs == null) return;
            _resultList.AddRange(rs.Results);
            Escalate(rs.Condition);
        }

        private void Escalate(ResultCondition condition)
        {
            if (condition > Condition)
                Condition = condition;
        }
    }

    /// <summary>
    /// The result list shown below an editor.
    /// </summary>
    public class ResultPresenterVM : BaseViewModel
    {
        public ObservableCollection<Result> Items { get; } = new ObservableCollection<Result>();

        public bool HasItems => Items.Count > 0;

        public void Add(ResultSet rs)
        {
            if (rs == null) return;
            foreach (var res in rs.Results)
                Add(res);
        }

        public void Add(Result res)
        {
            if (res == null) return;
            Items.Add(res);
            OnPropertyChanged("HasItems");
        }

        public void Clear()
        {
            Items.Clear();
            OnPropertyChanged("HasItems");
        }

        public void Cleanup()
        {
            Clear();
        }
    }
}
