/*
 * Holds the catalog the explorer browses: a ComponentItem names a component and owns its list of
 * SampleItem entries, each describing one sample and the control type that shows it. A
 * SampleItem's control starts null and is filled in later through SampleControl, which checks it
 * against that type.
 */
namespace ComponentOwl.SamplesExplorer {

using System;
using System.Collections.Generic;

using ComponentOwl.Samples;

internal sealed class ComponentItem {

    private readonly string componentName;

    private IList<SampleItem> samples;
    public IList<SampleItem> Samples { get { return samples; } }

    /// <summary>
    /// The constructor does not set this, so it stays null until a caller assigns a dictionary.
    /// </summary>
    private Dictionary<Type, ISampleControl> sampleControls;
    public Dictionary<Type, ISampleControl> SampleControls { get { return sampleControls; }
                                                             set { sampleControls = value; } }

    public string ComponentName { get { return componentName; } }

    public ComponentItem(string componentName, IList<SampleItem> samples) {
        Guard.RequireNonEmpty(componentName, "componentName");
        Guard.RequireNotEmpty(samples, "samples");

        this.componentName = componentName;
        this.samples = samples;
    }

    /// <summary>
    /// Shows the component name wherever the object is turned into text.
    /// </summary>
    public override string ToString() {
        return componentName;
    }

}

internal sealed class SampleItem {

    private string name;
    public string Name { get { return name; } }

    private string group;
    public string Group { get { return group; } }

    private string hint;
    public string Hint { get { return hint; } }

    private SampleOptions options;
    public SampleOptions Options { get { return options; } }

    private Type sampleControlType;
    public Type SampleControlType { get { return sampleControlType; } }


    private ISampleControl sampleControl;
    public ISampleControl SampleControl { get { return sampleControl; }
                                          // Runs the type check against sampleControlType before
                                          // storing, so the stored control matches the type the
                                          // loader instantiates.
                                          set { Guard.RequireInstanceOf(value, sampleControlType, "value");
                                                sampleControl = value; } }

    /// <summary>
    /// Every field is fixed here; only the control is set after construction.
    /// </summary>
    public SampleItem(string name, string group, string hint,
                      SampleOptions options, Type sampleControlType) {
        Guard.RequireNotNull(group, "group");
        Guard.RequireNonEmpty(name, "name");
        Guard.RequireNotNull(hint, "hint");
        Guard.RequireNotNull(sampleControlType, "sampleControlType");

        this.name = name;
        this.group = group;
        this.hint = hint;
        this.options = options;
        this.sampleControlType = sampleControlType;
    }

}

}
