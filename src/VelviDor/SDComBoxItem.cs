/*
 * Wraps a pivot grid field as a combo box entry. The constructor copies the field's name and
 * caption once, and ToString returns that caption, so the combo shows the caption while the
 * selected item still gives back the field itself.
 */
using System;
using DevExpress.XtraPivotGrid;

namespace VelviDor
{
    /// <summary>
    /// Item to display in Combobox display caption, return fieldname to 
    /// assign the column item to the right grouping
    /// </summary>
    public class SDComBoxItem
    {
        protected string msFieldname;
        protected string msCaption;
        protected PivotGridField mField;
        public SDComBoxItem(PivotGridField field)
        {
            // The name and caption are read only here, so renaming the field's caption later does
            // not change what this item shows.
            mField = field;
            msFieldname = field.FieldName;
            msCaption = field.Caption;
        }
        public String Fieldname
        {
            get { return msFieldname; }
        }
        public String Caption
        {
            get { return msCaption; }
        }
        public PivotGridField PivotField
        {
            get { return mField; }
        }
        public override String ToString()
        {
            return msCaption;
        }
    }
}
