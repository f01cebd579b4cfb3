using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Lets a designer write an item, sub-item, column header or group into code: the element is
    /// made by its parameterless constructor and its other properties are written one by one.
    /// </summary>
    internal class BetterListViewElementConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor) && value is BetterListViewElementBase)
            {
                return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
