using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Base of BetterListView: owns the scroll bars, the pending invalidation, update nesting,
	/// auto-scrolling and the drawing surface.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class BetterListViewBase : Control, ISupportInitialize
	{
		// Pixels from the content edge where dragging over the control starts scrolling.
		private const int AutoScrollMargin = 16;
		private const int AutoScrollInterval = 50;

		// Layouts kept for BetterListView (created in BetterListView.CreateLayouts).
		internal BetterListViewLayoutColumns layoutColumns;
		internal BetterListViewLayoutGroupsHorizontal layoutGroupsHorizontal;
		internal BetterListViewLayoutGroupsVertical layoutGroupsVertical;

		private readonly HScrollBar hScrollBar;
		private readonly VScrollBar vScrollBar;
		private readonly string dragSourceId;
		private bool hScrollBarVisible;
		private bool vScrollBarVisible;
		private int updateCount;
		private bool cacheImages;
		private Font fontItems;
		private Graphics cachedGraphics;
		private Bitmap backBuffer;
		private bool isRedrawing;
		private BetterListViewInvalidationInfo invalidationInfo;
		private Timer autoScrollTimer;
		private BetterListViewAutoScrollMode autoScrollMode;

		public event EventHandler<BetterListViewScrollPropertiesChangedEventArgs> HScrollPropertiesChanged;
		public event EventHandler<BetterListViewScrollPropertiesChangedEventArgs> VScrollPropertiesChanged;

		protected BetterListViewBase()
		{
			// Mono paints the double buffer over anything drawn outside OnPaint, and RefreshView draws
			// there, so the buffer is only used on .NET.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, !DragImageFactory.IsMono());

			this.dragSourceId = Guid.NewGuid().ToString();
			this.cacheImages = true;
			this.invalidationInfo = new BetterListViewInvalidationInfo(BetterListViewInvalidationLevel.None, default(BetterListViewInvalidationFlags), Rectangle.Empty);

			this.hScrollBar = new HScrollBar();
			this.vScrollBar = new VScrollBar();
			this.hScrollBar.Visible = false;
			this.vScrollBar.Visible = false;
			this.hScrollBar.Scroll += this.HandleScrollBarScroll;
			this.vScrollBar.Scroll += this.HandleScrollBarScroll;
			this.hScrollBar.ValueChanged += this.HandleScrollBarValueChanged;
			this.vScrollBar.ValueChanged += this.HandleScrollBarValueChanged;
			this.Controls.Add(this.hScrollBar);
			this.Controls.Add(this.vScrollBar);

			this.autoScrollTimer = new Timer();
			this.autoScrollTimer.Interval = AutoScrollInterval;
			this.autoScrollTimer.Tick += this.HandleAutoScrollTick;

			this.AccessibilityInitialize();
		}

		#region Properties

		internal bool AutoScrollEnabled
		{
			get { return this.autoScrollTimer.Enabled; }
		}

		/// <summary>
		/// Area of the inner client rectangle left for elements (without the scroll bars).
		/// </summary>
		internal Rectangle BoundsContent
		{
			get { return this.GetContentBounds(this.HScrollBarVisible, this.VScrollBarVisible); }
		}

		/// <summary>
		/// Graphics of the control's window used for measuring and drawing; null without a handle.
		/// </summary>
		internal Graphics CachedGraphics
		{
			get { return this.cachedGraphics; }
		}

		[DefaultValue(true)]
		public virtual bool CacheImages
		{
			get { return this.cacheImages; }
			set { this.cacheImages = value; }
		}

		internal Rectangle ClientRectangleInner
		{
			get { return this.ClientRectangle; }
		}

		internal Size ClientSizeInner
		{
			get { return this.ClientRectangleInner.Size; }
		}

		/// <summary>
		/// Identifies this control as the source of drag data.
		/// </summary>
		internal string DragSourceID
		{
			get { return this.dragSourceId; }
		}

		/// <summary>
		/// Font of the items; falls back to the control font.
		/// </summary>
		public virtual Font FontItems
		{
			get { return this.fontItems ?? this.Font; }
			set { this.fontItems = value; }
		}

		internal HScrollBar HScrollBar
		{
			get { return this.hScrollBar; }
		}

		internal VScrollBar VScrollBar
		{
			get { return this.vScrollBar; }
		}

		// The flags are kept apart from ScrollBar.Visible, which reads false while the form is hidden.
		internal bool HScrollBarVisible
		{
			get { return this.hScrollBarVisible; }
			set
			{
				this.hScrollBarVisible = value;
				this.hScrollBar.Visible = value;
			}
		}

		internal bool VScrollBarVisible
		{
			get { return this.vScrollBarVisible; }
			set
			{
				this.vScrollBarVisible = value;
				this.vScrollBar.Visible = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewScrollProperties HScrollProperties
		{
			get { return new BetterListViewScrollProperties(this.hScrollBar, this.hScrollBarVisible); }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewScrollProperties VScrollProperties
		{
			get { return new BetterListViewScrollProperties(this.vScrollBar, this.vScrollBarVisible); }
		}

		/// <summary>
		/// Pending work; an empty Region means the whole inner client area.
		/// </summary>
		internal BetterListViewInvalidationInfo InvalidationInfo
		{
			get { return this.invalidationInfo; }
			set { this.invalidationInfo = value; }
		}

		[Browsable(false)]
		public bool IsUpdating
		{
			get { return this.updateCount > 0; }
		}

		internal Point ScrollPosition
		{
			get { return new Point(this.ScrollPositionHorizontal, this.ScrollPositionVertical); }
		}

		// A hidden bar scrolls nothing, so its position reads 0.
		internal int ScrollPositionHorizontal
		{
			get { return this.hScrollBarVisible ? this.hScrollBar.Value : 0; }
			set { this.hScrollBar.Value = Math.Min(Math.Max(value, this.hScrollBar.Minimum), this.hScrollBar.Maximum); }
		}

		internal int ScrollPositionVertical
		{
			get { return this.vScrollBarVisible ? this.vScrollBar.Value : 0; }
			set { this.vScrollBar.Value = Math.Min(Math.Max(value, this.vScrollBar.Minimum), this.vScrollBar.Maximum); }
		}

		#endregion

		#region Update and invalidation

		public void BeginUpdate()
		{
			this.updateCount++;
		}

		public void EndUpdate()
		{
			this.EndUpdate(false);
		}

		/// <summary>
		/// Ends one BeginUpdate; the last one refreshes the view unless suppressRefresh is set.
		/// </summary>
		public void EndUpdate(bool suppressRefresh)
		{
			if (this.updateCount > 0)
			{
				this.updateCount--;
			}
			if (this.updateCount == 0 && !suppressRefresh)
			{
				this.RefreshView();
			}
		}

		void ISupportInitialize.BeginInit()
		{
			this.BeginUpdate();
		}

		void ISupportInitialize.EndInit()
		{
			this.EndUpdate();
		}

		/// <summary>
		/// Adds work for the next RefreshView; the whole control is redrawn.
		/// </summary>
		internal void Invalidate(BetterListViewInvalidationLevel level, BetterListViewInvalidationFlags flags)
		{
			this.Invalidate(level, flags, Rectangle.Empty);
		}

		/// <summary>
		/// Adds work for the next RefreshView; only the region is redrawn (empty region: all).
		/// </summary>
		internal void Invalidate(BetterListViewInvalidationLevel level, BetterListViewInvalidationFlags flags, Rectangle region)
		{
			BetterListViewInvalidationInfo current = this.invalidationInfo;
			BetterListViewInvalidationLevel newLevel = (level > current.Level) ? level : current.Level;
			bool drawPending = (current.Flags & BetterListViewInvalidationFlags.Draw) == BetterListViewInvalidationFlags.Draw;
			Rectangle newRegion;
			if (!drawPending)
			{
				newRegion = region;
			}
			else if (current.Region.IsEmpty || region.IsEmpty)
			{
				// One of them already covers the whole control.
				newRegion = Rectangle.Empty;
			}
			else
			{
				newRegion = Rectangle.Union(current.Region, region);
			}
			this.invalidationInfo = new BetterListViewInvalidationInfo(newLevel, current.Flags | flags, newRegion);
		}

		/// <summary>
		/// Called after the pending invalidation was processed: the level and region are done,
		/// flags still set stay pending.
		/// </summary>
		internal virtual void RefreshView()
		{
			this.invalidationInfo = new BetterListViewInvalidationInfo(BetterListViewInvalidationLevel.None, this.invalidationInfo.Flags, Rectangle.Empty);
		}

		internal virtual void OnCollectionChanged(BetterListViewElementCollectionBase collection, BetterListViewElementCollectionChangeInfo changeInfo)
		{
		}

		internal virtual void OnElementPropertyChanged(BetterListViewElementCollectionBase collection, ElementProperty elementPropertyType, BetterListViewElementBase element, object oldValue, EventArgs eventArgs)
		{
		}

		internal virtual void OnLayoutPropertyChanged(BetterListViewLayoutBase layout, LayoutProperty layoutPropertyType)
		{
			this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			this.RefreshView();
		}

		/// <summary>
		/// Layout bounds of the item (not offset by scrolling).
		/// </summary>
		internal Rectangle GetBoundsCurrent(BetterListViewItem item)
		{
			return ((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuterExtended;
		}

		/// <summary>
		/// Inner client area less the space of the scroll bars that are shown.
		/// </summary>
		protected virtual Rectangle GetContentBounds(bool widthExceeded, bool heightExceeded)
		{
			Rectangle bounds = this.ClientRectangleInner;
			int width = bounds.Width - (heightExceeded ? this.vScrollBar.Width : 0);
			int height = bounds.Height - (widthExceeded ? this.hScrollBar.Height : 0);
			return new Rectangle(bounds.Left, bounds.Top, Math.Max(width, 0), Math.Max(height, 0));
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Draws the control at once into a back buffer and copies the invalidated part on screen.
		/// </summary>
		internal void DrawingRedraw()
		{
			Rectangle client = this.ClientRectangle;
			if (this.isRedrawing || this.cachedGraphics == null || client.Width <= 0 || client.Height <= 0)
			{
				return;
			}
			if (this.backBuffer == null || this.backBuffer.Width != client.Width || this.backBuffer.Height != client.Height)
			{
				if (this.backBuffer != null)
				{
					this.backBuffer.Dispose();
				}
				this.backBuffer = new Bitmap(client.Width, client.Height);
			}
			Rectangle region = this.invalidationInfo.Region.IsEmpty ? client : Rectangle.Intersect(this.invalidationInfo.Region, client);
			this.isRedrawing = true;
			try
			{
				using (Graphics graphics = Graphics.FromImage(this.backBuffer))
				{
					graphics.SetClip(region);
					using (SolidBrush brush = new SolidBrush(this.BackColor))
					{
						graphics.FillRectangle(brush, region);
					}
					this.DrawingRedrawCore(graphics);
				}
				// A window graphics keeps clipping to the size it was taken at, so the copy takes its own.
				using (Graphics screen = this.CreateGraphics())
				{
					screen.DrawImage(this.backBuffer, region, region, GraphicsUnit.Pixel);
				}
			}
			finally
			{
				this.isRedrawing = false;
			}
		}

		/// <summary>
		/// Copies the last frame drawn by DrawingRedraw onto the graphics: on Mono the control
		/// paints through RefreshView, and a paint into another surface (DrawToBitmap) takes it from here.
		/// </summary>
		internal void DrawingRedrawCopy(Graphics graphics)
		{
			if (this.backBuffer != null)
			{
				graphics.DrawImageUnscaled(this.backBuffer, 0, 0);
			}
		}

		/// <summary>
		/// Draws the whole control on the given graphics.
		/// </summary>
		protected virtual void DrawingRedrawCore(Graphics graphics)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.isRedrawing)
			{
				return;
			}
			this.isRedrawing = true;
			try
			{
				this.DrawingRedrawCore(e.Graphics);
			}
			finally
			{
				this.isRedrawing = false;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			this.cachedGraphics = this.CreateGraphics();
			base.OnHandleCreated(e);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			this.ReleaseGraphics();
			base.OnHandleDestroyed(e);
		}

		private void ReleaseGraphics()
		{
			if (this.cachedGraphics != null)
			{
				this.cachedGraphics.Dispose();
				this.cachedGraphics = null;
			}
			if (this.backBuffer != null)
			{
				this.backBuffer.Dispose();
				this.backBuffer = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.autoScrollTimer.Dispose();
				this.ReleaseGraphics();
			}
			base.Dispose(disposing);
		}

		protected virtual void AccessibilityInitialize()
		{
		}

		#endregion

		#region Scrolling

		protected virtual void OnScrollBarScroll(object sender, ScrollEventArgs e)
		{
		}

		protected virtual void OnScrollBarValueChanged(object sender, EventArgs e)
		{
		}

		protected virtual void OnHScrollPropertiesChanged(BetterListViewScrollPropertiesChangedEventArgs eventArgs)
		{
			EventHandler<BetterListViewScrollPropertiesChangedEventArgs> handler = this.HScrollPropertiesChanged;
			if (handler != null)
			{
				handler(this, eventArgs);
			}
		}

		protected virtual void OnVScrollPropertiesChanged(BetterListViewScrollPropertiesChangedEventArgs eventArgs)
		{
			EventHandler<BetterListViewScrollPropertiesChangedEventArgs> handler = this.VScrollPropertiesChanged;
			if (handler != null)
			{
				handler(this, eventArgs);
			}
		}

		private void HandleScrollBarScroll(object sender, ScrollEventArgs e)
		{
			this.OnScrollBarScroll(sender, e);
		}

		private void HandleScrollBarValueChanged(object sender, EventArgs e)
		{
			this.OnScrollBarValueChanged(sender, e);
		}

		/// <summary>
		/// Scrolls periodically while the mouse is near (Inside) or beyond (Outside) the content edges.
		/// </summary>
		internal void AutoScrollStart(BetterListViewAutoScrollMode mode)
		{
			this.autoScrollMode = mode;
			this.autoScrollTimer.Start();
		}

		internal void AutoScrollStop()
		{
			this.autoScrollTimer.Stop();
		}

		private void HandleAutoScrollTick(object sender, EventArgs e)
		{
			Rectangle bounds = this.BoundsContent;
			Point mouse = this.PointToClient(Control.MousePosition);
			// Inside mode reacts to a band inside the edges, the other modes to leaving the area.
			int margin = (this.autoScrollMode == BetterListViewAutoScrollMode.Inside) ? AutoScrollMargin : 0;
			int dx = 0;
			int dy = 0;
			if (mouse.X < bounds.Left + margin)
			{
				dx = -1;
			}
			else if (mouse.X >= bounds.Right - margin)
			{
				dx = 1;
			}
			if (this.autoScrollMode != BetterListViewAutoScrollMode.Horizontal)
			{
				if (mouse.Y < bounds.Top + margin)
				{
					dy = -1;
				}
				else if (mouse.Y >= bounds.Bottom - margin)
				{
					dy = 1;
				}
			}
			if (dx != 0 && this.hScrollBarVisible)
			{
				this.ScrollPositionHorizontal = Math.Min(this.ScrollPositionHorizontal + dx * this.hScrollBar.SmallChange, this.hScrollBar.Maximum - this.hScrollBar.LargeChange + 1);
			}
			if (dy != 0 && this.vScrollBarVisible)
			{
				this.ScrollPositionVertical = Math.Min(this.ScrollPositionVertical + dy * this.vScrollBar.SmallChange, this.vScrollBar.Maximum - this.vScrollBar.LargeChange + 1);
			}
		}

		#endregion
	}
}
