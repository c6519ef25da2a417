using System.Threading;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// One check or load result with its condition and the text shown to the user. Every result
    /// gets its own ID, by which the result list recognises it.
    /// </summary>
    public class Result
    {
        private static int _lastId;

        public Result(ResultCondition condition)
        {
            ID = Interlocked.Increment(ref _lastId);
            Condition = condition;
        }

        public int ID { get; private set; }

        public ResultCondition Condition { get; private set; }

        public virtual string ResultDescription
        {
            get { return Condition.ToString(); }
        }
    }

    /// <summary>
    /// A result carrying a plain text.
    /// </summary>
    public class ResultText : Result
    {
        private readonly string _text;

        public ResultText(ResultCondition condition, string text)
            : base(condition)
        {
            _text = text;
        }

        public override string ResultDescription
        {
            get { return _text; }
        }
    }

    /// <summary>
    /// A load result of a TRDP file with its reason.
    /// </summary>
    public class Result_TRDP_Load : Result
    {
        public Result_TRDP_Load(ResultCondition condition, ResultReason_TRDP_Load reason, string filename, string text)
            : base(condition)
        {
            Reason = reason;
            Filename = filename;
            Text = text;
        }

        public ResultReason_TRDP_Load Reason { get; private set; }

        public string Filename { get; private set; }

        public string Text { get; private set; }

        public override string ResultDescription
        {
            get { return Filename + ": " + Text; }
        }
    }
}
