/*
 * Immutable description of one sample class: the constructor stores name, group, hint and options
 * in readonly fields, and each getter returns its field unchanged. Because Inherited is false, a
 * class derived from an attributed sample does not get the attribute from its base, so each sample
 * class carries its own.
 */
using System;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Describes a sample: its name, its group in the list (empty for none), its hint and options.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SampleControlAttribute : Attribute
    {
        private readonly string name;
        private readonly string group;
        private readonly string hint;
        private readonly SampleOptions options;

        public SampleControlAttribute(string name, string group, string hint, SampleOptions options)
        {
            this.name = name;
            this.group = group;
            this.hint = hint;
            this.options = options;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Group
        {
            get { return this.group; }
        }

        public string Hint
        {
            get { return this.hint; }
        }

        public SampleOptions Options
        {
            get { return this.options; }
        }
    }
}
