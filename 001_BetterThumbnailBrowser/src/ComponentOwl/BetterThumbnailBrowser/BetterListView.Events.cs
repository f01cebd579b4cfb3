/*
 * Declares the list view's public events and the protected methods that raise them. Each event
 * keeps its subscribers in a private delegate field through explicit add and remove accessors, and
 * each On method invokes that field only when it is non-null. OnCheckItemReorder first runs its
 * own validation of a proposed item reorder, ORing flags into the arguments' InvalidationReasons.
 * It then passes the same arguments to subscribers, who see those flags and may change them. Any
 * exception raised during validation or by a subscriber is rethrown wrapped with a debug report.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView
    {

        /// <summary>
        /// Subscribers are stored in checkItemReorderHandler, which OnCheckItemReorder invokes only
        /// after its built-in checks have set InvalidationReasons.
        /// </summary>
        [Category( "Action" )]
        [Description( "Occurs on decision whether item can be reordered to a specific location" )]
        public event BetterListViewCheckItemReorderEventHandler CheckItemReorder
        {
            add { checkItemReorderHandler += value; }
            remove { checkItemReorderHandler -= value; }
        }

        /// <summary>
        /// Stored in columnClickHandler and raised by OnColumnClick; ColumnClicked below uses a
        /// separate field and delegate type.
        /// </summary>
        [Category( "Action" )]
        [Description( "Occurs before a column header is clicked" )]
        public event BetterListViewColumnClickEventHandler ColumnClick
        {
            add { columnClickHandler += value; }
            remove { columnClickHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs after a column is clicked" )]
        public event BetterListViewColumnClickedEventHandler ColumnClicked
        {
            add { columnClickedHandler += value; }
            remove { columnClickedHandler -= value; }
        }

        /// <summary>
        /// ColumnReorder and ColumnReordered are separate events with separate fields and delegate
        /// types, raised by OnColumnReorder and OnColumnReordered.
        /// </summary>
        [Category( "Action" )]
        [Description( "Occurs when a column header is being reordered" )]
        public event BetterListViewColumnReorderEventHandler ColumnReorder
        {
            add { columnReorderHandler += value; }
            remove { columnReorderHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when a column header is being reordered" )]
        public event BetterListViewColumnReorderedEventHandler ColumnReordered
        {
            add { columnReorderedHandler += value; }
            remove { columnReorderedHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when a group is collapsed" )]
        public event BetterListViewGroupCollapseEventHandler GroupCollapse
        {
            add { groupCollapseHandler += value; }
            remove { groupCollapseHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when a group is expanded" )]
        public event BetterListViewGroupExpandEventHandler GroupExpand
        {
            add { groupExpandHandler += value; }
            remove { groupExpandHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when HitTest result has changed" )]
        public event BetterListViewHitTestChangedEventHandler HitTestChanged
        {
            add { hitTestChangedHandler += value; }
            remove { hitTestChangedHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when an item has been activated" )]
        public event BetterListViewItemActivateEventHandler ItemActivate
        {
            add { itemActivateHandler += value; }
            remove { itemActivateHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs before items are checked" )]
        public event BetterListViewItemCheckEventHandler ItemCheck
        {
            add { itemCheckHandler += value; }
            remove { itemCheckHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when an item check state has changed" )]
        public event BetterListViewItemCheckedEventHandler ItemChecked
        {
            add { itemCheckedHandler += value; }
            remove { itemCheckedHandler -= value; }
        }

        /// <summary>
        /// ItemReorder and ItemReordered share a delegate type but keep separate fields, so
        /// subscribing to one does not subscribe to the other.
        /// </summary>
        [Category( "Action" )]
        [Description( "Occurs when item(s) have been reordered" )]
        public event BetterListViewItemReorderEventHandler ItemReorder
        {
            add { itemReorderHandler += value; }
            remove { itemReorderHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs after item(s) have been reordered" )]
        public event BetterListViewItemReorderEventHandler ItemReordered
        {
            add { itemReorderedHandler += value; }
            remove { itemReorderedHandler -= value; }
        }

        [Category( "Action" )]
        [Description( "Occurs when item searching has been performed" )]
        public event BetterListViewItemSearchEventHandler ItemSearch
        {
            add { itemSearchHandler += value; }
            remove { itemSearchHandler -= value; }
        }


        /// <summary>
        /// Validates a proposed reorder by adding flags to eventArgs.InvalidationReasons, never
        /// clearing any, then raises CheckItemReorder with the same arguments. Derived classes that
        /// override it without calling the base skip both the checks and the subscribers.
        /// </summary>
        protected virtual void OnCheckItemReorder( BetterListViewCheckItemReorderEventArgs eventArgs )
        {

            int itemCount;

            try
            {
                // Switch reorder mode
                switch ( ItemReorderMode )
                {

                    // In Disabled mode no checks run and no flags are added, but subscribers are
                    // still raised below.
                    case BetterListViewItemReorderMode.Disabled:
                        {

                            break;

                        }

                    default:
                        {

                            // Check whether there is anything to reorder
                            itemCount = eventArgs.SourceItems.Count;

                            // An empty source list is flagged, but checking continues. The loops
                            // over SourceItems below then run zero times, so they add no further
                            // flags.
                            if ( itemCount == 0 )
                            {
                                eventArgs.InvalidationReasons = eventArgs.InvalidationReasons | BetterListViewItemReorderInvalidationReasons.NoSourceItems;
                            }

                            // Check item relation
                            if ( eventArgs.InsertionLocation.Address.IsGroup == false )
                            {

                                // Walks Parent once for each step that Level exceeds the insertion level,
                                // and never a negative number of steps. For example, Level 3 and
                                // Level 1 walk Parent twice, while Level 1 and Level 2 do not walk at
                                // all.
                                var item = GetItemFromAddress( eventArgs.InsertionLocation.Address );
                                // GetItemFromAddress is used here only for non-group addresses. A
                                // null result or a null Parent during the walk throws, and the
                                // catch below wraps that exception.
                                int levelsToPop = Math.Max( item.Level - eventArgs.InsertionLocation.Level, 0 );
                                for (int i = 0; i < levelsToPop; i++) item = item.Parent;

                                // Dropping Inside or On the item makes the item itself the insert
                                // parent. Any other drop part uses its Parent.
                                var insertParent = eventArgs.InsertionLocation.DropPart == BetterListViewDropPart.Inside || eventArgs.InsertionLocation.DropPart == BetterListViewDropPart.On ? item : item.Parent;

                                // The level relation is checked only when dataSource is set.
                                // Without it, source items are not compared by level at all.
                                if ( dataSource != null )
                                {

                                    // A null insert parent counts as 0, as does a source item
                                    // whose Parent is null.
                                    int insertParentLevel = insertParent?.Level ?? 0;

                                    foreach ( var sourceItem in eventArgs.SourceItems )
                                    {

                                        // Compares each source item's parent level rather than the
                                        // item's own level, so siblings of the insert parent's
                                        // children pass.
                                        int sourceLevel = sourceItem.Parent?.Level ?? 0;

                                        // Two different non-zero levels are accepted. For example,
                                        // parent levels 2 and 1 pass, while parent levels 0 and 1
                                        // add NotTopLevel.
                                        if ( sourceLevel != insertParentLevel )
                                        {
                                            if ( sourceLevel == 0 || insertParentLevel == 0 )
                                            { 
                                                eventArgs.InvalidationReasons |= BetterListViewItemReorderInvalidationReasons.NotTopLevel;
                                                // One offending source item is enough, so the loop
                                                // stops at the first one.
                                                break;
                                            }
                                        }

                                    }

                                }



                                // Make sure holding groups integrity
                                if ( ( itemReorderOptions & BetterListViewItemReorderOptions.KeepGroups ) == BetterListViewItemReorderOptions.KeepGroups )
                                {

                                    // With KeepGroups set, every source item must belong to the
                                    // very group resolved from the insertion address.
                                    BetterListViewGroup destinationGroup = GetGroupFromAddress( eventArgs.InsertionLocation.Address );

                                    foreach ( BetterListViewItem sourceItem in eventArgs.SourceItems )
                                    {

                                        // Groups are compared by reference, so a different group
                                        // object with equal contents still counts as another
                                        // group.
                                        if ( !ReferenceEquals( sourceItem.Group, destinationGroup ) )
                                        {

                                            eventArgs.InvalidationReasons = eventArgs.InvalidationReasons | BetterListViewItemReorderInvalidationReasons.AnotherGroup;

                                            break;

                                        }

                                    }

                                }

                            }

                            // Check whether groups need to be kept...
                            if ( ( itemReorderOptions & BetterListViewItemReorderOptions.KeepGroups ) == BetterListViewItemReorderOptions.KeepGroups )
                            {

                                // Runs for any insertion address, group or item. For item
                                // addresses this adds the same AnotherGroup flag as above, and
                                // ORing it again leaves the flags unchanged.
                                BetterListViewGroup destinationGroup = GetGroupFromAddress( eventArgs.InsertionLocation.Address );

                                // ...And comparing one by one
                                foreach ( BetterListViewItem sourceItem in eventArgs.SourceItems )
                                {

                                    if ( !ReferenceEquals( sourceItem.Group, destinationGroup ) )
                                    {

                                        eventArgs.InvalidationReasons = eventArgs.InvalidationReasons | BetterListViewItemReorderInvalidationReasons.AnotherGroup;

                                        // A single item from another group decides the result, so
                                        // the remaining items are not examined.
                                        break;

                                    }

                                }

                            }

                            break;

                        }

                }

                // Subscribers run after the built-in checks, so they can read the flags already
                // set or add their own.
                if ( checkItemReorderHandler != null )
                {
                    checkItemReorderHandler( this, eventArgs );
                }

            }
            catch ( Exception exception )
            {

                // Catches every exception from validation and from subscribers alike, so callers
                // only ever see ApplicationException from this method.
                StringBuilder builder = new StringBuilder();

                // The builder is passed by reference so AppendDebugReport can fill it. The report
                // becomes the message, and the original exception becomes the inner exception.
                AppendDebugReport( ref builder );

                throw new ApplicationException( builder.ToString(), exception );

            }

        }

        /// <summary>
        /// Raises ColumnClick with the given arguments unchanged. An override that skips this base
        /// call stops subscribers from being notified.
        /// </summary>
        protected virtual void OnColumnClick( BetterListViewColumnClickEventArgs eventArgs )
        {
            if ( columnClickHandler != null )
            {
                columnClickHandler( this, eventArgs );
            }
        }

        /// <summary>
        /// Raises ColumnClicked. Unlike OnCheckItemReorder, exceptions from subscribers here
        /// propagate without being wrapped.
        /// </summary>
        protected virtual void OnColumnClicked( BetterListViewColumnClickedEventArgs eventArgs )
        {
            if ( columnClickedHandler != null )
            {
                columnClickedHandler( this, eventArgs );
            }
        }

        /// <summary>
        /// Raises ColumnReorder and adds no checks of its own; any validation is left to the caller
        /// and to subscribers.
        /// </summary>
        protected virtual void OnColumnReorder( BetterListViewColumnReorderEventArgs eventArgs )
        {
            if ( columnReorderHandler != null )
            {
                columnReorderHandler( this, eventArgs );
            }
        }

        /// <summary>
        /// Raises ColumnReordered with the given arguments. Nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnColumnReordered( BetterListViewColumnReorderedEventArgs eventArgs )
        {
            if ( columnReorderedHandler != null )
            {
                columnReorderedHandler( this, eventArgs );
            }
        }

    }

}
