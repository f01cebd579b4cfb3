/*
 * Orders list elements by ascending Index through one shared instance; both arguments are
 * dereferenced, so null elements are not accepted.
 */
using System.Collections.Generic;
using ComponentOwl.BetterThumbnailBrowser;

internal sealed class ItemIndexComparer<TEntity> : IComparer<TEntity> where TEntity : BetterListViewElementBase
{
    public static ItemIndexComparer<TEntity> Instance { get { return instance; } }

    private ItemIndexComparer() { }

    public int Compare(TEntity x, TEntity y) {
        return x.Index.CompareTo(y.Index);
    }

    private static readonly ItemIndexComparer<TEntity> instance = new ItemIndexComparer<TEntity>();
}
