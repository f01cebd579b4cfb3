using System.Collections.Generic;

namespace ComponentOwl.BetterSplitButton.Collections
{
    // a set of distinct values; the framework's HashSet does the work
    internal class Set<T> : HashSet<T>
    {
    }
}
