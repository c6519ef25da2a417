/*
 * Reads PDF annotation and form-field entries such as "/FT", "/Rect", "/Ff", "/Subtype" and "/T"
 * from an annotation's parsed dictionary. When the widget itself lacks a field entry, the lookup
 * goes to its "/Parent" object through GetParent, one level up only. GetFf and ParseFfCore work as
 * a pair: the first returns the flag word and the second tests one bit of it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace C1.WPF.PdfViewer
{
    internal static class AnnotationHelper
    {
        /// <summary>
        /// Get Field Type of annot.
        /// </summary>
        public static string GetFieldType(Dictionary<string, object> annot)
        {
            object obj = null;
            // The widget's own /FT wins. Otherwise the parent's /FT is used, and null comes back
            // when neither has one.
            if (annot.TryGetValue("/FT", out obj))
            {
                return obj.ToString();
            }
            else
            {
                PdfObject parent = GetParent(annot);
                if (parent != null)
                {
                    if (parent.GetValue("/FT") == null)
                    {
                        return null;
                    }
                    return parent.GetValue("/FT").ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Get Rect of annot.
        /// </summary>
        public static Rect GetRect(Dictionary<string, object> annot)
        {
            // The dictionary indexer throws when /Rect is absent. Example: [100 200 50 80] gives x
            // 50, y 80, width 50 and height 120.
            List<object> cells = annot["/Rect"] as List<object>;
            double x1 = Util.ParseDouble(cells[0]);
            double y1 = Util.ParseDouble(cells[1]);
            double x2 = Util.ParseDouble(cells[2]);
            double y2 = Util.ParseDouble(cells[3]);
            // PDF corners can come in any order, so width and height use absolute differences. The
            // origin is the smaller coordinate on each axis.
            return new Rect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        /// <summary>
        /// Get Ff of annot.
        /// </summary>
        public static uint GetFf(Dictionary<string, object> annot)
        {
            // Zero, meaning no flags set, is returned when neither the widget nor its parent has
            // /Ff. uint.Parse throws on a value that is not an unsigned integer.
            uint ff = 0;
            PdfObject parent = GetParent(annot);
            if (parent == null || annot.ContainsKey("/Ff"))
            {
                // The widget's own /Ff is used when present; otherwise the parent's /Ff is read.
                if (annot.ContainsKey("/Ff"))
                {
                    ff = uint.Parse(annot["/Ff"].ToString());
                }
            }
            else
            {
                if (parent.GetValue("/Ff") != null)
                {
                    ff = uint.Parse(parent.GetValue("/Ff").ToString());
                }
            }

            return ff;
        }

        public static bool ParseFfCore(uint Ff, int index)
        {
            // Shifting left by 32 - index moves bit index - 1 to the top, and shifting right by 31
            // leaves only that bit, so index is 1-based from 1 to 32. Example: Ff 0x8000 with
            // index 16 becomes 0x80000000 and then 1, so the result is true.
            return ((Ff << ((sizeof(uint) << 3) - index)) >> ((sizeof(uint) << 3) - 1) == 1);
        }

        public static bool IsWiget(Dictionary<string, object> annot)
        {
            // The /Subtype indexer throws when the entry is missing, and the same holds for the
            // three checks below.
            return annot["/Subtype"].ToString() == "/Widget";
        }

        public static bool IsHighLight(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Highlight";
        }

        public static bool IsText(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Text";
        }

        public static bool IsCaret(Dictionary<string, object> annot)
        {
            return annot["/Subtype"].ToString() == "/Caret";
        }

        public static PdfObject GetParent(Dictionary<string, object> annot)
        {
            object obj = null;
            annot.TryGetValue("/Parent", out obj);
            // Null when there is no /Parent entry or when it is not a PdfObject.
            return obj as PdfObject;
        }

        public static string GetFieldFullName(Dictionary<string, object> annot)
        {
            string fieldFullName = "";
            if (annot.ContainsKey("/T"))
            {
                fieldFullName = PdfEncoding.GetString(annot["/T"] as byte[]);
            }
            PdfObject pdfObject = GetParent(annot);
            if (pdfObject != null)
            {
                // The parent's name is joined in front of the child's name with a period
                // separator, and only one level up is read.
                string parentFieldName = pdfObject.GetValue("/T") == null ? "" : PdfEncoding.GetString(pdfObject.GetValue("/T") as byte[]);
                // Example: parent "form" and child "name" give "form.name". When either name is
                // empty the other is returned alone, with no stray period.
                fieldFullName = (parentFieldName.Length > 0 && fieldFullName.Length > 0) ? parentFieldName + "." + fieldFullName : parentFieldName + fieldFullName;
            }
            return fieldFullName;
        }


    }
}
