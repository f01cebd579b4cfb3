namespace ComponentOwl.BetterThumbnailBrowser {
	#region

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Globalization;
	using System.Media;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	#endregion

	/// <summary>
	/// Represents an ultimate ListView replacement.
	/// </summary>
	public partial class BetterListView : BetterListViewBase,
										  IEnumerable<BetterListViewItem> {
		#region Bindings

		/// <summary>
		/// Gets or sets property of the data source to display on list items.
		/// </summary>
		[DefaultValue( "" )]
		[Category( "Data" )]
		[Description( "Property to display on list items" )]
		[Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing" )]
		public string DisplayMember {
			get => dataBindingMemberInfo.BindingMember ?? string.Empty;
			set => RebindData( dataSource, new BindingMemberInfo( value ), false );
		}

		/// <summary>
		/// Gets or sets property of the data source to use as a list item value.
		/// </summary>
		[DefaultValue( "" )]
		[Category( "Data" )]
		[Description( "Property to use as a list item value" )]
		[Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing" )]
		public string ValueMember {
			get => secondaryBindingMember.BindingMember ?? string.Empty;
			set {
				// A null ValueMember is stored as an empty member, so the getter never returns
				// null.
				secondaryBindingMember = new BindingMemberInfo( value ?? string.Empty );
				// The displayed member stays; values are read through ValueMember when asked for.
				RebindData( dataSource, dataBindingMemberInfo, false );
			}
		}

		#endregion

		#region Performance

		/// <summary>
		/// Gets or sets value indicating whether items should be resized to control's client rectangle width in <see cref="BetterListViewView.Details"/>
		/// view, when there are no columns defined.
		/// </summary>
		/// <value>
		/// <b>True</b> if item width is always set to client number; otherwise <b>false</b>.
		/// </value>
		[Description( "Automatically resize items to client width in Details view without columns" )]
		[Category( "Performance" )]
		[DefaultValue( false )]
		public bool AutoSizeItemsInDetailsView {
			get => autoSizeDetails;
			set {
				if ( autoSizeDetails != value ) {
					autoSizeDetails = value;

					// Every item's cached size depends on this setting, so all of them are
					// re-measured and repositioned.
					foreach ( var item in this ) {
						( (IBetterListViewStateElement)item ).OnStateChanged( ViewAction.Remeasure );
					}

					Invalidate( BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw );

					RefreshView();
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether resized <see cref="BetterListViewItem"/> images should be cached.
		/// </summary>
		/// <value>
		/// <b>True</b> if resized <see cref="BetterListViewItem"/> images should be cached; otherwise <b>false</b>.
		/// </value>
		/// <remarks>
		/// Cached images are <u>never</u> released unless image is changed. By stopping the control
		/// from caching resized images, all already resized images are removed from memory.
		/// </remarks>
		[Description( "Cache resized images for faster redrawing of the control" )]
		[Category( "Performance" )]
		[DefaultValue( true )]
		public override bool CacheImages {
			get => base.CacheImages;
			set {
				base.CacheImages = value;

				// Turning caching off drops each item's resized image, which frees the cached
				// copies. Turning it on does nothing until images are drawn again.
				if ( !value ) {
					foreach ( var item in this ) {
						item.InvalidateImage();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets behavior of elements under cursor.
		/// </summary>
		[Description( "Specifies display behavior of elements with mouse cursor hovering over them" )]
		[Category( "Performance" )]
		[Editor( typeof( BetterListViewTypeEditor ), typeof( UITypeEditor ) )]
		public BetterListViewHotTracking HotTracking {
			get => hotTracking;
			set {
				if ( value != hotTracking ) {
					hotTracking = value;
					// Hot-tracking changes only affect drawing, so nothing is re-measured.
					Invalidate( BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, Rectangle.Empty );

					RefreshView();
				}
			}
		}

		/// <summary>
		/// Gets or sets maximum text length for text not to be shown in tooltip shown automatically when cursor hovers
		/// over truncated item text in <see cref="BetterListViewView.Details"/> or <see cref="BetterListViewView.List"/> view.
		/// </summary>
		/// <value>
		/// Maximum text length allowed for tooltip to be shown.
		/// </value>
		[Description( "Maximum allowed text length to be shown in automatic tooltip" )]
		[Category( "Performance" )]
		[DefaultValue( 1000 )]
		public int MaximumToolTipTextLength {
			get => maximumToolTipLength;
			set {
				// Values of 0 and 1 are rejected. The property accepts only lengths of 2 or more.
				Guard.RequireBoolTrue( value > 1, EmbeddedStrings.LookupString( 27042 ) );
				maximumToolTipLength = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether invalidation should be limited to portions of client area affected by state changes.
		/// </summary>
		/// <value>
		/// <b>True</b> to limit invalidation to changed portion of client area; <b>false</b> to invalidate whole area.
		/// </value>
		[Description( "Invalidate only regions of client area where changes were made" )]
		[Category( "Performance" )]
		[DefaultValue( true )]
		public bool OptimizedInvalidation {
			get => allowMouseWheel;
			set => allowMouseWheel = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether listing should be continuously refreshed while any scrollbar is dragged.
		/// </summary>
		/// <value>
		/// <b>True</b> to refresh listing view; otherwise <b>false</b>.
		/// </value>
		[Description( "Refresh the control during scrolling" )]
		[Category( "Performance" )]
		[DefaultValue( true )]
		public bool SmoothScroll {
			get => allowKeyboardNav;
			set => allowKeyboardNav = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether items should be sorted (in their collection) automatically, when <see cref="Items"/> collection is changed.
		/// </summary>
		/// <value>
		/// <b>True</b> to automatically sort item collection; otherwise <b>false</b>.
		/// </value>
		[Description( "Automatically sort items when collection is changed" )]
		[Category( "Performance" )]
		[DefaultValue( true )]
		public bool SortOnCollectionChange {
			get => allowGroupDrag;
			set => allowGroupDrag = value;
		}

		#endregion

		#region ResetHotTracking

		// Resets hot-tracking behavior to default value.
		private void ResetHotTracking() => HotTracking = BetterListViewHotTracking.AllHot;

		// Specifies whether hot-tracking behavior has changed from default value.
		private bool ShouldSerializeHotTracking() => HotTracking != BetterListViewHotTracking.AllHot;

		#endregion

		#region FindItem\FindItems

		/// <summary>
		/// Gets first item which starts with search text or contains search text in any sub-item.
		/// </summary>
		/// <param name="queryString">Search text.</param>
		/// <returns>Found list item or null if no item found.</returns>
		public BetterListViewItem FindItemWithText( string queryString ) {
			var foundItems = FindItemsWithText(
				queryString,
				SearchSettings );

			// Returns null rather than throwing when nothing matches. The search starts at index 0
			// and raises ItemSearch as a user search.
			return ( foundItems.Count > 0 ) ? foundItems[ 0 ] : null;
		}

		/// <summary>
		/// Gets first item which text or text of any of it's subitem begins with or contains specified string value.
		/// </summary>
		/// <param name="queryString">Search text.</param>
		/// <param name="searchSettings">Search settings.</param>
		/// <returns>
		/// The first item whose text or subitem text begins with or contains the specified string value.
		/// </returns>
		public BetterListViewItem FindItemWithText( string queryString, BetterListViewSearchSettings searchSettings ) {
			var foundItems = FindItemsWithText(
				queryString,
				0,
				searchSettings );

			// With a start index of 0 the search still wraps over the whole list, so "first" means
			// the first match counted from the top.
			return ( foundItems.Count > 0 ) ? foundItems[ 0 ] : null;
		}

		/// <summary>
		/// Gets collection of all items with text which starts with search text or with item
		/// subitem text which starts with or contains search text.
		/// </summary>
		/// <param name="queryString">Search text.</param>
		/// <returns>Collection or found list items or empty collection if no item found.</returns>
		public BetterListViewItemCollection FindItemsWithText( string queryString ) => FindItemsWithText( queryString, SearchSettings );

		/// <summary>
		/// Gets collection of all items with text which starts with specified search text or with item
		/// subitem text which starts with or contains search text.
		/// </summary>
		/// <param name="queryString">Search text.</param>
		/// <param name="searchSettings">Search settings.</param>
		/// <returns>Collection or found list items or empty collection if no item found.</returns>
		public BetterListViewItemCollection FindItemsWithText( string queryString, BetterListViewSearchSettings searchSettings ) => FindItemsWithText(
			queryString,
			0,
			searchSettings );

		/// <summary>
		/// Gets collection of all items with text which starts with specified search text or with item
		/// subitem text which starts with or contains search text.
		/// </summary>
		/// <param name="queryString">Search text.</param>
		/// <param name="startIndex">Index of start item.</param>
		/// <param name="searchSettings">Search settings.</param>
		/// <returns>Collection or found list items or empty collection if no item found.</returns>
		public BetterListViewItemCollection FindItemsWithText( string queryString, int startIndex, BetterListViewSearchSettings searchSettings ) {
			ReadOnlyCollection<BetterListViewItem> items;

			// SelectableItemsOnly searches displayItems; otherwise itemList is searched.
			// startIndex is checked against whichever list is chosen.
			if ( ( searchSettings.Options & BetterListViewSearchOptions.SelectableItemsOnly ) == BetterListViewSearchOptions.SelectableItemsOnly ) {
				items = displayItems;
			} else {
				items = itemList;
			}

			Guard.RequireNotNull( queryString, EmbeddedStrings.LookupString( 27048 ) );

			if ( items.Count != 0 ) {
				// startIndex must lie in [0, Count - 1]. For an empty list the only accepted value
				// is 0.
				Guard.RequireInRange( startIndex, 0, items.Count - 1, EmbeddedStrings.LookupString( 26972 ) );
			} else {
				Guard.RequireEqualValues( startIndex, 0, EmbeddedStrings.LookupString( 26972 ), EmbeddedStrings.LookupString( 32584 ) );
			}

			// Skip items which are not visible
			while ( ( startIndex < items.Count ) &&
					!( (IBetterListViewStateElement)items[ startIndex ] ).VisibleInView ) {
				// Moves the start forward past items not shown in the view. If no shown item
				// remains, the result is empty and SearchItems is not called.
				startIndex++;
			}

			BetterListViewItemCollection foundItems = ( startIndex < items.Count )
														  ? SearchItems( queryString, startIndex, searchSettings, 0 )
														  : new BetterListViewItemCollection();

			// ItemSearch is raised even when nothing was found. The event carries the same
			// collection that is returned.
			BetterListViewItemSearchEventArgs e = new BetterListViewItemSearchEventArgs( foundItems, queryString, false, BetterListViewItemSearchSource.User );

			OnItemSearch( e );

			return foundItems;
		}

		#endregion

		#region RemoveSearchHighlight

		/// <summary>
		/// Removes search highlight from all <see cref="BetterListViewItem"/> item elements.
		/// </summary>
		public void RemoveSearchHighlight() {
			// EndUpdate in finally keeps the update count balanced if clearing a highlight throws,
			// so the control does not stay frozen.
			try {
				BeginUpdate();

				foreach ( var item in this ) {
					item.SearchHighlight = BetterListViewSearchHighlight.Empty;
				}
			} finally {
				EndUpdate();
			}
		}

		#endregion

		#region Private members

		// Finds matching search highlight (offset, length and need to match), bool indicating whether
		// matching term is prefix of the string and whether calculation of highlight is required.
		private static bool MatchSearchText( int subitemIndex, string term, string testString, BetterListViewSearchMode searchMode, BetterListViewSearchOptions searchOptions, out bool isPrefix, out BetterListViewSearchHighlight highlight ) {
			// FirstLetterMatch tests the whole text before any word split. A hit there is always
			// reported as a prefix at offset 0.
			if ( ( searchOptions & BetterListViewSearchOptions.FirstLetterMatch ) == BetterListViewSearchOptions.FirstLetterMatch ) {
				bool found = testString.StartsWith( term );

				if ( found ) {
					isPrefix = true;
					highlight = new BetterListViewSearchHighlight( subitemIndex, 0, term.Length );

					return true;
				}
			}

			isPrefix = false;

			// Split string into words if necessary
			List<KeyValuePair<int, string>> words = new List<KeyValuePair<int, string>>( testString.Length >> 1 );

			if ( ( searchOptions & BetterListViewSearchOptions.WordSearch ) == BetterListViewSearchOptions.WordSearch ) {
				bool firstWordOnly = ( searchOptions & BetterListViewSearchOptions.FirstWordOnly ) == BetterListViewSearchOptions.FirstWordOnly;

				int offset = 0;
				string word = string.Empty;

				for ( int index = 0; index < testString.Length; index++ ) {
					char chr = testString[ index ];

					// Whitespace only closes a word that has characters, so runs of spaces make no
					// empty words. "ab  cd" gives (0,"ab") and (4,"cd").
					if ( char.IsWhiteSpace( chr ) && ( word.Length > 0 ) ) {
						words.Add( new KeyValuePair<int, string>( offset, word ) );
						word = string.Empty;

						if ( firstWordOnly ) {
							// With FirstWordOnly, only the first word is kept and the rest of the
							// text is never scanned.
							break;
						}
					} else if ( !char.IsWhiteSpace( chr ) ) {
						if ( word.Length == 0 ) {
							offset = index;
						}

						word += chr;
					}
				}

				if ( word.Length > 0 ) {
					words.Add( new KeyValuePair<int, string>( offset, word ) );
				}
			} else {
				// Without WordSearch the whole text is one word at offset 0, so prefix means
				// prefix of the entire text.
				words.Add( new KeyValuePair<int, string>( 0, testString ) );
			}

			// Find word prefix
			if ( ( searchMode == BetterListViewSearchMode.Prefix ) ||
				 ( searchMode == BetterListViewSearchMode.PrefixOrSubstring ) ) {
				foreach ( var item in words ) {
					int offset = item.Key;
					string word = item.Value;

					// A prefix hit on any word is marked as a prefix, so PrefixPreference ranks it
					// first and counts it toward the limit.
					if ( word.StartsWith( term ) ) {
						isPrefix = true;
						highlight = new BetterListViewSearchHighlight( subitemIndex, offset, term.Length );

						return true;
					}
				}

				if ( searchMode == BetterListViewSearchMode.Prefix ) {
					highlight = BetterListViewSearchHighlight.Empty;

					// Pure Prefix mode stops here. Only PrefixOrSubstring and the other modes fall
					// through to the substring scan.
					return false;
				}
			}

			// Find substring (either as preffered mode or as fallback)
			foreach ( var item in words ) {
				int offset = item.Key;
				string word = item.Value;
				int index = word.IndexOf( term, StringComparison.Ordinal );

				if ( index != -1 ) {
					// Word offset plus match index gives the position in the full text. For "AB
					// CD" and term "D" the result is offset 3 + 1 = 4, length 1.
					highlight = new BetterListViewSearchHighlight( subitemIndex, offset + index, term.Length );

					return true;
				}
			}

			highlight = BetterListViewSearchHighlight.Empty;

			return false;
		}

		/// <summary>
		/// Collects matches into two lists, keeping prefix matches ahead of others when
		/// prefixPreference is set and a maximum is given.
		/// </summary>
		private static void AddSearchMatch( SearchMatch result, bool isPrefix, bool prefixPreference, int maximumItems, ref List<SearchMatch> prefixMatches, ref List<SearchMatch> otherMatches ) {
			if ( isPrefix ) {
				prefixMatches.Add( result );

				if ( prefixPreference ) {
					// A new prefix match pushes non-prefix matches out from the end. With maximum
					// 3, one prefix and three others, the excess is 1, so the last other match is
					// dropped. When the maximum is 0 the excess is never positive, so nothing is
					// trimmed.
					var excess = prefixMatches.Count + otherMatches.Count - maximumItems;

					if ( ( excess > 0 ) && ( excess <= otherMatches.Count ) ) {
						otherMatches.RemoveRange( otherMatches.Count - excess, excess );
					}
				}
			} else {
				// A non-prefix match is kept only if prefixes are not preferred, there is no
				// limit, or room is left under the limit.
				if ( !prefixPreference ||
					 ( maximumItems == 0 ) ||
					 ( prefixMatches.Count + otherMatches.Count < maximumItems ) ) {
					otherMatches.Add( result );
				}
			}
		}

		#region Keyboard search

		// Search ListView item for an item that text begins with pressed letter
		private bool ProcessTypeAheadChar( char chr ) {
			if ( !HasVisibleItems ) {
				return false;
			}

			var now = DateTime.Now;

			bool selectionChanged;

			// Invalidate quick search result if we are outside allowed response time
			var elapsedRealTimeSinceLastKeyStroke = now.Subtract( lastKeyTime );
			// A pause longer than SearchTimeoutDelay starts a new typed search instead of
			// extending the buffered text.
			bool searchTimeoutOccurred = elapsedRealTimeSinceLastKeyStroke.TotalMilliseconds > SearchTimeoutDelay;

			if ( searchTimeoutOccurred ) {
				ResetTypeAhead();
			}

			// Selection changes are made on local copies. They are only committed at the end, and
			// only if something changed.
			SelectionTarget focusTarget = SelectionAnchor;
			SelectionState selectionState = SelectionResult;

			// Whitespace typed as the first character is dropped, so a leading space neither
			// starts a search nor takes part in matching.
			bool ignoreSpace = ( typeAheadText.Length == 0 ) &&
							   ( char.IsWhiteSpace( chr ) );

			if ( ignoreSpace ) {
				selectionChanged = false;
			} else {
				typeAheadText += chr;
				char searchChar = typeAheadText[ 0 ];

				bool quickSearchForFirstLetter = true;

				// Typing the same letter again ("a", "aa", "aaa") counts as cycling through items
				// starting with that letter, not as searching for "aa".
				for ( int i = 1; i < typeAheadText.Length; i++ ) {
					if ( typeAheadText[ i ] != searchChar ) {
						quickSearchForFirstLetter = false;

						break;
					}
				}

				var focusedItem = FocusedItem;

				// The search begins from the focused item's display row. With no focused item, or
				// one not shown in the view, it begins at row 0.
				var focusedItemRow = ( focusedItem != null ) && ( (IBetterListViewStateElement)focusedItem ).VisibleInView
										 ? ( (IBetterListViewLayoutElementDisplayable)focusedItem ).LayoutIndex
										 : 0;

				var baseOptions = searchSettings.Options;
				// Typed search only looks at displayed items, whatever the stored search options
				// say.
				baseOptions |= BetterListViewSearchOptions.SelectableItemsOnly;

				BetterListViewItemCollection foundItems;

				if ( quickSearchForFirstLetter ) {
					// If we have more then one letter, iterate as usual, if not, then proceed in cycle
					if ( typeAheadText.Length == 1 ) {
						// A single letter always wraps around, even if NoCycleSearch is set.
						// Repeated letters keep the caller's option.
						baseOptions &= ~BetterListViewSearchOptions.NoCycleSearch;
					}

					var searchSettingsByFirstLetter = new BetterListViewSearchSettings(
						BetterListViewSearchMode.Prefix,
						baseOptions,
						searchSettings.SubItemIndices );

					// Cycle start index which is one greater then currently focused
					// and then increment until last item and the cycle around to first item
					foundItems = SearchItems(
						typeAheadText[ 0 ].ToString( CultureInfo.InvariantCulture ),
						( focusedItemRow + 1 ) % itemList.Count,
						searchSettingsByFirstLetter,
						1 );
				} else {
					var textSearchSettings = new BetterListViewSearchSettings(
						searchSettings.Mode,
						baseOptions,
						searchSettings.SubItemIndices );

					// Mixed text searches from the focused row itself, so the current item stays
					// selected while its text still matches the longer buffer.
					foundItems = SearchItems( typeAheadText, focusedItemRow, textSearchSettings, 1 );
				}

				// Select first item only if we found at least one which starts with pressed letter
				if ( foundItems.Count > 0 ) {
					var item = foundItems[ 0 ];

					ApplySelection(
						item,
						global::SelectionFlags.ResetOthers | global::SelectionFlags.EnsureInsertionPointVisible | global::SelectionFlags.EnsureVisible,
						BetterListViewSelectionChangeMode.Keyboard,
						ref selectionState,
						ref focusTarget );

					// Counts as handled only if the selection or the anchor actually changed.
					// Selecting the already selected item returns false.
					selectionChanged = ( selectionState != SelectionResult ) ||
									  ( focusTarget != SelectionAnchor );

					// Ensure the newly selected item is visible
					if ( selectionChanged ) {
						EnsureVisible( item );
					}
				} else {
					selectionChanged = false;
				}

				var searchEventArgs = new BetterListViewItemSearchEventArgs( foundItems, typeAheadText, selectionChanged, BetterListViewItemSearchSource.Keyboard );
				OnItemSearch( searchEventArgs );
			}

			// The timestamp is updated for ignored spaces as well, so a space typed within the
			// timeout still extends the running search window.
			lastKeyTime = DateTime.Now;

			if ( selectionChanged ) {
				// Focus is committed before selection, the same order ChangeSelection uses.
				UpdateFocusedItem( focusTarget, BetterListViewSelectionChangeMode.Keyboard );
				UpdateSelection( selectionState, BetterListViewSelectionChangeMode.Keyboard );
			}

			return selectionChanged;
		}

		// Invalidates current quick search state
		private void ResetTypeAhead() => typeAheadText = string.Empty;

		#endregion

		private BetterListViewItemCollection SearchItems( string text, int startIndex, BetterListViewSearchSettings settings, int limit ) {
			bool selectableItemsOnly = ( settings.Options & BetterListViewSearchOptions.SelectableItemsOnly ) == BetterListViewSearchOptions.SelectableItemsOnly;

			// Returns empty at once for empty text or a list with nothing to search, so the limit
			// math below never runs on an empty list.
			if ( ( selectableItemsOnly && !HasPinnedItems ) ||
				 ( !selectableItemsOnly && !HasVisibleItems ) ||
				 ( text.Length == 0 ) ) {
				return new BetterListViewItemCollection();
			}

			ReadOnlyCollection<BetterListViewItem> items = selectableItemsOnly
															   ? displayItems
															   : itemList;

			// With a limit, the lists are sized for that many matches. A limit of 0 means no
			// limit, so capacity is the item count.
			int initialCapacity = ( limit != 0 ) ? limit : items.Count;

			var prefixMatches = new List<SearchMatch>( initialCapacity );
			var otherMatches = new List<SearchMatch>( initialCapacity );

			try {
				BeginUpdate();

				// Options
				if ( ( settings.Options & BetterListViewSearchOptions.CaseSensitive ) != BetterListViewSearchOptions.CaseSensitive ) {
					// The query is upper-cased once here. Each subitem text is upper-cased below,
					// so case-insensitive matching compares upper-case to upper-case.
					text = text.ToUpper();
				}

				if ( ( settings.Options & BetterListViewSearchOptions.UpdateSearchHighlight ) == BetterListViewSearchOptions.UpdateSearchHighlight ) {
					// When highlights are updated, old highlights are cleared first so items that
					// no longer match do not keep one.
					RemoveSearchHighlight();
				}

				bool caseSensitive = ( settings.Options & BetterListViewSearchOptions.CaseSensitive ) == BetterListViewSearchOptions.CaseSensitive;
				bool prefixPreference = ( settings.Options & BetterListViewSearchOptions.PrefixPreference ) == BetterListViewSearchOptions.PrefixPreference;
				bool updateSearchHighlight = ( settings.Options & BetterListViewSearchOptions.UpdateSearchHighlight ) == BetterListViewSearchOptions.UpdateSearchHighlight;

				// Find matches
				bool foundMaximum = false;

				// From initial item to last item
				for ( int rowIndex = startIndex; rowIndex < items.Count; rowIndex++ ) {
					// Once the limit is reached the scan stops, unless highlights are being
					// updated. In that case later matches are still collected but flagged as
					// clipped.
					if ( !foundMaximum && ( limit != 0 ) ) {
						if ( prefixPreference ) {
							foundMaximum = ( prefixMatches.Count == limit );
						} else {
							// Prefix matches are kept apart too, so they count toward the limit.
							foundMaximum = ( prefixMatches.Count + otherMatches.Count == limit );
						}

						if ( foundMaximum &&
							 !updateSearchHighlight ) {
							break;
						}
					}

					var item = items[ rowIndex ];

					// Only the subitems listed in SubItemIndices are tested, or all of them when
					// the list is empty. The first matching subitem decides the item's highlight.
					for ( int subItemIndex = 0; subItemIndex < item.SubItems.Count; subItemIndex++ ) {
						if ( ( settings.SubItemIndices.Count == 0 ) ||
							 settings.SubItemIndices.Contains( subItemIndex ) ) {
							string testString = item.SubItems[ subItemIndex ].Text;

							if ( !string.IsNullOrEmpty( testString ) ) {
								if ( !caseSensitive ) {
									testString = testString.ToUpper();
								}

								bool isPrefix;
								BetterListViewSearchHighlight highlight;

								if ( MatchSearchText( subItemIndex, text, testString, settings.Mode, settings.Options, out isPrefix, out highlight ) ) {
									SearchMatch match = new SearchMatch( item, highlight, foundMaximum );
									AddSearchMatch( match, isPrefix, prefixPreference, limit, ref prefixMatches, ref otherMatches );

									break;
								}
							}
						}
					}
				}

				// From first item to selection index (useful for when we search multiple times for the same word)
				for ( int rowIndex = 0; rowIndex < startIndex; rowIndex++ ) {
					if ( !foundMaximum && ( limit != 0 ) ) {
						if ( prefixPreference ) {
							foundMaximum = ( prefixMatches.Count == limit );
						} else {
							// Prefix matches are kept apart too, so they count toward the limit.
							foundMaximum = ( prefixMatches.Count + otherMatches.Count == limit );
						}

						if ( foundMaximum &&
							 !updateSearchHighlight ) {
							break;
						}
					}

					var item = items[ rowIndex ];

					for ( int subItemIndex = 0; subItemIndex < item.SubItems.Count; subItemIndex++ ) {
						if ( ( settings.SubItemIndices.Count == 0 ) ||
							 settings.SubItemIndices.Contains( subItemIndex ) ) {
							string testString = item.SubItems[ subItemIndex ].Text;

							if ( !string.IsNullOrEmpty( testString ) ) {
								if ( !caseSensitive ) {
									testString = testString.ToUpper();
								}

								bool isPrefix;
								BetterListViewSearchHighlight highlight;

								if ( MatchSearchText( subItemIndex, text, testString, settings.Mode, settings.Options, out isPrefix, out highlight ) ) {
									SearchMatch match = new SearchMatch( item, highlight, foundMaximum );
									AddSearchMatch( match, isPrefix, prefixPreference, limit, ref prefixMatches, ref otherMatches );

									break;
								}
							}
						}
					}
				}

				if ( ( settings.Options & BetterListViewSearchOptions.UpdateSearchHighlight ) == BetterListViewSearchOptions.UpdateSearchHighlight ) {
					// Clipped matches get highlights too, so the view can highlight more items
					// than the search returns.
					foreach ( var item in prefixMatches ) {
						item.Item.SearchHighlight = item.Highlight;
					}

					foreach ( var item in otherMatches ) {
						item.Item.SearchHighlight = item.Highlight;
					}
				}
			} finally {
				EndUpdate();
			}

			// Remove elements that were found but weren't visible enough to meet the limit
			var foundItems = new BetterListViewItemCollection();

			// Prefix matches come before other matches in the result, whatever their item order.
			foreach ( var entry in prefixMatches ) {
				if ( !entry.Clipped ) {
					foundItems.Add( entry.Item );
				}
			}

			foreach ( var entry in otherMatches ) {
				if ( !entry.Clipped ) {
					foundItems.Add( entry.Item );
				}
			}

			if ( ( foundItems.Count == 0 ) &&
				 ( ( settings.Options & BetterListViewSearchOptions.PlaySound ) == BetterListViewSearchOptions.PlaySound ) ) {
				SystemSounds.Beep.Play();
			}

			return foundItems;
		}

		#endregion

		#region Assistance

		/// <summary>
		/// Ensures that <see cref="BetterListViewItem"/> item element with the specified index in collection is visible, scrolling the view as necessary.
		/// </summary>
		/// <param name="index">
		/// The index of item in collection to scroll into view
		/// </param>
		public void EnsureVisible( int index ) => EnsureVisible( new[] { index } );

		/// <summary>
		/// Ensures that <see cref="BetterListViewItem"/> item element (which index is in the specified collection) is visible, scrolling the view as necessary.
		/// </summary>
		/// <param name="indices">
		/// The collection of item indices to scroll into view	
		/// </param>
		public void EnsureVisible( IEnumerable<int> indices ) {
			Guard.RequireNotNull( indices, EmbeddedStrings.LookupString( 31818 ) );

			Rectangle contentBounds = BoundsContent;

			// With no visible content area there is nothing to scroll to, so the call does
			// nothing.
			if ( ( contentBounds.Width <= 0 ) || ( contentBounds.Height <= 0 ) ) {
				return;
			}

			BetterListViewItemCollection items = new BetterListViewItemCollection();
			int maxIndex = Items.Count - 1;

			foreach ( int index in indices ) {
				// Out-of-range indices are clamped to the ends. With 5 items, -2 maps to item 0
				// and 9 maps to item 4.
				items.Add( Items[ Math.Min( Math.Max( index, 0 ), maxIndex ) ] );
			}

			EnsureVisible( (ICollection<BetterListViewItem>)items );
		}

		/// <summary>
		/// Ensures that <see cref="BetterListViewItem"/> item elements in the specified collection are visible, scrolling the view as necessary.
		/// </summary>
		/// <param name="items">
		/// The collection of items to scroll into view	
		/// </param>
		public void EnsureVisible( ICollection<BetterListViewItem> items ) {
			var visibleData = new EnsureVisibleData( items );

			if ( IsUpdating ) {
				// While updating, scrolling waits until EndUpdate, when layout is current. The
				// true argument marks the call as postponed.
				PostponeCall( BetterListViewPostponedCallType.EnsureVisible, new VisibilityCallback( ScrollToLayoutTarget ), new object[] { visibleData, true }, PostponedCallTiming.EndUpdate );
			} else {
				ScrollToLayoutTarget( visibleData, false );
			}
		}

		/// <summary>
		/// Ensures that the specified element is visible, scrolling the view as necessary.
		/// </summary>
		/// <param name="element">
		/// The element to scroll into view	
		/// </param>
		public void EnsureVisible( BetterListViewElementBase element ) {
			var visibleData = new EnsureVisibleData( element );

			if ( IsUpdating ) {
				PostponeCall( BetterListViewPostponedCallType.EnsureVisible, new VisibilityCallback( ScrollToLayoutTarget ), new object[] { visibleData, true }, PostponedCallTiming.EndUpdate );
			} else {
				ScrollToLayoutTarget( visibleData, false );
			}
		}

		/// <summary>
		/// Ensures that the specified area is visible, scrolling the view as necessary.
		/// </summary>
		/// <param name="area">
		/// The area to scroll into view	
		/// </param>
		public void EnsureVisible( Rectangle area ) {
			var visibleData = new EnsureVisibleData( area );

			if ( IsUpdating ) {
				PostponeCall( BetterListViewPostponedCallType.EnsureVisible, new VisibilityCallback( ScrollToLayoutTarget ), new object[] { visibleData, true }, PostponedCallTiming.EndUpdate );
			} else {
				ScrollToLayoutTarget( visibleData, false );
			}
		}

		/// <summary>
		/// Gets nearest item in the specified direction.
		/// </summary>
		/// <param name="item">Search is always performed against active layout view type.</param>
		/// <param name="searchDirection">Search direction offset.</param>
		/// <returns>Item in the specified direction or <b>null</b> if no item is found in that direction.</returns>
		public BetterListViewItem FindNearestItem( BetterListViewItem item, SearchDirectionHint searchDirection ) {
			Guard.RequireNotNull( item, EmbeddedStrings.LookupString( 31992 ) );
			// The item must belong to a list. If that list is another control, the search is
			// handed to it so its own layout is used.
			Guard.RequireNotNullWithMessage( item.ListView, EmbeddedStrings.LookupString( 26945 ), EmbeddedStrings.LookupString( 25058 ) );

			if ( !object.ReferenceEquals( item.ListView, this ) ) {
				return item.ListView.FindNearestItem( item, searchDirection );
			}

			// Check if item is visible in display
			if ( !( (IBetterListViewStateElement)item ).VisibleInView ) {
				return null;
			}

			// Check if item is on the edge of active direction
			var horizontalFlow = LayoutItemsCurrent.OrientationVertical;
			var verticalFlow = !horizontalFlow;
			var group = GetItemGroup( item, false );
			var displayIndex = ( (IBetterListViewLayoutElementDisplayable)item ).LayoutIndex;

			// Edge checks reject moves that would leave the item's group or row. For vertical
			// flow, Left and Right are passed straight to FindFocusTarget.
			if ( !( verticalFlow && ( ( searchDirection == SearchDirectionHint.Left ) || ( searchDirection == SearchDirectionHint.Right ) ) ) ) {
				if ( horizontalFlow && ( searchDirection == SearchDirectionHint.Up ) ||
					 verticalFlow && ( searchDirection == SearchDirectionHint.Left ) ) {
					// With 4 columns, display index 2 moving Up gives 2 - 4 = -2, which is below
					// the group's first row index 0, so there is no neighbour.
					if ( ( displayIndex - group.LayoutItems.Columns ) < group.FirstItemIndex ) {
						return null;
					}
				} else if ( horizontalFlow && ( searchDirection == SearchDirectionHint.Down ) ||
							verticalFlow && ( searchDirection == SearchDirectionHint.Right ) ) {
					if ( ( displayIndex + group.LayoutItems.Columns ) > group.LastItemIndex ) {
						return null;
					}
				} else if ( horizontalFlow && ( searchDirection == SearchDirectionHint.Left ) ||
							verticalFlow && ( searchDirection == SearchDirectionHint.Up ) ) {
					// Column position comes from display index modulo the column count. With 4
					// columns, index 8 is at column 0, so Left finds nothing.
					if ( displayIndex % group.LayoutItems.Columns == 0 ) {
						return null;
					}
				} else if ( horizontalFlow && ( searchDirection == SearchDirectionHint.Right ) ||
							verticalFlow && ( searchDirection == SearchDirectionHint.Down ) ) {
					// With 4 columns, index 7 gives (7 + 1) % 4 = 0, so it is the last in its row
					// and Right finds nothing.
					if ( ( displayIndex + 1 ) % group.LayoutItems.Columns == 0 ) {
						return null;
					}
				}
			}

			// Initial result
			BetterListViewTargetElement target;

			switch ( searchDirection ) {
				case SearchDirectionHint.Up:
					target = BetterListViewTargetElement.Up;

					break;
				case SearchDirectionHint.Down:
					target = BetterListViewTargetElement.Down;

					break;
				case SearchDirectionHint.Left:
					target = BetterListViewTargetElement.Left;

					break;
				case SearchDirectionHint.Right:
					target = BetterListViewTargetElement.Right;

					break;
				default:
					throw new ApplicationException( string.Format( EmbeddedStrings.LookupString( 26995 ), searchDirection ) );
			}

			var result = FindFocusTarget( new SelectionTarget( item, 0 ), target );

			// Item must be different from the specified one
			if ( ( result.Element is BetterListViewItem ) &&
				 !object.ReferenceEquals( item, result.Element ) ) {
				return (BetterListViewItem)result.Element;
			}

			return null;
		}

		#endregion

		#region Events raisers

		internal void ChangeSelection( BetterListViewElementBase target, SelectionFlags options, BetterListViewSelectionChangeMode selectionChangeMode ) {
			Guard.RequireNotNull( target, EmbeddedStrings.LookupString( 26898 ) );

			// The selection is built on copies of the anchor and result, then focus and selection
			// are committed, and only then is the view refreshed.
			SelectionTarget focusTarget = SelectionAnchor;
			SelectionState selectionState = SelectionResult;
			ApplySelection( target, options, selectionChangeMode, ref selectionState, ref focusTarget );
			UpdateFocusedItem( focusTarget, selectionChangeMode );
			UpdateSelection( selectionState, selectionChangeMode );

			RefreshView();
		}

		// Determines whether the element is contained in the selection state and whether the selection is not empty
		private static void GetSelectionState( SelectionState selectionState, BetterListViewElementBase contextItem, out bool found, out bool hasSelection ) {
			// For a group, hasSelection means "any group selected", not "any item selected". Any
			// other element type throws.
			switch ( contextItem ) {
				case null:
					found = false;
					hasSelection = selectionState.SelectedItems.Count != 0;

					break;

				case BetterListViewItem item:
					found = selectionState.SelectedItems.Keys.Contains( item );
					hasSelection = selectionState.SelectedItems.Count != 0;

					break;

				case BetterListViewGroup group:
					found = selectionState.SelectedGroups.Contains( group );
					hasSelection = selectionState.SelectedGroups.Count != 0;

					break;

				default:
					throw new ApplicationException( string.Format( EmbeddedStrings.LookupString( 26883 ), contextItem.GetType().FullName ) );
			}
		}

		#endregion
	}
}
