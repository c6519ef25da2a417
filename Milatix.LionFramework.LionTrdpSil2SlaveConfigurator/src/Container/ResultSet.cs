/*
 * Gathers results in the order they arrive and tracks the worst condition seen so far, relying on
 * the numeric order of ResultCondition. Merging another set takes over both its results and its
 * condition.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Collects results and keeps one overall condition that only escalates: Success, then
    /// Warning, then Error.
    /// </summary>
    public class ResultSet
    {
        private readonly List<Result> _resultList = new List<Result>();

        public ResultCondition Condition { get; private set; }

        public Result[] Results { get { return _resultList.ToArray(); } }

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
            // Only a higher enum value replaces the condition, so a Warning arriving after an
            // Error leaves Error in place.
            if (condition > Condition)
                Condition = condition;
        }
    }
}
