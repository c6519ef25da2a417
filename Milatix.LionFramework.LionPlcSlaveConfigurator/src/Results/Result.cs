using System.Collections.Generic;
using System.Linq;
using Mvb = Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator.Results
{
    public enum ResultCondition
    {
        Success = 0,
        Warning,
        Error
    }

    /// <summary>
    /// A finding of the NSDB data layer, as reported by this module.
    /// </summary>
    public class Result
    {
        public Result(Mvb.Result result)
        {
            Condition = (ResultCondition)(int)result.Condition;
            ResultDescription = result.ResultDescription;
        }

        public ResultCondition Condition { get; private set; }
        public string ResultDescription { get; private set; }
    }

    /// <summary>The results of one load, in the order the data layer reported them.</summary>
    public class ResultSet
    {
        public ResultSet(Mvb.ResultSet resultSet)
        {
            Condition = (ResultCondition)(int)resultSet.Condition;
            Results = resultSet.Results.Select(r => new Result(r)).ToArray();
        }

        public ResultCondition Condition { get; private set; }
        public IEnumerable<Result> Results { get; private set; }
    }
}
