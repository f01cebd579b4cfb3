/*
 * A list item that carries per-item thumbnail state: a file path, a pass counter, a maximum image
 * size, a skip flag and a public lock object. Every constructor forwards its arguments to the
 * matching base constructor and then calls Initialize, which sets the pass counter to zero and the
 * maximum size to Size.Empty. ResetPass repeats that reset later. Path and Skip are not touched by
 * Initialize, so they keep their values across a reset. The PassIndex, MaximumImageSize and Path
 * setters pass their checks to Guard before storing a value.
 */
using System.Drawing;
using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser {
        #region ThumbnailBrowserItem

        /// <summary>
        /// Extends the BetterListViewItem class.
        /// </summary>
        public class BetterThumbnailBrowserItem : BetterListViewItem {

                #region Fields (5) 

                /// <summary>
                /// A public object that outside code can lock to coordinate access to this item;
                /// nothing in this class locks it.
                /// </summary>
                public object SyncRoot = new object();

                /// <summary>
                /// Starts as an empty string rather than null, so the Path getter returns "" until
                /// a value is set.
                /// </summary>
                private string path = "";
                /// <summary>
                /// Pass counter: set to 0 by Initialize and raised by one in each IncrementPass
                /// call.
                /// </summary>
                private int passIndex;
                /// <summary>
                /// Set to Size.Empty (0 by 0) by Initialize.
                /// </summary>
                private Size maxImageSize;
                /// <summary>
                /// Defaults to false and is not reset by Initialize or ResetPass.
                /// </summary>
                private bool skip;

                #endregion Fields 

                #region Constructors (25) 

                /// <summary>
                /// Like every constructor below, this one runs the base constructor first and then
                /// Initialize. A new item therefore always starts with pass 0 and an empty maximum
                /// size.
                /// </summary>
                public BetterThumbnailBrowserItem()
                        : base() {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(BetterListViewGroup group)
                        : base(group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(Image image)
                        : base(image) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text)
                        : base(text) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items)
                        : base(items) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(BetterListViewSubItem[] subItems, int imageIndex)
                        : base(subItems, imageIndex) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(BetterListViewSubItem[] subItems, string imageKey)
                        : base(subItems, imageKey) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(Image image, string text)
                        : base(image, text) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(Image image, string[] items)
                        : base(image, items) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text, BetterListViewGroup group)
                        : base(text, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text, int imageIndex)
                        : base(text, imageIndex) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text, string imageKey)
                        : base(text, imageKey) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, BetterListViewGroup group)
                        : base(items, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, int imageIndex)
                        : base(items, imageIndex) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, string imageKey)
                        : base(items, imageKey) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(BetterListViewSubItem[] subItems, int imageIndex, BetterListViewGroup group)
                        : base(subItems, imageIndex, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(BetterListViewSubItem[] subItems, string imageKey, BetterListViewGroup group)
                        : base(subItems, imageKey, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text, int imageIndex, BetterListViewGroup group)
                        : base(text, imageIndex, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string text, string imageKey, BetterListViewGroup group)
                        : base(text, imageKey, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, int imageIndex, BetterListViewGroup group)
                        : base(items, imageIndex, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, string imageKey, BetterListViewGroup group)
                        : base(items, imageKey, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font)
                        : base(items, imageIndex, foreColor, backColor, font) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font)
                        : base(items, imageKey, foreColor, backColor, font) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font,
                        BetterListViewGroup group)
                        : base(items, imageIndex, foreColor, backColor, font, group) {
                        Initialize();
                }

                public BetterThumbnailBrowserItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font,
                        BetterListViewGroup group)
                        : base(items, imageKey, foreColor, backColor, font, group) {
                        Initialize();
                }

                #endregion Constructors 

                #region Properties (4) 

                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                [Browsable(false)]
                public int PassIndex {
                        // Returns the stored counter, which IncrementPass can change without going
                        // through this setter.
                        get {
                                return passIndex;
                        }
                        set {
                                // The condition value >= 0 is evaluated here and handed to Guard
                                // with a message looked up by number. For example, 0 passes and -1
                                // fails. The field is assigned only after the Guard call returns.
                                Guard.RequireBoolTrue(value >= 0, EmbeddedStrings.LookupString(25503));
                                this.passIndex = value;
                        }
                }

                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                [Browsable(false)]
                public Size MaximumImageSize {
                        get {
                                return maxImageSize;
                        }
                        set {
                                // Guard checks that neither dimension is negative. Size.Empty, the
                                // value Initialize sets, is 0 by 0.
                                Guard.RequireNonNegativeSize(value, EmbeddedStrings.LookupString(31908));
                                this.maxImageSize = value;
                        }
                }

                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                [Browsable(false)]
                public string Path {
                        get {
                                return path;
                        }
                        set {
                                // Guard.RequireNonEmpty is reached only for null or "", so a
                                // non-empty path skips the check entirely.
                                if (string.IsNullOrEmpty(value)) {
                                        Guard.RequireNonEmpty(value, EmbeddedStrings.LookupString(31908));
                                }
                                // If the Guard call returns for null, the coalesce stores ""
                                // instead. This keeps the invariant that the field is never null.
                                this.path = value ?? "";
                        }
                }

                [Browsable(false)]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                public bool Skip {
                        get {
                                return skip;
                        }
                        // Plain flag with no validation. Its meaning depends entirely on the code
                        // that reads it.
                        set {
                                skip = value;
                        }
                }

                #endregion Properties 

                #region Methods (3) 

                // Public Methods (1) 

                public virtual void ResetPass() {
                        // Resets only the pass counter and the maximum size through Initialize;
                        // Path and Skip keep their current values. Derived classes can override
                        // this to reset more state.
                        Initialize();
                }

                // Protected Internal Methods (1) 

                protected internal virtual void IncrementPass() {
                        // Raises the field directly and does not go through the PassIndex setter
                        // or its Guard check. For example, a counter at 2 becomes 3.
                        passIndex++;
                }

                // Private Methods (1) 

                private void Initialize() {
                        // Together with the next line, this defines an item's starting state. Both
                        // the constructors and ResetPass depend on it.
                        this.passIndex = 0;
                        this.maxImageSize = Size.Empty;
                }

                #endregion Methods 

        }

        #endregion ThumbnailBrowserItem
}
