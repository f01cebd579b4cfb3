/*
 * An attribute for classes only, not inherited by subclasses, that keeps the component name given
 * to its constructor and returns it through a read-only property.
 */
using System;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Names the component whose samples an assembly holds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SamplesFormAttribute : Attribute
    {
        /// <summary>
        /// Set only in the constructor and stored unchecked, so a null or empty name is returned as
        /// given.
        /// </summary>
        private readonly string componentName;

        public SamplesFormAttribute(string componentName)
        {
            this.componentName = componentName;
        }

        public string ComponentName
        {
            get { return this.componentName; }
        }
    }
}
