/*
 * Row for the result list; each property reads live from the Result passed in, so ID, condition
 * and description are exactly those of that Result.
 */
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    /// <summary>One line of the result list.</summary>
    public class ResultInfoVM
    {
        public ResultInfoVM(Result result)
        {
            Result = result;
        }

        public Result Result { get; private set; }
        public int ID { get { return Result.ID; } }
        public ResultCondition Condition { get { return Result.Condition; } }
        public string Description { get { return Result.ResultDescription; } }
    }
}
