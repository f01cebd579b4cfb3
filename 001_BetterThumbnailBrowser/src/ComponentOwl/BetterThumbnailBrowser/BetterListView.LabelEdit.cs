using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
   public partial class BetterListView: BetterListViewBase, IEnumerable<BetterListViewItem>
   {
      private void EnsureElementVisible(SelectionTarget target, bool showSubItem)
      {
         if (showSubItem)
         {
            // A sub-item can only be shown for an item target with a sub-item index other than -1.
            // Otherwise the target must be an item or a group.
            Guard.RequireBoolTrue(((target.Element is BetterListViewItem) && (target.SubItemIndex != -1)), EmbeddedStrings.LookupString(27578));
         }
         else
         {
            Guard.RequireBoolTrue(((target.Element is BetterListViewItem) || (target.Element is BetterListViewGroup)), EmbeddedStrings.LookupString(27401));
         }

         // If we are selecting sub item then make sure it is visible
         if (showSubItem)
         {
            EnsureVisible(((BetterListViewItem)target.Element).SubItems[target.SubItemIndex]);
         }
         else
         {
            // In other cases we need to make item visible
            EnsureVisible(target.Element);
         }

         // An index of -1, or sub-item 0 when showSubItem is false, scrolls to the element itself.
         // Any other index casts target.Element to an item and scrolls to that sub-item.
         if ((target.SubItemIndex == -1) || ((target.SubItemIndex == 0) && (showSubItem == false)))
         {
            EnsureVisible(target.Element);
         }
         else
         {
            EnsureVisible(((BetterListViewItem)target.Element).SubItems[target.SubItemIndex]);
         }
      }

      private SelectionTarget FindFocusTarget(SelectionTarget target, BetterListViewTargetElement direction)
      {
         // When target.IsEmpty is set, focus starts at the first display item. If there are none, it
         // starts at the first group header, provided groups are shown and that group is not the
         // default group. Otherwise SelectionTarget.Empty is returned.
         if (target.IsEmpty)
         {
            if (this.displayItems.Count > 0)
            {
               return new SelectionTarget(this.displayItems[0], 0);
            }
            else if 
            (
                  (ShowGroups)
               && 
                  (this.groupList.Count != 0) 
               && 
                  (object.ReferenceEquals(this.groupList[0], this.defaultGroup) == false)
            )
            {
               return new SelectionTarget(this.groupList[0]);
            }
            else
            {
               return SelectionTarget.Empty;
            }
         }

         // Navigate on items                                   
         if (target.Element is BetterListViewItem)
         {
            return FindItemFocusTarget(target, direction);
         }

         // Navigate on collection of groups
         if (target.Element is BetterListViewGroup)
         {
            return FindGroupFocusTarget(target, direction);
         }

         // If we came here then something went wrong
         throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(28472), target.Element.GetType().FullName));
      }

      private SelectionTarget FindGroupFocusTarget(SelectionTarget target, BetterListViewTargetElement direction)
      {
         // Get object that has focus
         BetterListViewGroup group = (BetterListViewGroup)target.Element;
         // Calculate target object based on direction
         switch (direction)
         {
            case BetterListViewTargetElement.Up:
               int iStartIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
               int iEndIndex;
               if (CircularSelection == true)
               {
                  // Wrapping from group 0 goes to the last group. With 4 groups, index 0 becomes
                  // 3.
                  iEndIndex = (iStartIndex > 0 ? iStartIndex - 1 : this.groupList.Count - 1);
                  BetterListViewGroup previous = this.groupList[iEndIndex];
                  // A default group with a hidden header and a LastSelectableIndex of -1 cannot take focus, so the
                  // move goes to the last group instead.
                  if ((object.ReferenceEquals(previous, this.defaultGroup) == true)
                      && (ShowDefaultGroupHeader == false)
                      && (previous.LastSelectableIndex == -1))
                  {
                     iEndIndex = this.groupList.Count - 1;
                  }
               }
               else
               {
                  iEndIndex = iStartIndex - 1;
               }

               // Without wrap-around, moving up from group 0 gives -1 and focus stays put. With a
               // single group, wrapping lands on the same index and also stays put.
               if ((iEndIndex >= 0) && (iEndIndex != iStartIndex))
               {
                  BetterListViewGroup end = this.groupList[iEndIndex];
                  // An expanded group with items receives focus on the item at LastSelectableIndex. Otherwise its
                  // header receives focus if shown; failing both, nothing moves.
                  if ((end.IsExpanded == true) && (end.LastSelectableIndex != -1))
                  {
                     return new SelectionTarget(this.displayItems[end.LastSelectableIndex], 0);
                  }
                  else if (this.ShouldShowGroupHeader(end) == true)
                  {
                     return new SelectionTarget(end);
                  }
                  else
                  {
                     return target;
                  }
               }
               else
               {
                  return target;
               }
            case BetterListViewTargetElement.Down:
               // With wrap-around, the last group moves to 0. With 4 groups, index 3 becomes 0.
               // Without wrap-around, the result may equal Count, which the next check rejects.
               int endIndex = (CircularSelection == true ? (((IBetterListViewLayoutElementSelectable)group).SelectionIndex < (this.groupList.Count - 1) ? ((IBetterListViewLayoutElementSelectable)group).SelectionIndex + 1 : 0) : ((IBetterListViewLayoutElementSelectable)group).SelectionIndex + 1);
               if ((endIndex < this.groupList.Count) && (endIndex != ((IBetterListViewLayoutElementSelectable)group).SelectionIndex))
               {
                  BetterListViewGroup end = this.groupList[endIndex];
                  if ((group.IsExpanded == true) && (group.FirstSelectableIndex != -1))
                  {
                     return new SelectionTarget(this.displayItems[group.FirstSelectableIndex], 0);
                  }
                  else if (this.ShouldShowGroupHeader(end) == true)
                  {
                     return new SelectionTarget(end);
                  }
                  else
                  {
                     return target;
                  }
               }
               else
               {
                  // Even when no next group exists, an expanded group with items still passes
                  // focus down into its own item at FirstSelectableIndex.
                  if ((group.IsExpanded == true) && (group.FirstSelectableIndex != -1))
                  {
                     return new SelectionTarget(this.displayItems[group.FirstSelectableIndex], 0);
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.Left:
               // If we are in vertical layout then just return current group
               if (LayoutGroupsCurrent.OrientationVertical == true)
               {
                  return target;
               }
               else
               {
                  int leftStartIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                  int leftEndIndex;
                  if (CircularSelection == true)
                  {
                     leftEndIndex = (leftStartIndex > 0 ? leftStartIndex - 1 : this.groupList.Count - 1);
                  }
                  else
                  {
                     leftEndIndex = leftStartIndex - 1;
                  }

                  if ((leftEndIndex >= 0) && (leftEndIndex != leftStartIndex))
                  {
                     BetterListViewGroup leftGroup = this.groupList[leftEndIndex];
                     if (this.ShouldShowGroupHeader(leftGroup) == true)
                     {
                        return new SelectionTarget(leftGroup);
                     }
                     else
                     {
                        return target;
                     }
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.Right:
               // If we are in vertical layout then just return current group
               if (LayoutGroupsCurrent.OrientationVertical == true)
               {
                  return target;
               }
               else
               {
                  int rightStartIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                  int rightEndIndex;
                  if (CircularSelection == true)
                  {
                     rightEndIndex = (rightStartIndex < (this.groupList.Count - 1) ? rightStartIndex + 1 : 0);
                  }
                  else
                  {
                     rightEndIndex = rightStartIndex + 1;
                  }

                  if ((rightEndIndex < this.groupList.Count) && (rightEndIndex != rightStartIndex))
                  {
                     BetterListViewGroup rightGroup = this.groupList[rightEndIndex];
                     if (this.ShouldShowGroupHeader(rightGroup) == true)
                     {
                        return new SelectionTarget(rightGroup);
                     }
                     else
                     {
                        return target;
                     }
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.PageUp:
               // We need to search for group with items that is higher in the list
               // than the one that has focus
               BetterListViewGroup current = null;
               // Only groups above the focused one that have items and a shown header are
               // candidates.
               for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex - 1; iCurrentGroupIndex >= 0; iCurrentGroupIndex--)
               {
                  BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                  // BetterListView does not have capability of displaying empty
                  // groups by default. In such case we need to check if group
                  // really has items and if they are visible
                  if ((iCurrentGroup.FirstSelectableIndex != -1) &&
                      (this.ShouldShowGroupHeader(iCurrentGroup) == true))
                  {
                     current = iCurrentGroup;
                     break;
                  }
               }

               if (current != null)
               {
                  // Paging starts from this group's own item at FirstSelectableIndex when it has one, otherwise
                  // from the candidate's item at LastSelectableIndex. It then reuses item paging.
                  BetterListViewItem iStart = this.displayItems[(group.FirstSelectableIndex != -1 ? group.FirstSelectableIndex : current.LastSelectableIndex)];
                  return FindItemFocusTarget(new SelectionTarget(iStart, 0), BetterListViewTargetElement.PageUp);
               }
               else
               {
                  // With no candidate group, a header can only be focused when GroupHeaderBehavior
                  // includes KeyboardFocus. A null result from the layout falls back to the first
                  // group.
                  if ((this.GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.KeyboardFocus)
                      == BetterListViewGroupHeaderBehavior.KeyboardFocus)
                  {
                     BetterListViewGroup iCurrent = LayoutGroupsCurrent.GetTargetGroup(this.groupList, ((IBetterListViewLayoutElementSelectable)group).SelectionIndex,
                                                                          this.contentLayout.Columns, this.visibleGroupRange.Count,
                                                                          0, this.groupList.Count - 1,
                                                                          BetterListViewTargetElement.PageUp);
                     iCurrent = (iCurrent == null ? this.groupList[0] : iCurrent);
                     if (this.ShouldShowGroupHeader(iCurrent) == true)
                     {
                        return new SelectionTarget(iCurrent);
                     }
                     else
                     {
                        return target;
                     }
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.PageDown:
               // We need to search for group with items that is lower in the list
               // than the one that has focus
               BetterListViewGroup down = null;
               for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex + 1;
                    iCurrentGroupIndex < this.groupList.Count; iCurrentGroupIndex++)
               {
                  BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                  // BetterListView does not have capability of displaying empty
                  // groups by default. In such case we need to check if group
                  // really has items and if they are visible
                  if ((iCurrentGroup.FirstSelectableIndex != -1) &&
                      (this.ShouldShowGroupHeader(iCurrentGroup) == true))
                  {
                     down = iCurrentGroup;
                     break;
                  }
               }

               if (down != null)
               {
                  BetterListViewItem iStart = this.displayItems[(group.FirstSelectableIndex != -1 ? group.FirstSelectableIndex : down.LastSelectableIndex)];
                  return FindItemFocusTarget(new SelectionTarget(iStart, 0), BetterListViewTargetElement.PageDown);
               }
               else
               {
                  // Same fallback as PageUp, but a null result falls back to the last group.
                  if ((this.GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.KeyboardFocus)
                      == BetterListViewGroupHeaderBehavior.KeyboardFocus)
                  {
                     BetterListViewGroup iCurrent = LayoutGroupsCurrent.GetTargetGroup(this.groupList, ((IBetterListViewLayoutElementSelectable)group).SelectionIndex,
                                                                          this.contentLayout.Columns, this.visibleGroupRange.Count,
                                                                          0, this.groupList.Count - 1,
                                                                          BetterListViewTargetElement.PageDown);
                     iCurrent = (iCurrent == null ? this.groupList[this.groupList.Count - 1] : iCurrent);
                     if (this.ShouldShowGroupHeader(iCurrent) == true)
                     {
                        return new SelectionTarget(iCurrent);
                     }
                     else
                     {
                        return target;
                     }
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.Home:
               BetterListViewGroup iEndVisibleFirst = groupList[0];
               // Home prefers the first group's item at FirstSelectableIndex and falls back to its header.
               if (iEndVisibleFirst.FirstSelectableIndex != -1)
               {
                  return new SelectionTarget(this.displayItems[iEndVisibleFirst.FirstSelectableIndex], 0);
               }
               else
               {
                  if (this.ShouldShowGroupHeader(iEndVisibleFirst) == true)
                  {
                     return new SelectionTarget(iEndVisibleFirst);
                  }
                  else
                  {
                     return target;
                  }
               }
            case BetterListViewTargetElement.End:
               BetterListViewGroup iEndVisibleLast = groupList[this.groupList.Count - 1];
               // End prefers the last group's item at LastSelectableIndex and falls back to its header.
               if (iEndVisibleLast.LastSelectableIndex != -1)
               {
                  return new SelectionTarget(this.displayItems[iEndVisibleLast.LastSelectableIndex], 0);
               }
               else
               {
                  if (this.ShouldShowGroupHeader(iEndVisibleLast) == true)
                  {
                     return new SelectionTarget(iEndVisibleLast);
                  }
                  else
                  {
                     return target;
                  }
               }
            default:
               throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(26849), direction));
         }
      }

      private SelectionTarget FindItemFocusTarget(SelectionTarget target, BetterListViewTargetElement direction)
      {
         // Get object that has focus
         BetterListViewItem item = (BetterListViewItem)target.Element;
         // Get group of object with focus
         BetterListViewGroup group = GetItemGroup(item, false);
         BetterListViewLayoutItems layout = LayoutItemsCurrent;
         // Locate first next item in the list that can gain focus
         BetterListViewItem iCurrent; 
         // Calculate how many items per row we should skip for page up or page down
         int pageSize;
         // The page step comes from visibleItemRange when items are visible, from visibleGroupRange when
         // only groups are visible, and is 0 otherwise.
         if (HasVisibleItems == true)
         {
            pageSize = visibleItemRange.Count;
         }
         else if (HasVisibleGroups == true)
         {
            pageSize = visibleGroupRange.Count;
         }
         else
         {
            pageSize = 0;
         }
         if ((group.FirstSelectableIndex != -1) && (group.LastSelectableIndex != -1))
         {
            // The in-group search runs only when the group has both FirstSelectableIndex and LastSelectableIndex. The page step is
            // capped to the number of display items. A null result falls through to the
            // cross-group moves below.
            iCurrent = layout.GetTargetItem(this.displayItems, ((IBetterListViewLayoutElementSelectable)item).SelectionIndex, group.LayoutItems.Columns, Math.Min(pageSize, this.displayItems.Count), 
                                group.FirstSelectableIndex, group.LastSelectableIndex, direction);
         }
         else
         {
            iCurrent = null;
         }

         // If we found an item within the group
         if (iCurrent != null)
         {
            // Depending on sub item focus behavior we need to tell where to
            // focus. The behavior can be that all sub items can accept focus
            // (requires mouse click, so it is really doable only on tile items),
            // that keyboard used will focus only sub items, none or can be
            // automatically determined depending on hot tracking options as so on.
            // Due to this we override FocusSubItem by creating new one.
            int iSubItem;
            switch (this.SubItemFocusBehavior)
            {
               case BetterListViewSubItemFocusBehavior.None:
                  iSubItem = 0;
                  break;
               case BetterListViewSubItemFocusBehavior.All:
                  iSubItem = target.SubItemIndex;
                  break;
               case BetterListViewSubItemFocusBehavior.Auto:
                  // Under Auto, the sub-item is kept only when the new item's HasSubItemFocus is true;
                  // otherwise focus goes to sub-item 0.
                  iSubItem = (iCurrent.HasSubItemFocus == true ? target.SubItemIndex : 0);
                  break;
               default:
                  throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(27538), this.SubItemFocusBehavior));
            }
            
            // The sub-item index is clamped to the bounds the new item has. For example, sub-item
            // 3 moving to an item with 2 sub-item bounds becomes 1.
            return new SelectionTarget(iCurrent, Math.Min(iSubItem, ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)iCurrent).LayoutBounds).SubItemBounds.Count - 1));
         }
         else
         {
            switch (direction)
            {
               case BetterListViewTargetElement.Up:
                  int upStartIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                  int upEndIndex;
                  // With wrap-around off, the loop ends by returning at group 0. With wrap-around
                  // on, it stops after one full cycle back to the starting group. A shown header
                  // wins over the previous group's last item.
                  do
                  {
                     // First check if current group is processed fine
                     if (this.ShouldShowGroupHeader(group) == true)
                     {
                        return new SelectionTarget(group);
                     }
                     else
                     {
                        // Otherwise move to one group up
                        int groupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                        if (CircularSelection == true)
                        {
                           upEndIndex = (groupIndex > 0 ? groupIndex - 1 : this.groupList.Count - 1);
                        }
                        else
                        {
                           if (groupIndex == 0)
                           {
                              return target;
                           }
                           else
                           {
                              upEndIndex = groupIndex - 1;
                           }
                        }

                        group = this.groupList[upEndIndex];
                        if (group.LastSelectableIndex != -1)
                        {
                           return new SelectionTarget(this.displayItems[group.LastSelectableIndex], target.SubItemIndex);
                        }
                     }
                  } 
                  while ((CircularSelection == false) || (upEndIndex != upStartIndex));

                  return target;
               case BetterListViewTargetElement.Down:
                  int iStartIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                  int iEndIndex;
                  // Mirror of Up, except that the next group's header is checked before its first
                  // item. Without wrap-around, the last group ends the search.
                  do
                  {
                     iEndIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex;
                     if (CircularSelection == true)
                     {
                        iEndIndex = (iEndIndex < (this.groupList.Count - 1) ? iEndIndex + 1 : 0);
                     }
                     else
                     {
                        if (iEndIndex == this.groupList.Count - 1)
                        {
                           return target;
                        }
                        else
                        {
                           iEndIndex = iEndIndex + 1;
                        }
                     }

                     group = this.groupList[iEndIndex];
                     if (this.ShouldShowGroupHeader(group) == true)
                     {
                        return new SelectionTarget(group);
                     }
                     else
                     {
                        if (group.FirstSelectableIndex != -1)
                        {
                           return new SelectionTarget(this.displayItems[group.FirstSelectableIndex], target.SubItemIndex);
                        }
                     }
                  } while ((CircularSelection == false) || (iEndIndex != iStartIndex));
                  
                  return target;
               case BetterListViewTargetElement.Left:
                  // We need to search for group with items that is higher in the list
                  // than the one that has focus
                  BetterListViewGroup current = null;
                  if (CircularSelection == true)
                  {
                     for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex - 1; iCurrentGroupIndex >= 0; iCurrentGroupIndex--)
                     {
                        BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                        // BetterListView does not have capability of displaying empty
                        // groups by default. In such case we need to check if group
                        // really has items and if they are visible
                        if (iCurrentGroup.FirstSelectableIndex != -1)
                        {
                           current = iCurrentGroup;
                           break;
                        }
                     }

                     if (current == null)
                     {
                        // Wrapping restarts from the last group and goes down to the current group
                        // inclusive. The current group itself can therefore be chosen when no
                        // other group has items.
                        for (int iCurrentGroupIndex = this.groupList.Count - 1; iCurrentGroupIndex >= ((IBetterListViewLayoutElementSelectable)group).SelectionIndex; iCurrentGroupIndex--)
                        {
                           BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                           // BetterListView does not have capability of displaying empty
                           // groups by default. In such case we need to check if group
                           // really has items and if they are visible
                           if (iCurrentGroup.FirstSelectableIndex != -1)
                           {
                              current = iCurrentGroup;
                              break;
                           }
                        }
                     }
                  }
                  else
                  {
                     for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex - 1; iCurrentGroupIndex >= 0; iCurrentGroupIndex--)
                     {
                        BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                        // BetterListView does not have capability of displaying empty
                        // groups by default. In such case we need to check if group
                        // really has items and if they are visible
                        if (iCurrentGroup.FirstSelectableIndex != -1)
                        {
                           current = iCurrentGroup;
                           break;
                        }
                     }
                  }

                  // In horizontal layout the target keeps the column of the focused item. Start at
                  // the first index of the last row of current, then add the offset of item within
                  // its own group. With current.FirstItemIndex = 10, current.LastItemIndex = 22, current.LayoutItems.Columns = 5,
                  // item LayoutIndex = 33, group.FirstItemIndex = 30 and group.LayoutItems.Columns = 5 this gives 22 - 12 % 5 + 3 % 5
                  // = 23, which is capped to 22. The index then steps backwards past itemList
                  // entries whose IsSelectableEffective is false. If it drops below 0, focus stays where it is.
                  if (current != null)
                  {
                     // If we are in vertical layout then just move to last item in group
                     if (layout.OrientationVertical == true)
                     {
                        return new SelectionTarget(this.displayItems[current.LastSelectableIndex], target.SubItemIndex);
                     }
                     // If we are in horizontal layout then try searching in second column
                     else
                     {
                        // Guess where next item will be placed in horizontal layout
                        int iiStart = current.LastItemIndex - (current.LastItemIndex - current.FirstItemIndex) % current.LayoutItems.Columns
                                       + (((IBetterListViewLayoutElementDisplayable)item).LayoutIndex - group.FirstItemIndex) % group.LayoutItems.Columns;
                        // Don't go too far if we are at end of list in group we will be moved
                        iiStart = Math.Min(iiStart, current.LastItemIndex);
                        // First go bit up
                        for (; (iiStart >= 0) && (this.itemList[iiStart].IsSelectableEffective == false); iiStart--)
                        {
                        }

                        if (iiStart >= 0)
                        {
                           return new SelectionTarget(this.itemList[iiStart], 0);
                        }
                        else
                        {
                           // Otherwise nothing is selected
                           return target;
                        }
                     }
                  }
                  else
                  {
                     return target;
                  }
               case BetterListViewTargetElement.Right:
                  // We need to search for group with items that is lower in the list
                  // than the one that has focus
                  BetterListViewGroup iNextGroup = null;
                  if (CircularSelection == true)
                  {
                     for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex + 1; iCurrentGroupIndex < this.groupList.Count; iCurrentGroupIndex++)
                     {
                        BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                        // BetterListView does not have capability of displaying empty
                        // groups by default. In such case we need to check if group
                        // really has items and if they are visible
                        if (iCurrentGroup.FirstSelectableIndex != -1)
                        {
                           iNextGroup = iCurrentGroup;
                           break;
                        }
                     }

                     if (iNextGroup == null)
                     {
                        // Wrapping restarts from group 0 and goes up to the current group
                        // inclusive.
                        for (int iCurrentGroupIndex = 0; iCurrentGroupIndex <= ((IBetterListViewLayoutElementSelectable)group).SelectionIndex; iCurrentGroupIndex++)
                        {
                           BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                           // BetterListView does not have capability of displaying empty
                           // groups by default. In such case we need to check if group
                           // really has items and if they are visible
                           if (iCurrentGroup.FirstSelectableIndex != -1)
                           {
                              iNextGroup = iCurrentGroup;
                              break;
                           }
                        }
                     }
                  }
                  else
                  {
                     for (int iCurrentGroupIndex = ((IBetterListViewLayoutElementSelectable)group).SelectionIndex + 1; iCurrentGroupIndex < this.groupList.Count; iCurrentGroupIndex++)
                     {
                        BetterListViewGroup iCurrentGroup = this.groupList[iCurrentGroupIndex];
                        // BetterListView does not have capability of displaying empty
                        // groups by default. In such case we need to check if group
                        // really has items and if they are visible
                        if (iCurrentGroup.FirstSelectableIndex != -1)
                        {
                           iNextGroup = iCurrentGroup;
                           break;
                        }
                     }
                  }

                  // In horizontal layout the guess is iNextGroup.FirstItemIndex plus the column offset of
                  // item within its own group, capped to iNextGroup.LastItemIndex. With iNextGroup.FirstItemIndex = 40,
                  // item LayoutIndex = 33, group.FirstItemIndex = 30 and group.LayoutItems.Columns = 5 this gives 40 + 3 = 43. The
                  // index then steps forwards past itemList entries whose IsSelectableEffective is false. Running off
                  // the end of itemList keeps the current focus.
                  if (iNextGroup != null)
                  {
                     // If we are in vertical layout then just move to first item in group
                     if (layout.OrientationVertical == true)
                     {
                        return new SelectionTarget(this.displayItems[iNextGroup.FirstSelectableIndex], target.SubItemIndex);
                     }
                     // If we are in horizontal layout then try searching in second column
                     else
                     {
                        // Guess where next item will be placed in horizontal layout
                        int iiStart = iNextGroup.FirstItemIndex + (((IBetterListViewLayoutElementDisplayable)item).LayoutIndex - group.FirstItemIndex) % group.LayoutItems.Columns;
                        // Don't go too far if we are at end of list in group we will be moved
                        iiStart = Math.Min(iiStart, iNextGroup.LastItemIndex);
                        // First go bit down
                        for (; (iiStart < this.itemList.Count) && (this.itemList[iiStart].IsSelectableEffective == false); iiStart++)
                        {
                        }
                        if (iiStart < this.itemList.Count)
                        {
                           return new SelectionTarget(this.itemList[iiStart], 0);
                        }
                        else
                        {
                           // Otherwise nothing is selected
                           return target;
                        }
                     }
                  }
                  else
                  {
                     return target;
                  }
               case BetterListViewTargetElement.PageUp:
                  int iStartItem = ((IBetterListViewLayoutElementDisplayable)item).LayoutIndex;
                  // Paging up jumps pageSize entries back, clamped at 0. With LayoutIndex 12 and pageSize = 5
                  // the first candidate is 7. If its IsSelectableEffective is false, the search goes back from 6 to 0,
                  // then forward from 8 to 11. If nothing is found, focus stays.
                  int iEndItem = Math.Max(iStartItem - pageSize, 0);
                  // First search using unsorted collection of BetterListViewElementBounds objects
                  // and when we get to top of the list search that list. When we get to our
                  // BetterListViewItem stop searching and select BetterListViewElementBounds
                  // at position we are at
                  bool found = this.itemList[iEndItem].IsSelectableEffective;
                  if (found == false)
                  {
                     for (int iCurrentIndex = iEndItem - 1; iCurrentIndex >= 0; iCurrentIndex--)
                     {
                        if (this.itemList[iCurrentIndex].IsSelectableEffective == true)
                        {
                           iEndItem = iCurrentIndex;
                           found = true;
                           break;
                        }
                     }
                  }

                  if (found == false)
                  {
                     for (int iCurrentIndex = iEndItem + 1; iCurrentIndex < iStartItem; iCurrentIndex++)
                     {
                        if (this.itemList[iCurrentIndex].IsSelectableEffective == true)
                        {
                           iEndItem = iCurrentIndex;
                           found = true;
                           break;
                        }
                     }
                  }

                  if (found == true)
                  {
                     return new SelectionTarget(this.itemList[iEndItem], target.SubItemIndex);
                  }
                  else
                  {
                     return target;
                  }
               case BetterListViewTargetElement.PageDown:
                  int pageDownStart = ((IBetterListViewLayoutElementDisplayable)item).LayoutIndex;
                  // Paging down jumps pageSize entries forward, clamped to the last entry. With LayoutIndex
                  // 12, pageSize = 5 and 15 entries, 17 becomes 14. The search then goes forward to
                  // the end, then back towards LayoutIndex, excluding that entry itself.
                  int pageDownEnd = Math.Min(pageDownStart + pageSize, itemList.Count - 1);
                  // First search using unsorted collection of BetterListViewElementBounds objects
                  // and when we get to bottom of the list search that list. When we get to our
                  // BetterListViewItem stop searching and select BetterListViewElementBounds
                  // at position we are at
                  bool pageDownFound = this.itemList[pageDownEnd].IsSelectableEffective;
                  if (pageDownFound == false)
                  {
                     for (int iCurrentIndex = pageDownEnd + 1; iCurrentIndex < this.itemList.Count; iCurrentIndex++)
                     {
                        if (this.itemList[iCurrentIndex].IsSelectableEffective == true)
                        {
                           pageDownEnd = iCurrentIndex;
                           pageDownFound = true;
                           break;
                        }
                     }
                  }

                  if (pageDownFound == false)
                  {
                     for (int iCurrentIndex = pageDownEnd - 1; iCurrentIndex > pageDownStart; iCurrentIndex--)
                     {
                        if (this.itemList[iCurrentIndex].IsSelectableEffective == true)
                        {
                           pageDownEnd = iCurrentIndex;
                           pageDownFound = true;
                           break;
                        }
                     }
                  }

                  if (pageDownFound == true)
                  {
                     return new SelectionTarget(this.itemList[pageDownEnd], target.SubItemIndex);
                  }
                  else
                  {
                     return target;
                  }
               case BetterListViewTargetElement.Home:
                  return new SelectionTarget(this.displayItems[0], target.SubItemIndex);
               case BetterListViewTargetElement.End:
                  return new SelectionTarget(this.displayItems[this.displayItems.Count - 1], target.SubItemIndex);
               default:
                  throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(26849), direction));
            }
         }
      }

      public void BeginEdit()
      {
         BetterListViewSubItem subItem = FocusedSubItem;
         // Without a focused sub-item this does nothing.
         if (subItem != null)
         {
            QueueLabelEdit(subItem, true);
         }
      }

      public void BeginEdit(BetterListViewSubItem subItem)
      {
         // The edit is queued on the control that owns the sub-item, which need not be this one. A
         // detached sub-item is ignored.
         Guard.RequireNotNull(subItem, EmbeddedStrings.LookupString(25436));
         // Really this should never happen, but to be sure do additional checks
         if (subItem.OwnerCollection != null)
         {
            if (subItem.OwnerCollection.OwnerControl != null)
            {
               ((BetterListView)subItem.OwnerCollection.OwnerControl).QueueLabelEdit(subItem, true);
            }
         }
      }

      public void EndEdit()
      {
         // Ends the edit by force, accepting or rejecting according to LabelEditDefaultAccept.
         EndEdit(LabelEditDefaultAccept);
      }

      public void EndEdit(bool accept)
      {
         EndLabelEdit(true, accept);
      }

      private void QueueLabelEdit(BetterListViewSubItem subItem, bool immediately)
      {
         // A second request while an edit is queued or shown is ignored, so only one editor exists
         // at a time.
         if 
         ((InteractionState.State == BetterListViewState.LabelEditInit) || (InteractionState.State == BetterListViewState.LabelEdit))
         {
            return;
         }

         // A deferred request is already pending. Its sub-item stays the one being edited.
         if (labelEditTimer.Enabled == true)
         {
            return;
         }

         // The target sub-item is recorded and the state moves to LabelEditInit before the editor
         // exists. EndLabelEdit relies on this state to tell that an edit is in progress.
         InteractionState iCurrentState = InteractionState;
         LabelEditContext iState = iCurrentState.LabelEditInfo;
         iState.SubItem = subItem;
         iCurrentState.State = BetterListViewState.LabelEditInit;
         iCurrentState.LabelEditInfo = iState;
         SetInteractionState(iCurrentState);
         if (immediately == true)
         {
            ShowLabelEditor();
         }
         else
         {
            labelEditTimer.Start();
         }
      }

      private void InitializeLabelEditTimers()
      {
         // The editor opens one double-click interval after a deferred QueueLabelEdit, unless
         // EndLabelEdit stops the timer first.
         labelEditTimer = new Timer();
         labelEditTimer.Interval = SystemInformation.DoubleClickTime;
         labelEditTimer.Tick += new EventHandler(OnLabelEditTimerTick);
         // The handlers are kept in fields so that the instances attached in ShowLabelEditor are
         // the ones removed in EndLabelEdit.
         labelEditLeaveHandler = new EventHandler(OnLabelEditorLeave);
         labelEditLostFocusHandler = new EventHandler(OnLabelEditorLostFocus);
         labelEditAcceptHandler = new EventHandler(OnLabelEditorAcceptRequested);
         labelEditCancelHandler = new EventHandler(OnLabelEditorCancelRequested);
      }

      private bool CancelLabelEdit(bool force)
      {
         // Returns false only when the shown editor refuses to lose focus and force is false.
         return EndLabelEdit(force, LabelEditDefaultAccept);
      }

      private bool EndLabelEdit(bool force, bool accept)
      {
         // If we are in precondition mode then just stop the timer
         if (labelEditTimer.Enabled == true)
         {
            labelEditTimer.Stop();
         }
         // Nothing is being edited, so there is nothing to end. The method still reports success.
         if ((InteractionState.State != BetterListViewState.LabelEditInit) && (InteractionState.State != BetterListViewState.LabelEdit))
         {
            return true;
         }

         InteractionState currentState = InteractionState;
         LabelEditContext precondition = currentState.LabelEditInfo;
         EmbeddedEditor control = precondition.Editor;
         EditableControl editable = precondition.Editor as EditableControl;
         // Before we do anything first check if losing focus is allowed
         if ((InteractionState.State == BetterListViewState.LabelEdit) && (force == false) && (editable != null))
         {
            if (editable.CanClose() == false)
            {
               return false;
            }
         }
         currentState.State = BetterListViewState.Normal;
         currentState.LabelEditInfo = LabelEditContext.Empty;
         if (control != null)
         {
            // The finally block pairs this BeginUpdate with EndUpdate(true) even if an event
            // handler throws.
            try
            {
               BeginUpdate();
               bool isValid = object.ReferenceEquals(precondition.SubItem.ListView, this);
               if (isValid == true)
               {
                  ((IBetterListViewStateElement)precondition.SubItem.Item).OnStateChanged(ViewAction.Invalidate);
               }
               Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
                 BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
               SetInteractionState(currentState);
               // CancelEdit starts as the inverse of accept, and handlers may flip it. The value
               // is written back only when it ends up false.
               BetterListViewLabelEditCancelEventArgs beforeArgs = 
                  new BetterListViewLabelEditCancelEventArgs(!accept, precondition.Editor.Label, precondition.SubItem);
               OnAfterLabelEditCancel(beforeArgs);
               // Event handlers can run between the two checks, so ownership is tested again
               // before any index of the edited item is used.
               isValid = object.ReferenceEquals(precondition.SubItem.ListView, this);
               int iItem;
               int iSubItem;
               // In this case we can't make decisions as we have no matching item and sub item for control
               if (isValid == true)
               {
                  // Sorting is suspended before the new value is written, so the item and sub-item
                  // indexes captured here still point at the edited element afterwards. The
                  // sub-item is looked up again by those indexes. If either index is now out of
                  // range, the context's sub-item becomes null.
                  SuspendSort();
                  iItem = precondition.SubItem.Item.Index;
                  iSubItem = precondition.SubItem.Index;
                  if (beforeArgs.CancelEdit == false)
                  {
                     precondition.Editor.SaveLabel(precondition.SubItem, beforeArgs.Label);
                     if (iItem < this.Items.Count)
                     {
                        BetterListViewItem item = this.Items[iItem];
                        if (iSubItem < item.SubItems.Count)
                        {
                           precondition.SubItem = item.SubItems[iSubItem];
                        }
                        else
                        {
                           precondition.SubItem = null;
                        }
                     }
                     else
                     {
                        precondition.SubItem = null;
                     }
                  }
               }
               else
               {
                  iItem = 0;
                  iSubItem = 0;
               }
               OnAfterLabelEdit(beforeArgs);
               // Graciously remove control from our collection
               System.Windows.Forms.Control iControl = (System.Windows.Forms.Control)precondition.Editor;
               // These detachments mirror the subscriptions made in ShowLabelEditor, using the
               // same delegate instances stored in the fields.
               bool editorFocused = iControl.ContainsFocus;
               Controls.Remove(iControl);
               iControl.Leave -= labelEditLeaveHandler;
               iControl.LostFocus -= labelEditLostFocusHandler;
               precondition.Editor.AcceptRequested -= labelEditAcceptHandler;
               precondition.Editor.CancelRequested -= labelEditCancelHandler;
               iControl.Dispose();
               // Keyboard focus goes back to the list when the editor had it
               if (editorFocused)
               {
                  Focus();
               }
               if (isValid == true)
               {
                  // The argument is true only when the edited sub-item index is not in sortList.
                  ResumeSort((sortList.Contains(iSubItem) == false));
               }
            }
            finally
            {
               EndUpdate(true);
            }
         }
         // If we don't have control for some unknown reason then accept changes be default
         else
         {
            ((IBetterListViewStateElement)precondition.SubItem.Item).OnStateChanged(ViewAction.Invalidate);
            Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
              BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
            SetInteractionState(currentState);
         }

         RefreshView();
         return true;
      }

      private void OnLabelEditTimerTick(object sender, EventArgs e)
      {
         labelEditTimer.Stop();
         ShowLabelEditor();
      }

      private void ShowLabelEditor()
      {
         InteractionState iCurrentState = InteractionState;
         LabelEditContext iPrecondition = iCurrentState.LabelEditInfo;
         BetterListViewSubItem iSubItem = iPrecondition.SubItem;
         System.Drawing.Rectangle iBounds;
         System.Drawing.Rectangle iBoundsContent;
         // Without bounds for the sub-item, no editor is shown.
         if (this.TryGetSubItemBounds(iSubItem, out iBounds, out iBoundsContent) == false)
         {
            return;
         }
         BetterListViewLabelEditCancelEventArgs beforeArgs = 
            new BetterListViewLabelEditCancelEventArgs(false, iPrecondition.SubItem.Text, iPrecondition.SubItem);
         OnBeforeLabelEdit(beforeArgs);
         // A BeforeLabelEdit handler can veto the edit; the editor is then never created, and
         // the edit is ended so the LabelEditInit state does not linger.
         if (beforeArgs.CancelEdit == true)
         {
            CancelLabelEdit(true);
            return;
         }
         // Default alignment resolves to the layout's default. Only the horizontal part is carried
         // over; the requested placement is always top-aligned.
         TextAlignmentHorizontal iAlignHorizontal = (iSubItem.AlignHorizontal == TextAlignmentHorizontal.Default
                                                      ? LayoutItemsCurrent.DefaultTextAlignmentHorizontal
                                                      : iSubItem.AlignHorizontal);
         System.Drawing.ContentAlignment iAlign;
         if (iAlignHorizontal == TextAlignmentHorizontal.Center)
         {
            iAlign = System.Drawing.ContentAlignment.TopCenter;
         }
         else if (iAlignHorizontal == TextAlignmentHorizontal.Right)
         {
            iAlign = System.Drawing.ContentAlignment.TopRight;
         }
         else
         {
            iAlign = System.Drawing.ContentAlignment.TopLeft;
         }

         BetterListViewEmbeddedControlPlacement iPlacement = new BetterListViewEmbeddedControlPlacement(iBounds, iBoundsContent, true,
                                                                                                        iAlign);
         BetterListViewRequestEmbeddedControlEventArgs eventArgs
            = new BetterListViewRequestEmbeddedControlEventArgs(iSubItem, iPlacement);
         EmbeddedEditor iControl = this.PlaceEmbeddedControl(eventArgs);
         // Without an editor control, the edit is ended by force so the LabelEditInit state does
         // not linger.
         if (iControl == null)
         {
            CancelLabelEdit(true);
         }
         else
         {
            Guard.RequireInstanceOf(iControl, typeof(System.Windows.Forms.Control), EmbeddedStrings.LookupString(26761));
            iControl.ApplyPlacement(iSubItem, iPlacement);
            System.Windows.Forms.Control iCtrl = (System.Windows.Forms.Control)iControl;
            iCtrl.Leave += labelEditLeaveHandler;
            iCtrl.LostFocus += labelEditLostFocusHandler;
            iControl.AcceptRequested += labelEditAcceptHandler;
            iControl.CancelRequested += labelEditCancelHandler;
            // The editor is attached hidden and at the back, and is shown only after it has been
            // positioned.
            iCtrl.Hide();
            iCtrl.Parent = this;
            iCtrl.SendToBack();
            iControl.LoadLabel(iSubItem, beforeArgs.Label);
            int iOffsetHorizontal = 0;
            int iOffsetVertical = 0;
            // Offsets follow the alignment in eventArgs, which is read after PlaceEmbeddedControl.
            // For bounds 120 wide and an editor 80 wide, centre gives 20 and right gives 40. The
            // vertical offsets work the same way with heights.
            if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopLeft)
                || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleLeft)
                || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomLeft))
            {
               iOffsetHorizontal = 0;
            }
            else if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopCenter)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleCenter)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomCenter))
            {
               iOffsetHorizontal = (eventArgs.ControlPlacement.Bounds.Width - iCtrl.Width) / 2;
            }
            else if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopRight)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleRight)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomRight))
            {
               iOffsetHorizontal = eventArgs.ControlPlacement.Bounds.Width - iCtrl.Width;
            }
            if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopLeft)
                || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopCenter)
                || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.TopRight))
            {
               iOffsetVertical = 0;
            }
            else if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleLeft)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleCenter)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.MiddleRight))
            {
               iOffsetVertical = (eventArgs.ControlPlacement.Bounds.Height - iCtrl.Height) / 2;
            }
            else if ((eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomLeft)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomCenter)
                     || (eventArgs.ControlPlacement.Alignment == System.Drawing.ContentAlignment.BottomRight))
            {
               iOffsetVertical = eventArgs.ControlPlacement.Bounds.Height - iCtrl.Height;
            }
            // Scrolling happens before the final location is computed, so the editor lands inside
            // the area now visible.
            EnsureVisible(new System.Drawing.Rectangle(eventArgs.ControlPlacement.Bounds.Left + iOffsetHorizontal,
                                                       eventArgs.ControlPlacement.Bounds.Top + iOffsetVertical,
                                                       iCtrl.Width, iCtrl.Height));
            // We have to get bounds that are shifted to compensate for scroll bars and such
            if (this.TryGetSubItemBounds(iPrecondition.SubItem, out iBounds, out iBoundsContent) == false)
            {
               return;
            }
            // The editor is placed by the re-fetched bounds, which follow the scroll.
            eventArgs.ControlPlacement = new BetterListViewEmbeddedControlPlacement(iBounds, iBoundsContent,
                                                                                    eventArgs.ControlPlacement.UseCellBounds,
                                                                                    eventArgs.ControlPlacement.Alignment);
            System.Drawing.Rectangle iConstraints = this.BoundsContent;
            // The location is clamped into BoundsContent. With Left 0, Right 300, a desired left
            // of 260 and width 80, min(260, 220) = 220. An editor wider than the area is pinned to
            // the left edge.
            iCtrl.Location = new System.Drawing.Point((Math.Max(Math.Min(eventArgs.ControlPlacement.Bounds.Left + iOffsetHorizontal,
                                                                         iConstraints.Right - iCtrl.Width),
                                                                iConstraints.Left)),
                                                      (Math.Max(Math.Min(eventArgs.ControlPlacement.Bounds.Top + iOffsetVertical,
                                                                         iConstraints.Bottom - iCtrl.Height),
                                                                iConstraints.Top)));
            iPrecondition.SubItem = iSubItem;
            iPrecondition.Editor = iControl;
            // The state becomes LabelEdit only once the editor is placed, shown and focused. From
            // then on, EndLabelEdit lets the editor refuse to lose focus.
            iCurrentState.State = BetterListViewState.LabelEdit;
            iCurrentState.LabelEditInfo = iPrecondition;
            RefreshView();
            iCtrl.Show();
            // Apparently we need to call focus explicitly if we want control to process key events
            iCtrl.Focus();
            SetInteractionState(iCurrentState);
         }
      }
   }
}
