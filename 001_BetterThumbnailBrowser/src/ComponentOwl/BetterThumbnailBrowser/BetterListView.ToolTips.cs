/*
 * Extends the list view control with its static defaults, point hit testing, nestable suspend
 * counters for selection changes and sorting, and the logic behind one shared ToolTip. HitTest
 * turns a client point into combined location flags plus the column header, item, sub-item and
 * group under it, with their parts and state info. UpdateToolTip reads the control's stored
 * HitTestInfo, picks the hovered element and the tooltip entry for the hovered part, and decides
 * whether to show it. The shown tooltip is identified by an element-and-bounds key kept in the
 * ToolTip's Tag, so the ToolTip is only reconfigured when that key changes. InitializeToolTip must
 * run before the other tooltip helpers, and DisposeToolTip ends their use.
 */
namespace ComponentOwl.BetterThumbnailBrowser {
    #region  using 
    
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using ComponentOwl.BetterThumbnailBrowser.Collections;
    
    #endregion
    
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem> {
        
        #region  delegates 
        
        private delegate void KeepColumnAutoResizeCoreDelegate(Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle> columns, int extraPadding, bool userCode);

        private delegate void VisibilityCallback(EnsureVisibleData ensureVisibleData, bool suppressRefresh);
        
        #endregion

        #region  static constructor 

        /// <summary>
        /// Sets the type-wide default colors and search settings once. The column resize line and
        /// sorted column colors are system colors with alpha 128 and 64, so they blend with what
        /// lies beneath; the highlight and search border colors are fixed opaque RGB values. The
        /// default search uses prefix matching starting from the selection, with a read-only set
        /// holding just 0.
        /// </summary>
        static BetterListView() {
            DefaultColorColumnResizeLine = Color.FromArgb(128, SystemColors.ControlDark);
            DefaultColorGridLines = SystemColors.Control;
            HighlightColor = Color.FromArgb(254, 228, 101);
            DefaultColorSearchHighlightBorder = Color.FromArgb(255, 171, 0);
            DefaultColorSearchHighlightText = SystemColors.ControlText;
            DefaultColorSortedColumn = Color.FromArgb(64, SystemColors.Control);
            defaultSearchSettings = new BetterListViewSearchSettings(BetterListViewSearchMode.PrefixMatch, BetterListViewSearchOptions.StartWithSelection, new ReadOnlySet<int>(new int[] { 0 }));
        }
        #endregion


        #region  hit testing 

        /// <summary>
        /// Gets hit test information at a location.
        /// </summary>
        /// <param name="ptMouse">The point.</param>
        /// <returns></returns>
        public BetterListViewHitTestInfo HitTest(Point ptMouse) {
            // Returns Empty while the control is updating, when the point lies outside the client
            // rectangle, or after disposal, so callers get an empty result rather than element
            // data at those times.
            if (IsUpdating) {
                return BetterListViewHitTestInfo.Empty;
            }
            if ((ClientRectangle.Contains(ptMouse)) == false) {
                return BetterListViewHitTestInfo.Empty;
            }
            if (IsDisposed) {
                return BetterListViewHitTestInfo.Empty;
            }
            BetterListViewState currentState = InteractionState.State;
            // During an item drag the pressed-button check below is skipped, so hit testing keeps
            // reporting what lies under the pointer while the drag holds a button down.
            if (currentState != BetterListViewState.ItemDrag) {
                // WinForms captures the mouse for the control a button was pressed on, so a pressed
                // button while this control has no capture means another window holds it.
                if ((Control.MouseButtons != MouseButtons.None) && !this.Capture) {
                    return BetterListViewHitTestInfo.Empty;
                }
            }
            // locations starts from the Custom flag and every area, element and part found below
            // is ORed into it, so one result can carry several flags at once, for example
            // ContentArea, Item and ItemImage together.
            BetterListViewHitTestLocations locations = BetterListViewHitTestLocations.Custom;
            BetterListViewHitPart columnHeaderPart;
            BetterListViewColumnHeader columnHeader;
            BetterListViewItem item;
            BetterListViewItem itemSelected;
            BetterListViewHitPart itemPart;
            BetterListViewHitPart itemSelectedPart;
            BetterListViewSubItem subItem;
            BetterListViewHitPart subItemPart;
            BetterListViewGroup group;
            BetterListViewHitPart groupPart;
            // While a column resize is pending or running, the header being resized is reported
            // with its Right part wherever the pointer is, so a resize drag that leaves the header
            // keeps pointing at the same column.
            if ((currentState == BetterListViewState.ColumnBeforeResize) || (currentState == BetterListViewState.ColumnResize)) {
                columnHeader = InteractionState.ColumnResize.ColumnHeader;
                columnHeaderPart = BetterListViewHitPart.Right;
            } else {
                GetColumnHeaderAt(ptMouse, true, out columnHeader, out columnHeaderPart);
            }
            // The item is resolved twice, with the second argument false and then true; the
            // results are kept apart as item and itemSelected with their own parts, and the
            // selection bounds and item state info below come from itemSelected.
            ResolveHitPart(ptMouse, false, false, out item, out itemPart);
            ResolveHitPart(ptMouse, true, false, out itemSelected, out itemSelectedPart);
            GetSubItemAt(ptMouse, out subItem, out subItemPart);
            GetGroupAt(ptMouse, out group, out groupPart);
            BetterListViewColumnHeaderStateInfo columnHeaderStateInfo = BetterListViewColumnHeaderStateInfo.Empty;
            BetterListViewItemStateInfo itemStateInfo = BetterListViewItemStateInfo.Empty;
            BetterListViewGroupStateInfo groupStateInfo = BetterListViewGroupStateInfo.Empty;
            // Header bounds are shifted by ContentOrigin while item, sub-item and group bounds are
            // shifted by ItemPositionOffset, so each element's layout bounds are compared with the
            // mouse point in client coordinates.
            Point scrollOffsetView = ContentOrigin;
            Point scrollOffsetContent = ItemPositionOffset;
            BetterListViewLayoutItems layoutItems = LayoutItemsCurrent;
            // A zero width or height skips the area test, so an empty header row never adds
            // ColumnArea.
            if (ColumnHeaderBounds.Width != 0) {
                if (ColumnHeaderBounds.Height != 0) {
                    if (ColumnHeaderBounds.Contains(ptMouse)) {
                        locations |= BetterListViewHitTestLocations.ColumnArea;
                    }
                }
            }
            if ((BoundsContent.Width != 0) && (BoundsContent.Height != 0) && (BoundsContent.Contains(ptMouse))) {
                locations |= BetterListViewHitTestLocations.ContentArea;
            }
            if (columnHeader != null) {
                locations |= BetterListViewHitTestLocations.ColumnHeader;
                // The offset is applied to a clone, leaving the object returned by LayoutBounds
                // unshifted.
                BetterListViewColumnHeaderBounds columnHeaderBounds = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)columnHeader).LayoutBounds.Clone();
                columnHeaderBounds.Offset(scrollOffsetView);
                if (!(columnHeaderBounds.BoundsImage.Size.IsEmpty) &&
                (columnHeaderBounds.BoundsImage.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ColumnHeaderImage;
                }
                if (!(columnHeaderBounds.BoundsText.Size.IsEmpty) &&
                (columnHeaderBounds.BoundsText.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ColumnHeaderText;
                }
                if (!(columnHeaderBounds.BoundsSortGlyph.Size.IsEmpty) &&
                (columnHeaderBounds.BoundsSortGlyph.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ColumnHeaderSortGlyph;
                }
                // ColumnHeaderBorder is set whenever BoundsBorder contains the point;
                // UpdateToolTip uses this flag both to pick a Border tooltip and to keep the
                // header's Client fallback away from the border.
                if ((columnHeaderBounds.BoundsBorder.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ColumnHeaderBorder;
                }
                // State info is built after all header flags are set, since it receives the
                // accumulated locations.
                columnHeaderStateInfo = GetColumnHeaderStateInfo(
                columnHeader, locations);
            }
            if (item != null) {
                locations |= BetterListViewHitTestLocations.Item;
                BetterListViewItemBounds itemBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
                itemBounds.Offset(scrollOffsetContent);
                // Item image and text are tested against sub-item 0's bounds, and the text test
                // uses sub-item 0 itself.
                Rectangle boundsImage = 
                itemBounds.SubItemBounds[0].BoundsImage;
                if (!(boundsImage.Size.IsEmpty) &&
                (boundsImage.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ItemImage;
                }
                Rectangle boundsText = 
                itemBounds.SubItemBounds[0].BoundsText;
                BetterListViewSubItem subItemForText =
                item.SubItems[0];
                // Text needs more than a rectangle hit: IsMouseOverText gets the cached graphics
                // and the layout's maximum line count for that sub-item. ItemText is also withheld
                // when ItemImage was already set, so a point over overlapping image and text
                // counts as image only; this relies on the image test running first.
                if (!(boundsText.Size.IsEmpty) &&
                (subItemForText.IsMouseOverText(CachedGraphics, layoutItems.GetMaximumTextLines(subItemForText), boundsText, ptMouse)) &&
                ((locations & BetterListViewHitTestLocations.ItemImage) != BetterListViewHitTestLocations.ItemImage)) {
                    locations |= BetterListViewHitTestLocations.ItemText;
                }
            }
            // Item is ORed again here, so it is set even when only itemSelected was resolved.
            if (itemSelected != null) {
                locations |= BetterListViewHitTestLocations.Item;
                BetterListViewItemBounds itemSelectedBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)itemSelected).LayoutBounds.Clone();
                itemSelectedBounds.Offset(scrollOffsetContent);
                if (!(itemSelectedBounds.BoundsSelection.Size.IsEmpty) &&
                (itemSelectedBounds.BoundsSelection.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.ItemSelection;
                }
                // Item state info is built from itemSelected rather than item, together with the
                // sub-item under the point.
                itemStateInfo = GetItemStateInfo(
                itemSelected, subItem, locations);
            }
            if (subItem != null) {
                locations |= BetterListViewHitTestLocations.SubItem;
                // Sub-item bounds come from the owning item's layout, indexed by the sub-item's
                // Index; for example the sub-item at Index 2 uses SubItemBounds[2] of its item.
                BetterListViewSubItemBounds subItemBounds = (BetterListViewSubItemBounds)((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)subItem.Item).LayoutBounds).SubItemBounds[subItem.Index].Clone();
                subItemBounds.Offset(scrollOffsetContent);
                // Sub-item 0 takes its check box appearance from the item and other sub-items from
                // themselves; with Invisible the check box flag is never set, even if
                // BoundsCheckBox contains the point.
                BetterListViewCheckBoxAppearance checkBoxAppearance = 
                (subItem.Index == 0 ? item.CheckBoxAppearance : subItem.CheckBoxAppearance);
                if ((checkBoxAppearance != BetterListViewCheckBoxAppearance.Invisible)) {
                    if (!(subItemBounds.BoundsCheckBox.Size.IsEmpty) &&
                    (subItemBounds.BoundsCheckBox.Contains(ptMouse))) {
                        locations |= BetterListViewHitTestLocations.SubItemCheckBox;
                    }
                }
                if (!(subItemBounds.BoundsImage.Size.IsEmpty) &&
                (subItemBounds.BoundsImage.Contains(ptMouse))) {
                    locations |= BetterListViewHitTestLocations.SubItemImage;
                }
                // As for the item, SubItemText is withheld when SubItemImage was set first.
                if (!(subItemBounds.BoundsText.Size.IsEmpty) &&
                (subItem.IsMouseOverText(CachedGraphics, layoutItems.GetMaximumTextLines(subItem), subItemBounds.BoundsText, ptMouse)) &&
                ((locations & BetterListViewHitTestLocations.SubItemImage) != BetterListViewHitTestLocations.SubItemImage)) {
                    locations |= BetterListViewHitTestLocations.SubItemText;
                }
            }
            if ((group != null)) {
                locations |= BetterListViewHitTestLocations.Group;
                BetterListViewGroupBounds groupBounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.Clone();
                groupBounds.Offset(scrollOffsetContent);
                // The expand button and image are tested only when their bounds have a size.
                Rectangle partBounds = groupBounds.BoundsExpandButton;
                if (!(partBounds.Size.IsEmpty)) {
                    partBounds = groupBounds.BoundsExpandButton;
                    if (partBounds.Contains(ptMouse)) {
                        locations |= BetterListViewHitTestLocations.GroupExpandButton;
                    }
                }
                partBounds = groupBounds.BoundsImage;
                if (!(partBounds.Size.IsEmpty)) {
                    partBounds = groupBounds.BoundsImage;
                    if ((partBounds.Contains(ptMouse))) {
                        locations |= BetterListViewHitTestLocations.GroupImage;
                    }
                }
                // Group text is tested on X only: within the group already found, the point counts
                // as over the text when Left <= X < Right, whatever its Y. With text from X 20 to
                // 120, a point at X 119 matches and one at X 120 does not.
                partBounds = groupBounds.BoundsText;
                if (!((partBounds.Size.IsEmpty) ||
                        ((ptMouse.X >= partBounds.Left) == false) ||
                        ((ptMouse.X < partBounds.Right) == false))) {
                    locations |= BetterListViewHitTestLocations.GroupText;
                }
                // Group state info receives the locations including every group flag set above.
                groupStateInfo = GetGroupStateInfo(
                group, locations);
            }
            // All parts are returned together, with null elements where nothing was found.
            return new BetterListViewHitTestInfo(
            ptMouse,
            locations,
            columnHeaderStateInfo,
            itemStateInfo,
            groupStateInfo,
            columnHeader,
            columnHeaderPart,
            item,
            itemPart,
            itemSelected,
            itemSelectedPart,
            subItem,
            subItemPart,
            group,
            groupPart);
        }

        #endregion

        #region  suspend engine 
        
        /// <summary>
        /// Each call raises the counter by one; ResumeSelectionChanged lowers it but never below
        /// zero, so after two suppress calls two resumes bring it back to 0 and a third resume
        /// changes nothing.
        /// </summary>
        public void SuppressSelectionChanged(
        ) {
            selectionChangedSuspendCount++;
        }

        public void ResumeSelectionChanged(
        ) {
            selectionChangedSuspendCount = 
            Math.Max(selectionChangedSuspendCount - 1, 0);
        }

        /// <summary>
        /// Suspensions nest: each SuspendSort needs a matching ResumeSort before a resort can
        /// happen.
        /// </summary>
        public void SuspendSort(
        ) {
            sortSuspendCount++;
        }

        /// <summary>
        /// Same as ResumeSort(false), so ending the last suspension refreshes the sort.
        /// </summary>
        public void ResumeSort(
        ) {
            ResumeSort(false);
        }

        /// <summary>
        /// Resorts only when this call ends the outermost suspension. After two SuspendSort calls
        /// the first resume takes the count from 2 to 1 and returns; the second takes it to 0 and
        /// calls RefreshSortedItems, unless suppressSort is true or sortList is empty. With the
        /// count already 0 the call does nothing, so unmatched resumes never push it negative.
        /// </summary>
        public void ResumeSort(bool suppressSort
        ) {
            if ((sortSuspendCount == 0)) {
                return;
            }
            int count = --sortSuspendCount;
            if (((count == 0) == false) || (suppressSort)) {
                return;
            }
            if ((sortList.Count == 0)) {
                return;
            }
            RefreshSortedItems(false, false);
        }
        #endregion

        #region  ToolTip helper methods 

        /// <summary>
        /// Creates the one ToolTip the control reuses for every element. UpdateToolTip casts Tag to
        /// ToolTipKey, so Tag starts as ToolTipKey.Empty, meaning nothing is shown. Draw and Popup
        /// are forwarded to the control's own handlers.
        /// </summary>
        private void InitializeToolTip(
        ) {
            toolTip = new ToolTip();
            toolTip.Tag = ToolTipKey.Empty;
            toolTip.Draw += HandleToolTipDraw;
            toolTip.Popup += HandleToolTipPopup;
        }

        /// <summary>
        /// Picks a tooltip for what the mouse is over and shows, replaces or hides the shared
        /// ToolTip. It takes the hovered element from the stored HitTestInfo but the pointer
        /// position fresh from Control.MousePosition. Branches run in priority order: column
        /// header, a sub-item other than the first, the item, the group, then a tooltip set on the
        /// control itself, each gated by its Show property. Each branch sets element, bounds,
        /// toolTipInfo and shouldShow, which together decide the outcome at the end.
        /// </summary>
        private void UpdateToolTip(
        ) {
            BetterListViewElementBase element = null;
            Rectangle bounds = Rectangle.Empty;
            bool shouldShow = false;
            BetterListViewToolTipInfo toolTipInfo = BetterListViewToolTipInfo.Empty;
            Point ptMouse = PointToClient(Control.MousePosition);
            bool isDetailsColumns = (ViewInternal == 
            BetterListViewViewInternal.DetailsColumns);
            // Column header branch, entered only when the header flag is set and column tooltips
            // are on.
            if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeader) == BetterListViewHitTestLocations.ColumnHeader &&
                        ShowToolTipsColumns) {
                BetterListViewHitTestInfo hitTestInfo =
                HitTestInfo;
                BetterListViewColumnHeader columnHeader =
                hitTestInfo.ColumnHeader;
                // The element is part of the tooltip key, so moving to another header whose
                // tooltip has the same relative bounds still replaces the tooltip.
                element = columnHeader;
                BetterListViewColumnHeaderBounds columnHeaderBounds =
                (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)columnHeader).LayoutBounds.Clone();
                // Header bounds use ContentOrigin as in HitTest, while the item, sub-item and
                // group branches below use ItemPositionOffset.
                columnHeaderBounds.Offset(ContentOrigin);
                // The automatic tooltip is added to this clone, not to columnHeader.ToolTips.
                BetterListViewToolTipInfoCollection toolTips =
                (BetterListViewToolTipInfoCollection)columnHeader.ToolTips.Clone();
                // An automatic Client tooltip with the header text, cut by TruncateToolTipText, is
                // added only when auto tooltips are allowed and the header has no Client entry of
                // its own, so a user-defined Client entry always takes precedence.
                if ((AllowAutoToolTipsColumns) &&
                (toolTips.ContainsLocation(BetterListViewToolTipLocation.Client) == false)) {
                    toolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, TruncateToolTipText(
                    columnHeader.Text), true));
                }
                // First pass: a Client tooltip's Bounds are relative to the element's inner
                // bounds, so they are shifted by BoundsInner.Location before testing the pointer.
                // Bounds (0,0,50,20) with inner location (100,30) cover X 100 to 149 and Y 30 to
                // 49. The first match wins, and bounds keeps the unshifted rectangle, which only
                // feeds the tooltip key.
                foreach (BetterListViewToolTipInfo t in toolTips) {
                    if (t.Location == BetterListViewToolTipLocation.Client) {
                        Rectangle rectangle = t.Bounds;
                        rectangle.Offset(columnHeaderBounds.BoundsInner.Location);
                        if ((rectangle.Contains(ptMouse))) {
                            bounds = t.Bounds;
                            toolTipInfo = t;
                            break;
                        }
                    }
                }
                // Fallback when no Client rectangle matched: the part flags from hit testing pick
                // the tooltip in the order image, text, border, sort glyph, then Client over the
                // outer bounds. The Client case is skipped on the border, so hovering the border
                // can show only a Border tooltip.
                if (toolTipInfo.IsEmpty) {
                    if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderImage) == BetterListViewHitTestLocations.ColumnHeaderImage && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Image, out toolTipInfo))) {
                        bounds = columnHeaderBounds.BoundsImage;
                    } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderText) ==
                                BetterListViewHitTestLocations.ColumnHeaderText &&
                                toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Text, out toolTipInfo)) {
                        bounds = columnHeaderBounds.BoundsText;
                    } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderBorder) ==
                                BetterListViewHitTestLocations.ColumnHeaderBorder &&
                                toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Border, out toolTipInfo)) {
                        bounds = columnHeaderBounds.BoundsInner;
                    } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderSortGlyph) ==
                                BetterListViewHitTestLocations.ColumnHeaderSortGlyph &&
                                toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.SortGlyph, out toolTipInfo)) {
                        bounds = columnHeaderBounds.BoundsSortGlyph;
                    } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderBorder) !=
                                BetterListViewHitTestLocations.ColumnHeaderBorder &&
                                toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Client, out toolTipInfo)) {
                        bounds = columnHeaderBounds.BoundsOuter;
                    }
                }
                // Text is treated as cut off either when layout shrank it or when its left or right
                // edge lies outside the visible content area; the header row sits above that area,
                // so its top and bottom are not compared. For example, a text spanning X 380 to 450
                // against a content right edge of 400 counts as cut off.
                if ((columnHeaderBounds.IsTextShrunk)) {
                    shouldShow = true;
                } else {
                    Rectangle columnHeaderTextBounds =
                    columnHeaderBounds.BoundsText;
                    Rectangle contentBounds =
                    GetContentBounds(HScrollBarVisible, VScrollBarVisible);
                    shouldShow = ((columnHeaderTextBounds.Left < contentBounds.Left))
                    || ((columnHeaderTextBounds.Right > contentBounds.Right));
                }
            } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.SubItem) == BetterListViewHitTestLocations.SubItem &&
                        HitTestInfo.SubItem.Index != 0 &&
                        ShowToolTipsSubItems) {
                BetterListViewSubItem subItem =
                HitTestInfo.SubItem;
                element = subItem;
                BetterListViewItem subItemItem =
                subItem.Item;
                // Bounds are taken from the owning item's layout at the sub-item's Index and
                // shifted by ItemPositionOffset, as in HitTest.
                BetterListViewSubItemBounds subItemBounds =
                (BetterListViewSubItemBounds)((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)subItemItem).LayoutBounds).SubItemBounds[subItem.Index].Clone();
                subItemBounds.Offset(ItemPositionOffset);
                BetterListViewToolTipInfoCollection toolTips =
                (BetterListViewToolTipInfoCollection)subItem.ToolTips.Clone();
                if ((AllowAutoToolTipsSubItems) &&
                (toolTips.ContainsLocation(BetterListViewToolTipLocation.Client) == false)) {
                    toolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, TruncateToolTipText(
                    subItem.Text), true));
                }
                // Same Client-first search as for headers, relative to the sub-item's inner
                // bounds.
                foreach (BetterListViewToolTipInfo t in toolTips) {
                    if (t.Location == BetterListViewToolTipLocation.Client) {
                        Rectangle rectangle = t.Bounds;
                        rectangle.Offset(subItemBounds.BoundsInner.Location);
                        if ((rectangle.Contains(ptMouse))) {
                            bounds = t.Bounds;
                            toolTipInfo = t;
                            break;
                        }
                    }
                }
                // Sub-item fallback order is image, text, then Client over the outer bounds, with
                // no border or sort glyph cases.
                if (toolTipInfo.IsEmpty) {
                    if ((HitTestInfo.Locations & BetterListViewHitTestLocations.SubItemImage) == BetterListViewHitTestLocations.SubItemImage && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Image, out toolTipInfo))) {
                        bounds = subItemBounds.BoundsImage;
                    } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.SubItemText) ==
                                BetterListViewHitTestLocations.SubItemText &&
                                toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Text, out toolTipInfo)) {
                        bounds = subItemBounds.BoundsText;
                    } else if ((toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Client, out toolTipInfo))) {
                        bounds = subItemBounds.BoundsOuter;
                    }
                }
                // Unlike the header check, sub-item text is also compared with the content area's
                // top and bottom, so a row scrolled partly out of view counts as cut off; text
                // spanning Y 290 to 310 against a content bottom of 300 sets shouldShow.
                if ((subItemBounds.IsTextShrunk)) {
                    shouldShow = true;
                } else {
                    Rectangle subItemTextBounds = 
                    subItemBounds.BoundsText;
                    Rectangle contentBounds = 
                    GetContentBounds(HScrollBarVisible, VScrollBarVisible);
                    shouldShow = ((subItemTextBounds.Left < contentBounds.Left))
                    || ((subItemTextBounds.Right > contentBounds.Right))
                    || ((subItemTextBounds.Top < contentBounds.Top))
                    || ((subItemTextBounds.Bottom > contentBounds.Bottom));
                }
            } else if ((
            ((isDetailsColumns) &&
            ((HitTestInfo.Locations & BetterListViewHitTestLocations.SubItem) == BetterListViewHitTestLocations.SubItem &&
            HitTestInfo.SubItem.Index == 0)) ||
            ((isDetailsColumns == false) &&
            ((HitTestInfo.Locations & BetterListViewHitTestLocations.Item) == BetterListViewHitTestLocations.Item))) &&
            ShowToolTips) {
                // The item comes from HitTestInfo.ItemDisplay; its layout bounds and ToolTips
                // drive this branch.
                BetterListViewItem item =
                HitTestInfo.ItemDisplay;
                element = item;
                BetterListViewSubItem subItem =
                HitTestInfo.SubItem;
                BetterListViewItemBounds itemBounds =
                (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
                itemBounds.Offset(ItemPositionOffset);
                BetterListViewToolTipInfoCollection toolTips =
                (BetterListViewToolTipInfoCollection)item.ToolTips.Clone();
                if ((AllowAutoToolTips) &&
                (toolTips.ContainsLocation(BetterListViewToolTipLocation.Client) == false)) {
                    toolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, TruncateToolTipText(
                    item.Text), true));
                }
                foreach (BetterListViewToolTipInfo t in toolTips) {
                    if (t.Location == BetterListViewToolTipLocation.Client) {
                        Rectangle rectangle = t.Bounds;
                        rectangle.Offset(itemBounds.BoundsInner.Location);
                        if ((rectangle.Contains(ptMouse))) {
                            bounds = t.Bounds;
                            toolTipInfo = t;
                            break;
                        }
                    }
                }
                if (toolTipInfo.IsEmpty) {
                    // Item fallback order is check box, image, text, then Client over the outer
                    // bounds; the check box bounds come from the hovered sub-item's index, which
                    // HitTest only flags when a sub-item was found.
                    if ((HitTestInfo.Locations & BetterListViewHitTestLocations.SubItemCheckBox) == BetterListViewHitTestLocations.SubItemCheckBox && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.CheckBox, out toolTipInfo))) {
                        bounds = itemBounds.SubItemBounds[subItem.Index].BoundsCheckBox;
                    } else {
                        if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ItemImage) == BetterListViewHitTestLocations.ItemImage && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Image, out toolTipInfo))) {
                            bounds = itemBounds.SubItemBounds[0].BoundsImage;
                        } else {
                            if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ItemText) ==
                                    BetterListViewHitTestLocations.ItemText &&
                                    toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Text, out toolTipInfo)) {
                                bounds = itemBounds.SubItemBounds[0].BoundsText;
                            } else if ((toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Client, out toolTipInfo))) {
                                bounds = itemBounds.BoundsOuter;
                            }
                        }
                    }
                }
                // The cut-off test uses sub-item 0's text bounds with the same four-edge
                // comparison as for sub-items.
                if ((itemBounds.SubItemBounds[0].IsTextShrunk)) {
                    shouldShow = true;
                } else {
                    Rectangle itemTextBounds =
                    itemBounds.SubItemBounds[0].BoundsText;
                    Rectangle contentBounds =
                    GetContentBounds(HScrollBarVisible, VScrollBarVisible);
                    shouldShow = ((itemTextBounds.Left < contentBounds.Left))
                    || ((itemTextBounds.Right > contentBounds.Right))
                    || ((itemTextBounds.Top < contentBounds.Top))
                    || ((itemTextBounds.Bottom > contentBounds.Bottom));
                }
            } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.Group) == BetterListViewHitTestLocations.Group &&
                        ShowToolTipsGroups) {
                BetterListViewGroup group = HitTestInfo.Group;
                element = group;
                BetterListViewGroupBounds groupBounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.Clone();
                groupBounds.Offset(ItemPositionOffset);
                // As for the other elements, the automatic tooltip goes into this clone, using the
                // group's Header as its text.
                BetterListViewToolTipInfoCollection toolTips = (BetterListViewToolTipInfoCollection)group.ToolTips.Clone();
                if ((AllowAutoToolTipsGroups) &&
                (toolTips.ContainsLocation(BetterListViewToolTipLocation.Client) == false)) {
                    toolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, TruncateToolTipText(
                    group.Header), true));
                }
                foreach (BetterListViewToolTipInfo t in toolTips) {
                    if (t.Location == BetterListViewToolTipLocation.Client) {
                        Rectangle rectangle = t.Bounds;
                        rectangle.Offset(groupBounds.BoundsInner.Location);
                        if ((rectangle.Contains(ptMouse))) {
                            bounds = t.Bounds;
                            toolTipInfo = t;
                            break;
                        }
                    }
                }
                // Group fallback order is expand button, image, text, then Client over the outer
                // bounds.
                if (toolTipInfo.IsEmpty) {
                    if ((HitTestInfo.Locations & BetterListViewHitTestLocations.GroupExpandButton) == BetterListViewHitTestLocations.GroupExpandButton && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.ExpandButton, out toolTipInfo))) {
                        bounds = groupBounds.BoundsExpandButton;
                    } else {
                        if ((HitTestInfo.Locations & BetterListViewHitTestLocations.GroupImage) == BetterListViewHitTestLocations.GroupImage && (toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Image, out toolTipInfo))) {
                            bounds = groupBounds.BoundsImage;
                        } else {
                            if ((HitTestInfo.Locations & BetterListViewHitTestLocations.GroupText) ==
                                    BetterListViewHitTestLocations.GroupText &&
                                    toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Text, out toolTipInfo)) {
                                bounds = groupBounds.BoundsText;
                            } else if ((toolTips.TryGetToolTipInfo(BetterListViewToolTipLocation.Client, out toolTipInfo))) {
                                bounds = groupBounds.BoundsOuter;
                            }
                        }
                    }
                }
                // Same four-edge cut-off test, applied to the group's text bounds.
                if ((groupBounds.IsTextShrunk)) {
                    shouldShow = true;
                } else {
                    Rectangle groupTextBounds =
                    groupBounds.BoundsText;
                    Rectangle contentBounds =
                    GetContentBounds(HScrollBarVisible, VScrollBarVisible);
                    shouldShow = ((groupTextBounds.Left < contentBounds.Left))
                    || ((groupTextBounds.Right > contentBounds.Right))
                    || ((groupTextBounds.Top < contentBounds.Top))
                    || ((groupTextBounds.Bottom > contentBounds.Bottom));
                }
            } else if ((HitTestInfo.Locations & BetterListViewHitTestLocations.ContentArea) == BetterListViewHitTestLocations.ContentArea &&
                        (ToolTipInfo.IsEmpty == false)) {
                // A Client tooltip's Bounds are relative to the inner client rectangle, so its
                // Left and Top are added before testing; with inner origin (2,2) and Bounds
                // (10,10,40,20) the pointer must lie in X 12 to 51 and Y 12 to 31.
                Rectangle clientBounds = ClientRectangleInner;
                if ((ToolTipInfo.Location == BetterListViewToolTipLocation.Client)) {
                    BetterListViewToolTipInfo toolTipInfoPre = ToolTipInfo;
                    Rectangle toolTipBounds =
                    new Rectangle((clientBounds.Left + toolTipInfoPre.Bounds.Left),
                    (clientBounds.Top + toolTipInfoPre.Bounds.Top),
                    toolTipInfoPre.Bounds.Width,
                    toolTipInfoPre.Bounds.Height);
                    if ((toolTipBounds.Contains(ptMouse))) {
                        bounds = toolTipInfoPre.Bounds;
                        toolTipInfo = toolTipInfoPre;
                    }
                }
                // Outside that rectangle, or for any other location, the control tooltip is still
                // used, keyed by the whole inner client rectangle.
                if ((toolTipInfo.IsEmpty)) {
                    bounds = clientBounds;
                    toolTipInfo = ToolTipInfo;
                }
                // shouldShow is false here, so a control tooltip marked
                // ShowOnPartialTextVisibility returns early at the end and is not shown.
                shouldShow = false;
            }
            // The key pairs element and bounds, and ToolTip.Tag holds the key of what is currently
            // shown. Any change, including a move to another part of the same element, hides the
            // current tooltip. When no branch matched, element is null and bounds is Empty.
            ToolTipKey newTag = new ToolTipKey(element, bounds);
            ToolTipKey tag = (ToolTipKey)toolTip.Tag;
            if ((newTag != tag)) {
                HideToolTip();
            }
            // tag still holds the key read before any hide, so a tooltip is set up only when the
            // stored key was empty before this call. Moving straight from one tooltip to another
            // hides on this call and shows on the next, when Tag is ToolTipKey.Empty. An unchanged
            // key leaves the shown tooltip alone.
            if (!((tag.IsEmpty == false) || ((toolTipInfo.IsEmpty)))) {
                // Returning before Tag is set leaves the key empty, so the same test runs again on
                // the next call, and the tooltip appears once the text counts as cut off.
                if (((toolTipInfo.ShowOnPartialTextVisibility) && (shouldShow == false))) {
                    return;
                }
                
                // Options and appearance are reapplied on every show because one ToolTip serves
                // all elements; an Empty color falls back to the BetterListViewToolTipInfo
                // defaults.
                HideToolTip();
                ApplyToolTipOptions();
                toolTip.Tag = newTag;
                toolTip.BackColor = 
                (toolTipInfo.ToolTipBackColor.IsEmpty ? BetterListViewToolTipInfo.DefaultToolTipBackColor : toolTipInfo.ToolTipBackColor);
                toolTip.ForeColor = 
                (toolTipInfo.ToolTipForeColor.IsEmpty ? BetterListViewToolTipInfo.DefaultToolTipForeColor : toolTipInfo.ToolTipForeColor);
                toolTip.IsBalloon = 
                toolTipInfo.ToolTipIsBalloon;
                toolTip.OwnerDraw = 
                toolTipInfo.ToolTipOwnerDraw;
                toolTip.StripAmpersands = 
                toolTipInfo.ToolTipStripAmpersands;
                toolTip.ToolTipIcon = 
                toolTipInfo.ToolTipIcon;
                toolTip.ToolTipTitle = 
                toolTipInfo.ToolTipTitle;
                // The text is registered for the whole control, not a region; bounds only serve
                // the key that decides when it is replaced.
                toolTip.SetToolTip(this, toolTipInfo.Text);
            }
        }

        private void ClearToolTip(
        ) {
            HideToolTip();
        }

        /// <summary>
        /// Copies ToolTipOptions into the ToolTip. AutomaticDelay is assigned first because in
        /// WinForms setting it also resets AutoPopDelay, InitialDelay and ReshowDelay, so the
        /// explicit values assigned after it take effect.
        /// </summary>
        private void ApplyToolTipOptions(
        ) {
            toolTip.AutomaticDelay =
            ToolTipOptions.AutomaticDelay;
            toolTip.AutoPopDelay =
            ToolTipOptions.AutoPopDelay;
            toolTip.InitialDelay =
            ToolTipOptions.InitialDelay;
            toolTip.ReshowDelay =
            ToolTipOptions.ReshowDelay;
            toolTip.ShowAlways =
            ToolTipOptions.ShowAlways;
            toolTip.UseAnimation =
            ToolTipOptions.UseAnimation;
            toolTip.UseFading =
            ToolTipOptions.UseFading;
        }

        /// <summary>
        /// RemoveAll clears the text registered by SetToolTip, and resetting Tag to Empty lets
        /// UpdateToolTip set up the next tooltip.
        /// </summary>
        private void HideToolTip(
        ) {
            toolTip.RemoveAll();
            toolTip.Tag = ToolTipKey.Empty;
        }

        /// <summary>
        /// Detaches both handlers before disposing the ToolTip; the other helpers use toolTip and
        /// must not run after this.
        /// </summary>
        private void DisposeToolTip(
        ) {
            toolTip.Draw -= HandleToolTipDraw;
            toolTip.Popup -= HandleToolTipPopup;
            toolTip.Dispose();
        }

        /// <summary>
        /// ToolTip raises Draw only when OwnerDraw is true, which UpdateToolTip copies from
        /// ToolTipOwnerDraw; the event goes on to OnDrawToolTip.
        /// </summary>
        private void HandleToolTipDraw(
        object sender, DrawToolTipEventArgs e) {
            OnDrawToolTip(e);
        }

        /// <summary>
        /// Forwards the ToolTip's Popup event to OnPopupToolTip.
        /// </summary>
        private void HandleToolTipPopup(
        object sender, PopupEventArgs e) {
            OnPopupToolTip(e);
        }

        /// <summary>
        /// Text shorter than MaximumToolTipTextLength is returned as is. Otherwise the first
        /// MaximumToolTipTextLength minus one characters are kept and a string from the embedded
        /// string table is appended; with a limit of 100, a 100-character text keeps 99 characters
        /// plus that string. A null text throws on the Length access.
        /// </summary>
        private string TruncateToolTipText(
        string text) {
            if ((text.Length < MaximumToolTipTextLength)) {
                return text;
            }
            return text.Substring(0, (MaximumToolTipTextLength - 1)) + global::EmbeddedStrings.LookupString(20617);
        }
        #endregion
    }
}
