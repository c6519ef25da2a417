/*
 * Collects Result objects and keeps one overall condition that only rises in severity as results
 * or whole sets are added. Each Add stores the result and merges its condition. The + operator
 * builds a fresh set from two others. Show writes the set to the trace output, formatting four
 * known result types in detail.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Results
{
    public class ResultSet
    {
        /// <summary>
        /// Starts at the enum's default value and is changed only by the two Add methods.
        /// </summary>
        private ResultCondition _Condition;
        private List<Result> _ResultList;

        public ResultSet()
        {
            _ResultList = new List<Result>();
        }

        public ResultCondition Condition { get { return _Condition; } }
        /// <summary>
        /// ToArray hands out a new array on each call, so callers can't change the internal list
        /// through it.
        /// </summary>
        public Result[] Results { get { return _ResultList.ToArray(); } }


        /// <summary>
        /// Null results are ignored entirely: they are neither stored nor merged into the
        /// condition.
        /// </summary>
        public void Add(Result res)
        {
            if (res == null) return;

            // Merge rule: from Success the set takes the incoming condition; from Warning only an
            // Error raises it; Error is final. For example, Success then Warning gives Warning,
            // then Error gives Error, and a later Success leaves Error.
            switch (_Condition)
            {
                case ResultCondition.Warning:
                    if (res.Condition == ResultCondition.Error) _Condition = ResultCondition.Error;
                    break;
                case ResultCondition.Success:
                    _Condition = res.Condition;
                    break;
                case ResultCondition.Error: break;
            }
            _ResultList.Add(res);
        }
        /// <summary>
        /// Uses the same merge rule as for a single result, but applies it to the other set's
        /// overall condition rather than to each of its results; that set's results are appended in
        /// their order.
        /// </summary>
        public void Add(ResultSet rs)
        {
            _ResultList.AddRange(rs.Results);
            switch (_Condition)
            {
                case ResultCondition.Warning:
                    if (rs.Condition == ResultCondition.Error) _Condition = ResultCondition.Error;
                    break;
                case ResultCondition.Success:
                    _Condition = rs.Condition;
                    break;
                case ResultCondition.Error: break;
            }
        }

        /// <summary>
        /// Both operands are only read, so neither changes; the new set holds the results of rs1
        /// and then rs2, with their merged condition.
        /// </summary>
        public static ResultSet operator +(ResultSet rs1, ResultSet rs2)
        {
            ResultSet ret = new ResultSet();
            ret.Add(rs1);
            ret.Add(rs2);
            return ret;
        }

        public void Show()
        {
            // A set in Success prints nothing, even if it holds results.
            if (this.Condition == ResultCondition.Success) return;
            System.Diagnostics.Trace.WriteLine("RusultSet: " + this._Condition.ToString() + " [" + this._ResultList.Count.ToString() + "]");
            foreach (Result res in this._ResultList)
            {
                // The branches compare exact runtime types, so a subclass of one of these types
                // falls through to the generic message at the end.
                System.Type rType = res.GetType();
                System.Diagnostics.Trace.WriteLine("  Result: " + res.Condition.ToString() + " (ID:" + res.ID.ToString() + ") Type:" + rType.ToString());
                string resText = "   ";
                if (rType == typeof(Result_Port_PortItem))
                {
                    Result_Port_PortItem resX = (Result_Port_PortItem)res;
                    resText = resText + "Port" + resX.Port_Ref.Address.ToString() + ": " + resX.Port_Ref.Type.ToString() + " " + resX.Port_BitPosition.ToString() + ":" + resX.Port_BitLength.ToString();
                    resText = resText + " Item: " + resX.Item_Ref.Nature() + "/" + resX.Item_Ref.ItemType.ToString() + " " + resX.Item_BitPosition.ToString() + ":" + resX.Item_BitLength.ToString();
                }
                else if (rType == typeof(Result_Port_ItemItem))
                {
                    Result_Port_ItemItem resX = (Result_Port_ItemItem)res;
                    resText = resText + "Port " + resX.Item1_Ref.PortRef.Address.ToString() + " (" + resX.Item1_Ref.PortRef.Type.ToString() + "): ";
                    resText = resText + resX.Item1_Ref.ToString() + " at " + resX.Item1_BitPosition.ToString() + ":" + resX.Item1_BitLength.ToString();
                    resText = resText + " overlaps ";
                    resText = resText + resX.Item2_Ref.ToString() + " at " + resX.Item2_BitPosition.ToString() + ":" + resX.Item2_BitLength.ToString();
                }
                else if (rType == typeof(Result_EAModule_Insert))
                {
                    Result_EAModule_Insert resX = (Result_EAModule_Insert)res;
                    resText = resText + "I/O Module " + resX.ModuleRef.ToString();
                    resText = resText + " can't place new " + resX.NewItemRef.ToString();
                    // The concerned item is optional; without it the text names only the module
                    // and the new item.
                    if (resX.ConcernedItemRef != null) resText = resText + " in " + resX.ConcernedItemRef.ToString();
                    resText = resText + " Reason: " + resX.Reason.ToString();
                }
                else if (rType == typeof(Result_NSDB_Load))
                {
                    Result_NSDB_Load resX = (Result_NSDB_Load)res;
                    resText = resText + "NSDBFile " + resX.Filename;
                    switch (resX.Reason)
                    {
                        case ResultReason_NSDB_Load.CantOpenFile: resText = resText + " can't open file"; break;
                        case ResultReason_NSDB_Load.SumNSDBNumberMismatch: resText = resText + " numbers of nsdb-entries differ"; break;
                        case ResultReason_NSDB_Load.SumNSDBNumberWrong: resText = resText + " number of nsdb-entries wrong: " + resX.ErrValue.ToString(); break;
                        case ResultReason_NSDB_Load.FileSizeExceeded: resText = resText + " wrong record size: " + resX.ErrValue.ToString(); break;
                        // Any reason without its own text is printed by its enum value.
                        default: resText = resText + " unknown result reason: " + resX.Reason.ToString(); break;
                    }
                }
                else
                {
                    resText = resText + "no specific result-information available: specific Result-Type is unknown";
                }
                System.Diagnostics.Trace.WriteLine(resText);
            }
        }
    }
}
