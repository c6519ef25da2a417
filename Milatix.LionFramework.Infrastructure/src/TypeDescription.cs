/*
 * Holds a static table that translates configuration type names into MWT type names, each paired
 * with a ConstantTypeMask. TypeNameList rebuilds the table through SetListOfTypeNames on every
 * call and returns it. Each call therefore allocates a new list and replaces _TypeNameList, and
 * references taken earlier keep pointing at the previous list. Only the 64-bit entries and the
 * TIMEDATE entries carry a mask other than None.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.Infrastructure
{
    public static class TypeDescription
    {
        #region NameTranslator Types
        /// <summary>
        /// Values are sequential numbers, not single bits. For example, REAL64 (3) shares bits with
        /// INT64 (1) and UINT64 (2), so compare with equality or FlagsExtensions.Is rather than
        /// IsSet.
        /// </summary>
        public enum ConstantTypeMask
        {
            None = 0x00,
            INT64 = 0x01,
            UINT64 = 0x02,
            REAL64 = 0x03,
            TIMEDATE32 = 0x04,
            TIMEDATE48 = 0x05,
            TIMEDATE64 = 0x06,
            // The MWT names of the TIMEDATE masks, aliases of the same values (EnumUtils gives the TIMEDATE names).
            [System.Xml.Serialization.XmlIgnore]
            DATETIME32 = TIMEDATE32,
            [System.Xml.Serialization.XmlIgnore]
            DATETIME48 = TIMEDATE48,
            [System.Xml.Serialization.XmlIgnore]
            DATETIME64 = TIMEDATE64,
        }

        /// <summary>
        /// This is a mutable struct, so items read from the list are copies. Changing a property on
        /// a retrieved element does not alter the table; replace the whole element instead.
        /// </summary>
        public struct TypeNameTranslateType
        {
            public string ConfigName { get; set; }

            public string MWTTypeName { get; set; }
            public ConstantTypeMask NewTypeMask { get; set; }
        }

        #endregion

        /// <summary>
        /// Null until TypeNameList is first called. The setter is private, so only
        /// SetListOfTypeNames assigns it, but callers can still change the list's contents.
        /// </summary>
        public static List<TypeNameTranslateType> _TypeNameList { get; private set; }

        private static void SetListOfTypeNames()
        {
            // A fresh list is built each time, so repeated calls never duplicate entries.
            _TypeNameList = new List<TypeNameTranslateType>();

            // Several config names map to the same MWT name. CHAR8 and INT8 both give SINT, and
            // UTF16 and UINT16 both give UINT, so a lookup from MWT name back to config name is
            // not unique.
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "INVALID", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "BOOLEAN8", MWTTypeName = "BOOL", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "CHAR8", MWTTypeName = "SINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "UTF16", MWTTypeName = "UINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "INT8", MWTTypeName = "SINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "INT16", MWTTypeName = "INT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "INT32", MWTTypeName = "DINT", NewTypeMask = ConstantTypeMask.None });
            // INT64, UINT64 and REAL64 are the only non-time entries whose mask is not None.
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "INT64", MWTTypeName = "INT64", NewTypeMask = ConstantTypeMask.INT64 });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "UINT8", MWTTypeName = "USINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "UINT16", MWTTypeName = "UINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "UINT32", MWTTypeName = "UDINT", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "UINT64", MWTTypeName = "UINT64", NewTypeMask = ConstantTypeMask.UINT64 });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "REAL32", MWTTypeName = "REAL", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "REAL64", MWTTypeName = "REAL64", NewTypeMask = ConstantTypeMask.REAL64 });
            // MWTTypeName uses the DATETIME spelling while the mask uses TIMEDATE; both enum names
            // share the same numeric values.
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TIMEDATE32", MWTTypeName = "DATETIME32", NewTypeMask = ConstantTypeMask.TIMEDATE32 });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TIMEDATE48", MWTTypeName = "DATETIME48", NewTypeMask = ConstantTypeMask.TIMEDATE48 });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TIMEDATE64", MWTTypeName = "DATETIME64", NewTypeMask = ConstantTypeMask.TIMEDATE64 });
            // This entry and the three below it all map to BYTE, each with mask None.
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "ANTIVALENT8", MWTTypeName = "BYTE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "BOOL8", MWTTypeName = "BYTE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "BITSET8", MWTTypeName = "BYTE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "BYTE", MWTTypeName = "BYTE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "WORD", MWTTypeName = "WORD", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "DWORD", MWTTypeName = "DWORD", NewTypeMask = ConstantTypeMask.None });
            // The TYPE_NO entries map to NONE with mask None, the same as INVALID.
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO24", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO25", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO26", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO27", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO28", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            _TypeNameList.Add(new TypeNameTranslateType { ConfigName = "TYPE_NO29", MWTTypeName = "NONE", NewTypeMask = ConstantTypeMask.None });
            

        }


        public static List<TypeNameTranslateType> TypeNameList()
        {

            // Rebuilding here means the returned table always matches SetListOfTypeNames, at the
            // cost of a new 29-item list on every call.
            SetListOfTypeNames();

            return _TypeNameList;
        }


    }
}
