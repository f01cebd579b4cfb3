using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Property grid editor for the flags enums of the control: a drop-down list with one check
    /// box per named value.
    /// </summary>
    internal class BetterListViewTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (provider == null)
                ? null
                : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null || value == null || !value.GetType().IsEnum)
            {
                return value;
            }

            Type enumType = value.GetType();
            long current = Convert.ToInt64(value);
            CheckedListBox list = new CheckedListBox();
            list.CheckOnClick = true;
            list.BorderStyle = BorderStyle.None;
            long listed = 0;
            foreach (object item in Enum.GetValues(enumType))
            {
                long bits = Convert.ToInt64(item);
                // Only a value with a flag of its own gets a box: None, a combined value such as
                // AllHot or a second name would stay checked while one of its flags is unchecked.
                // GetValues gives the values in ascending order, so the flags come first.
                if ((bits & ~listed) != 0)
                {
                    list.Items.Add(item, (current & bits) == bits);
                    listed |= bits;
                }
            }

            service.DropDownControl(list);

            long result = 0;
            foreach (object item in list.CheckedItems)
            {
                result |= Convert.ToInt64(item);
            }
            list.Dispose();
            return Enum.ToObject(enumType, result);
        }
    }
}
