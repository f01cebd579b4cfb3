/*
 * Main window that finds sample assemblies beside the executable, lists the component each one
 * describes in a combo box, and shows that component's samples in a thumbnail browser, with the
 * selected sample control hosted inside the central label. The constructor reads an optional XML
 * settings file into per-component product codes and purchase URLs, then loads every matching EXE
 * or DLL and collects its SamplesForm and SampleControl subclasses through their attributes.
 * Showing the form selects a component, which refills the browser and starts loading with the form
 * disabled. LoadingFinished enables the form again and selects a default sample, and
 * SelectedItemsChanged swaps the hosted control and feeds the options and property-grid floating
 * windows. Header controls post an e-mail subscription, open a mail link or a purchase page, and
 * open the sample's source folder found through the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ComponentOwl.BetterThumbnailBrowser;
using ComponentOwl.Samples;
using ComponentOwl.Samples.Collections;
using Microsoft.Win32;

namespace ComponentOwl.SamplesExplorer {
    /// <summary>
    /// Keeps the form out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    public class MainForm : Form {
        private const string FileSettings = "SamplesExplorerSettings.xml";
        /// <summary>
        /// File pattern for sample assemblies in the executable's folder; matches are filtered
        /// again by extension in the constructor.
        /// </summary>
        private const string AssemblySearchPattern = "*.Samples.*";
        /// <summary>
        /// Manifest resource names of the button and marker images, each read once with
        /// GetManifestResourceStream in the constructor.
        /// </summary>
        private const string PathImagePurchase = "ComponentOwl.SamplesExplorer.Resources.icon-purchase.png";
        private const string PathImageCSharp = "ComponentOwl.SamplesExplorer.Resources.icon-csharp.png";
        private const string PathImageVb = "ComponentOwl.SamplesExplorer.Resources.icon-vb.png";
        private const string PathImageOptions = "ComponentOwl.SamplesExplorer.Resources.icon-options.png";
        private const string PathImagePropertyGrid = "ComponentOwl.SamplesExplorer.Resources.icon-propertygrid.png";
        private const string PathImageKiller = "ComponentOwl.SamplesExplorer.Resources.icon-killer.png";
        private const string UrlComponentOwl = "http://www.componentowl.com";
        private const string UrlSubscriptions = "http://www.componentowl.com/subscriptions";
        /// <summary>
        /// Content offsets passed to the two floating windows: 16 for the options window and 0 for
        /// the property grid.
        /// </summary>
        private const int OffsetContentOptionsControl = 16;
        private const int OffsetContentPropertyGrid = 0;

        /// <summary>
        /// Language names used as folder names under the samples root and passed to GetSamplesPath.
        /// </summary>
        private const string LanguageNameCSharp = "C#";
        private const string LanguageNameVisualBasic = "Visual Basic";

        /// <summary>
        /// Component named by the settings file as the one to select on first show; stays null when
        /// the file or element is absent.
        /// </summary>
        private readonly string settingsDefaultComponent;
        /// <summary>
        /// Defaults to the built-in subscription address and is replaced only when the settings
        /// file has a SubscriptionUrl element.
        /// </summary>
        private readonly string settingsSubscriptionUrl = MainForm.UrlSubscriptions;
        /// <summary>
        /// Both dictionaries are keyed by component name and are filled from the same Component
        /// elements, so they always hold the same keys.
        /// </summary>
        private readonly ReadOnlyDictionary<string, string> settingsProductCodes;
        private readonly ReadOnlyDictionary<string, string> settingsPurchaseUrls;

        /// <summary>
        /// Marker image shown on samples flagged NotSupported.
        /// </summary>
        private readonly Image imageKiller;

        private FloatingWindow<Control> floatingWindowOptions;
        private FloatingWindow<PropertyGrid> floatingWindowPropertyGrid;

        /// <summary>
        /// Set in OnClosed so that a LoadingFinished event arriving afterwards does not touch the
        /// closing form.
        /// </summary>
        private bool isFormClosing;

        private IContainer components;
        private LinkLabel linkLabelEmail;
        private Button buttonSubmit;
        private TextBox textBoxEmail;
        private Panel panelButtons;
        private ToolTip toolTip;
        private ComboBox comboBoxComponent;
        private Button buttonViewSourceVB;
        private Button buttonViewSourceCSharp;
        private Button buttonPropertyGrid;
        private Button buttonOptions;
        private BetterThumbnailBrowser.BetterThumbnailBrowser thumbnailBrowserSamples;
        private Panel panelHeader;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripProgressBar toolStripProgressBar;
        private Label labelEmail;
        private Label labelContact;
        private LinkLabel linkLabelPurchase;
        private PictureBox pictureBoxPurchase;
        private Label labelMain;

        /// <summary>
        /// Component chosen in the combo box, or null before anything is selected.
        /// </summary>
        private ComponentItem CurrentComponentItem {
            get {
                if ( comboBoxComponent.SelectedItem == null ) {
                    return null;
                }
                return ( ComponentItem )comboBoxComponent.SelectedItem;
            }
        }

        /// <summary>
        /// Sample behind the first selected browser item. MultiSelect is false, so at most one item
        /// is selected.
        /// </summary>
        private SampleItem CurrentSampleItem {
            get {
                if ( thumbnailBrowserSamples.SelectedItems.Count == 0 ) {
                    return null;
                }
                return ( SampleItem )thumbnailBrowserSamples.SelectedItems[ 0 ].Tag;
            }
        }

        public MainForm() {
            this.InitializeComponent();

            // In the designer the form stops after InitializeComponent, so no settings or
            // assemblies are loaded and the readonly dictionaries stay null.
            if ( LicenseManager.UsageMode == LicenseUsageMode.Designtime ) {
                return;
            }

            // The settings file is read from the application's startup folder, beside the
            // executable.
            string filenameSettings = Application.StartupPath + Path.DirectorySeparatorChar + FileSettings;
            var productCodes = new Dictionary<string, string>();
            var purchaseUrls = new Dictionary<string, string>();

            if ( File.Exists( filenameSettings ) ) {
                XmlDocument document = new XmlDocument();
                // With no resolver, references to external resources inside the settings file are
                // not fetched while it loads.
                document.XmlResolver = null;
                document.Load( filenameSettings );
                // DefaultComponent and SubscriptionUrl are optional; SelectSingleNode returns null
                // when an element is absent.
                XmlNode nodeDefaultComponent = document.SelectSingleNode( "SamplesExplorerSettings/DefaultComponent" );
                this.settingsDefaultComponent = nodeDefaultComponent != null ? nodeDefaultComponent.InnerText : null;
                XmlNode nodeSubscriptionUrl = document.SelectSingleNode( "SamplesExplorerSettings/SubscriptionUrl" );
                if ( nodeSubscriptionUrl != null ) {
                    this.settingsSubscriptionUrl = nodeSubscriptionUrl.InnerText;
                }

                // SelectNodes returns every Component element. Each one needs non-empty code, name
                // and purchaseUrl attributes to be kept.
                XmlNodeList nodeListComponents = document.SelectNodes( "SamplesExplorerSettings/Component" );
                if ( nodeListComponents != null ) {
                    foreach ( XmlNode nodeComponent in nodeListComponents ) {
                        XmlNode codeAttribute = nodeComponent.SelectSingleNode( "./@code" );
                        XmlNode nameAttribute = nodeComponent.SelectSingleNode( "./@name" );
                        XmlNode purchaseUrlAttribute = nodeComponent.SelectSingleNode( "./@purchaseUrl" );

                        // An element missing any of the three attributes is skipped, not reported.
                        if ( codeAttribute == null || nameAttribute == null || purchaseUrlAttribute == null ) {
                            continue;
                        }

                        string code = codeAttribute.Value;
                        string name = nameAttribute.Value;
                        string purchaseUrl = purchaseUrlAttribute.Value;

                        // Empty values are skipped too. A second element with a name already added
                        // makes Dictionary.Add throw, which ends construction.
                        if ( !string.IsNullOrEmpty( code ) && !string.IsNullOrEmpty( name ) && !string.IsNullOrEmpty( purchaseUrl ) ) {
                            productCodes.Add( name, code );
                            purchaseUrls.Add( name, purchaseUrl );
                        }
                    }
                }
            }

            this.settingsProductCodes = new ReadOnlyDictionary<string, string>( productCodes );
            this.settingsPurchaseUrls = new ReadOnlyDictionary<string, string>( purchaseUrls );

            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            // Both floating windows are owned by this form, so they stay in front of it and
            // minimize with it. LayoutFloatingWindows positions them.
            this.floatingWindowOptions = new FloatingWindow<Control>( "Options", false, MainForm.OffsetContentOptionsControl );
            this.floatingWindowOptions.Owner = this;
            this.floatingWindowPropertyGrid = new FloatingWindow<PropertyGrid>( "Property Grid", true, MainForm.OffsetContentPropertyGrid );
            this.floatingWindowPropertyGrid.Owner = this;

            // The property grid is created once and reused. Each sample selection only changes its
            // SelectedObject.
            PropertyGrid propertyGrid = new PropertyGrid {
                MinimumSize = new Size( 256, 320 )
            };
            this.floatingWindowPropertyGrid.SetControl( propertyGrid );

            // BeginUpdate and EndUpdate bracket the whole scan so the combo box repaints once.
            this.comboBoxComponent.BeginUpdate();

            foreach ( string pathFile in Directory.GetFiles( Path.GetDirectoryName( Application.ExecutablePath ), MainForm.AssemblySearchPattern ) ) {
                string pathNormalizedFile = IOUtils.NormalizePath( pathFile, caseSensitive: false, usePlaceholder: false );
                // The path is compared against upper-case text, so only files ending in .EXE or
                // .DLL after normalization are loaded.
                if ( !( pathNormalizedFile.EndsWith( ".EXE" ) || pathNormalizedFile.EndsWith( ".DLL" ) ) ) {
                    continue;
                }
                // The shared samples library also matches the search pattern. It is skipped
                // because it holds the base types, not samples.
                if ( pathNormalizedFile.Contains( "COMPONENTOWL.SAMPLES.DLL" ) ) {
                    continue;
                }

                // componentName stays null unless the assembly has a SamplesForm subclass. If
                // there are several, the last one found wins.
                string componentName = null;
                List<SampleItem> sampleItems = new List<SampleItem>();

                // Every type in the assembly is checked. A type can count as a form, as a sample,
                // or as neither.
                foreach ( Type type in Assembly.LoadFrom( pathNormalizedFile ).GetTypes() ) {
                    if ( type.IsSubclassOf( typeof (SamplesForm ) ) ) {
                        object[] attributes = type.GetCustomAttributes( typeof (SamplesFormAttribute ), false );
                        // A form or sample type without exactly one matching attribute throws
                        // ApplicationException, which aborts the constructor and with it the
                        // application start.
                        if ( attributes.Length != 1 ) {
                            throw new ApplicationException(
                                string.Format( "'{0} is not decorated by a 'SamplesFormAttribute'.", type.FullName ) );
                        }
                        componentName = ( ( SamplesFormAttribute )attributes[ 0 ] ).ComponentName;
                    }

                    if ( type.IsSubclassOf( typeof (SampleControl ) ) ) {
                        object[] attributes = type.GetCustomAttributes( typeof (SampleControlAttribute ), false );
                        if ( attributes.Length != 1 ) {
                            throw new ApplicationException(
                                string.Format( "'{0} is not decorated by a 'SampleControlAttribute'.", type.FullName ) );
                        }
                        SampleControlAttribute sampleAttribute = ( SampleControlAttribute )attributes[ 0 ];
                        // The sample's name, group, hint and option flags come from its attribute.
                        // The control type is kept so the sample control can be produced from it
                        // later.
                        sampleItems.Add( new SampleItem( sampleAttribute.Name, sampleAttribute.Group, sampleAttribute.Hint, sampleAttribute.Options, type ) );
                    }
                }

                // An assembly is listed only when it names a component and has at least one
                // sample. For example, a DLL with two sample controls but no SamplesForm is
                // ignored.
                if ( componentName != null && sampleItems.Count != 0 ) {
                    this.comboBoxComponent.Items.Add( new ComponentItem( componentName, sampleItems ) );
                }
            }

            this.comboBoxComponent.EndUpdate();

            // Images are decoded from embedded resources. The killer image is not shown directly
            // and is later assigned to NotSupported items.
            this.imageKiller = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImageKiller ) );
            this.pictureBoxPurchase.Image = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImagePurchase ) );
            this.buttonViewSourceCSharp.Image = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImageCSharp ) );
            this.buttonViewSourceVB.Image = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImageVb ) );
            buttonOptions.Image = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImageOptions ) );
            this.buttonPropertyGrid.Image = Image.FromStream( thisAssembly.GetManifestResourceStream( MainForm.PathImagePropertyGrid ) );

            // Image auto-sizing is off. SelectedIndexChanged then fixes the sub-item image size to
            // 16.
            this.thumbnailBrowserSamples.LayoutItemsDetails.AutoSizeImages = false;
            // The browser loads its items through this provider, reporting progress via ItemLoaded
            // and completion via LoadingFinished.
            this.thumbnailBrowserSamples.LoadingProviders = new[] { new SamplesLoadingProvider( this.thumbnailBrowserSamples ) };

            // When the preferred default font differs from the framework default, only its family
            // is pushed down the control tree; sizes and styles stay as designed.
            Font font = FontProvider.CreateDefaultFont();
            if ( !Equals( font, Control.DefaultFont ) ) {
                this.SetFont( this.Controls, font );
            }

            // Sets the initial window title and clears the status text, since no sample is
            // selected yet.
            this.UpdateTexts();
        }

        protected override void OnShown( EventArgs e ) {
            base.OnShown( e );
            // Index 0 is the fallback when no default component is configured or none matches.
            int indexComponent = 0;

            if ( !string.IsNullOrEmpty( this.settingsDefaultComponent ) ) {
                for ( int i = 0; i < this.comboBoxComponent.Items.Count; i++ ) {
                    // Names are matched ordinally, so case must match exactly. For example, a
                    // setting of "listview" does not match a component named "ListView".
                    if ( ( ( ComponentItem )this.comboBoxComponent.Items[ i ] ).ComponentName.Equals( this.settingsDefaultComponent, StringComparison.Ordinal ) ) {
                        indexComponent = i;
                        break;
                    }
                }
            }

            // The combo box starts at -1, so this assignment raises SelectedIndexChanged, which
            // fills the browser and starts loading.
            this.comboBoxComponent.SelectedIndex = indexComponent;
            this.LayoutFloatingWindows( true );
        }

        protected override void OnLocationChanged( EventArgs e ) {
            // A move only repositions the floating windows; resize is false, so their sizes are
            // kept.
            this.LayoutFloatingWindows( false );
        }

        protected override void OnResize( EventArgs eventArgs ) {
            base.OnResize( eventArgs );
            // During InitializeComponent, setting ClientSize already lands here while the floating
            // windows are still null, which the null checks in LayoutFloatingWindows cover.
            this.LayoutFloatingWindows( true );
        }

        protected override void OnClosed( EventArgs e ) {
            base.OnClosed( e );
            // The flag is set before StopLoading so that any LoadingFinished raised from here on
            // returns early.
            this.isFormClosing = true;
            this.thumbnailBrowserSamples.StopLoading();

            // Every sample control that exists gets OnHidden, not just the one on screen.
            foreach ( ComponentItem item in this.comboBoxComponent.Items ) {
                foreach ( SampleItem sample in item.Samples ) {
                    ISampleControl sampleControl = sample.SampleControl;
                    if ( sampleControl != null ) {
                        sampleControl.OnHidden();
                    }
                }
            }
        }

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( this.components != null ) ) {
                // The shown sample control is detached from labelMain first. The loop then
                // disposes it together with the other sample controls, which are not in the
                // components container.
                this.labelMain.Controls.Clear();
                foreach ( ComponentItem item in this.comboBoxComponent.Items ) {
                    foreach ( SampleItem sample in item.Samples ) {
                        ISampleControl sampleControl = sample.SampleControl;
                        if ( sampleControl != null ) {
                            ( ( Control )sampleControl ).Dispose();
                        }
                    }
                }
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// UseShellExecute lets a URL, a mailto link or a folder path open in its registered
        /// handler.
        /// </summary>
        private static void ShellExecute( string path ) {
            ProcessStartInfo processStartInfo = new ProcessStartInfo( path );
            processStartInfo.UseShellExecute = true;
            Process.Start( processStartInfo );
        }

        private bool SubmitEmail( string email ) {
            return this.SubmitEmail( email, true );
        }

        /// <summary>
        /// The first attempt sets Proxy to null so the request goes out with no proxy. If it fails
        /// with a WebException, a single retry keeps the request's default proxy.
        /// </summary>
        private bool SubmitEmail( string email, bool isFirstTry ) {
            try {
                StringBuilder requestBuilder = new StringBuilder();
                // The e-mail is URL-escaped because the body is sent as form-urlencoded data.
                requestBuilder.AppendFormat( "subscription[email]={0}", Uri.EscapeDataString( email ) );
                requestBuilder.Append( "&subscription[subscription_location_code]=launcher" );
                // Assumes the current component has a product code.
                // ComboBoxComponentSelectedIndexChanged enables the Submit button only when it has
                // one.
                requestBuilder.AppendFormat( "&subscription[product_code]={0}", this.settingsProductCodes[ this.CurrentComponentItem.ComponentName ] );

                // ContentLength must match the byte count written to the request stream, so it is
                // taken from this array.
                byte[] postData = Encoding.ASCII.GetBytes( requestBuilder.ToString() );

                WebRequest request = WebRequest.Create( this.settingsSubscriptionUrl );
                if ( isFirstTry ) {
                    request.Proxy = null;
                }
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = postData.Length;

                // The streams and the response are closed even when a step fails, so no connection is left open.
                using ( Stream requestStream = request.GetRequestStream() ) {
                    requestStream.Write( postData, 0, postData.Length );
                }

                using ( WebResponse response = request.GetResponse() ) {
                    Stream responseStream = response.GetResponseStream();
                    using ( StreamReader responseStreamReader = new StreamReader( responseStream ) ) {
                        string responseText = responseStreamReader.ReadToEnd();
                        // Success means the response body is exactly "OK". Any other text returns
                        // false without a retry.
                        return responseText.Equals( "OK", StringComparison.Ordinal );
                    }
                }
            } catch ( WebException ) {
                // Only WebException triggers the retry. Other exceptions propagate to the click
                // handler.
                if ( isFirstTry ) {
                    return this.SubmitEmail( email, false );
                }
                return false;
            }
        }

        private void PanelHeaderPaint( object sender, PaintEventArgs e ) {
            // Draws a one-pixel separator along the header's bottom edge; with a height of 40 it
            // is drawn at y = 39.
            e.Graphics.DrawLine( SystemPens.ControlDarkDark, 0, this.panelHeader.ClientSize.Height - 1, this.panelHeader.ClientSize.Width - 1,
                this.panelHeader.ClientSize.Height - 1 );
        }

        private void PictureBoxPurchaseClick( object sender, EventArgs e ) {
            this.PurchaseLinkClicked();
        }

        private void ComboBoxComponentSelectedIndexChanged( object sender, EventArgs e ) {
            ComponentItem componentItem = this.CurrentComponentItem;

            // Samples are bucketed by group name. For example, groups "Basic", "", "Basic" give
            // two buckets: "Basic" with two items and "" with one.
            Dictionary<string, List<SampleItem>> samples = new Dictionary<string, List<SampleItem>>();
            foreach ( SampleItem sampleItem in componentItem.Samples ) {
                List<SampleItem> list;
                if ( !samples.TryGetValue( sampleItem.Group, out list ) ) {
                    list = new List<SampleItem>();
                    samples.Add( sampleItem.Group, list );
                }
                list.Add( sampleItem );
            }

            // Loading is stopped before the items are cleared, so the provider is not working on
            // items that are being removed.
            this.thumbnailBrowserSamples.StopLoading();
            this.thumbnailBrowserSamples.BeginUpdate();
            this.thumbnailBrowserSamples.Items.Clear();
            // The previous component's groups go too, or their empty headers stay and reselecting adds them again.
            this.thumbnailBrowserSamples.Groups.Clear();
            // The sub-item image size is set again after clearing, so every component's list uses
            // 16-pixel images.
            this.thumbnailBrowserSamples.LayoutItemsDetails.SubItemImageSizes = new[] { new BetterListViewImageSize( 16 ) };

            foreach ( KeyValuePair<string, List<SampleItem>> pair in samples ) {
                string group = pair.Key;
                List<SampleItem> sampleItems = pair.Value;

                BetterListViewItemCollection items = new BetterListViewItemCollection();
                foreach ( SampleItem sampleItem in sampleItems ) {
                    items.Add( new BetterThumbnailBrowserItem {
                        Image = ( sampleItem.Options & SampleOptions.NotSupported ) == SampleOptions.NotSupported ? this.imageKiller : null,
                        Tag = sampleItem,
                        Text = sampleItem.Name
                    } );
                }

                // Samples with an empty group name are added ungrouped. ShowDefaultGroupHeader is
                // false, so they appear without a header.
                if ( group.Length != 0 ) {
                    BetterListViewGroup betterListViewGroup = new BetterListViewGroup( group );
                    betterListViewGroup.Items.AddRange( items );
                    this.thumbnailBrowserSamples.Groups.Add( betterListViewGroup );
                } else {
                    this.thumbnailBrowserSamples.Items.AddRange( items );
                }
            }

            // Sorting happens inside BeginUpdate and EndUpdate, so the list repaints once in its
            // sorted order.
            this.thumbnailBrowserSamples.Sort();

            this.thumbnailBrowserSamples.EndUpdate();

            // The subscription box works only for components with a product code, because
            // SubmitEmail needs that code.
            if ( this.settingsProductCodes.ContainsKey( componentItem.ComponentName ) ) {
                this.textBoxEmail.Enabled = true;
                this.buttonSubmit.Enabled = true;
            } else {
                this.textBoxEmail.Enabled = false;
                this.buttonSubmit.Enabled = false;
            }

            if ( this.settingsProductCodes.ContainsKey( componentItem.ComponentName ) ) {
                // A license file named after the product code in the common application data
                // vendor folder marks the component as licensed and hides the purchase link.
                // Components without a code always show it.
                string pathFileLicense = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) +
                                          Path.DirectorySeparatorChar + "Component Owl" + Path.DirectorySeparatorChar + "license-" +
                                          this.settingsProductCodes[ componentItem.ComponentName ] + ".dat";

                if ( File.Exists( pathFileLicense ) ) {
                    this.linkLabelPurchase.Visible = false;
                    this.pictureBoxPurchase.Visible = false;
                } else {
                    this.linkLabelPurchase.Visible = true;
                    this.pictureBoxPurchase.Visible = true;
                }
            } else {
                this.linkLabelPurchase.Visible = true;
                this.pictureBoxPurchase.Visible = true;
            }

            // The purchase link is clickable only when a URL is configured, because
            // PurchaseLinkClicked indexes that dictionary directly.
            if ( this.settingsPurchaseUrls.ContainsKey( componentItem.ComponentName ) ) {
                this.linkLabelPurchase.Enabled = true;
                this.pictureBoxPurchase.Enabled = true;
            } else {
                this.linkLabelPurchase.Enabled = false;
                this.pictureBoxPurchase.Enabled = false;
            }

            // The whole form stays disabled while samples load.
            // ThumbnailBrowserSamplesLoadingFinished enables it again.
            this.Enabled = false;
            this.thumbnailBrowserSamples.StartLoading();
        }

        private void ThumbnailBrowserSamplesItemLoaded( object sender, ItemLoadedEventArgs eventArgs ) {
            // ItemOrder is zero-based. The first of 5 items reads "1 of 5" and sets the bar to 1
            // out of 5.
            this.toolStripStatusLabel.Text = string.Format( "Loading samples ({0} of {1}) ...", eventArgs.ItemOrder + 1, eventArgs.ItemCount );
            this.toolStripProgressBar.Maximum = eventArgs.ItemCount;
            this.toolStripProgressBar.Value = eventArgs.ItemOrder + 1;
            this.toolStripProgressBar.Visible = true;
            // Invalidate followed by Update repaints right away rather than waiting for the
            // message loop to reach the paint.
            this.Invalidate();
            this.Update();
        }

        private void ThumbnailBrowserSamplesLoadingFinished( object sender, LoadingFinishedEventArgs eventArgs ) {
            if ( this.isFormClosing ) {
                return;
            }

            this.Enabled = true;
            this.toolStripStatusLabel.Text = string.Empty;
            this.toolStripProgressBar.Visible = false;
            this.Invalidate();
            this.Update();

            // Items holds every sample, those of the named groups too (a group's items join Items
            // when the group is added), so a default sample is found in whichever group it is.
            foreach ( BetterListViewItem item in this.thumbnailBrowserSamples.Items ) {
                SampleItem sampleItem = ( SampleItem )item.Tag;

                // The first item flagged Default is selected. If no sample has the flag, nothing
                // is selected and labelMain keeps its prompt text.
                bool isDefaultSample = ( sampleItem.Options & SampleOptions.Default ) == SampleOptions.Default;
                if ( !isDefaultSample ) {
                    continue;
                }

                // Setting the selection raises SelectedItemsChanged, which puts that sample's
                // control on screen.
                this.thumbnailBrowserSamples.SelectedItems.Set( new[] { item } );
                break;
            }

            this.thumbnailBrowserSamples.Focus();
        }

        private void ThumbnailBrowserSamplesSelectedItemsChanged( object sender, BetterListViewSelectedItemsChangedEventArgs eventArgs ) {
            try {
                this.SuspendLayout();

                // labelMain hosts at most one sample control. The old one is told it is hidden
                // before it is removed.
                if ( this.labelMain.Controls.Count != 0 ) {
                    ( ( ISampleControl )this.labelMain.Controls[ 0 ] ).OnHidden();
                    this.labelMain.Controls.Clear();
                }

                // An empty new selection gives null, and the else branch below then disables the
                // source and property-grid buttons.
                var sampleItem =
                    eventArgs.SelectedItemsNew.Count != 0
                        ? ( SampleItem )eventArgs.SelectedItemsNew[ 0 ].Tag
                        : null;

                if ( sampleItem != null ) {
                    // Each source button is enabled only when the folder for that language exists
                    // on disk.
                    this.buttonViewSourceCSharp.Enabled = this.GetSamplesPath( MainForm.LanguageNameCSharp ) != null;
                    this.buttonViewSourceVB.Enabled = this.GetSamplesPath( MainForm.LanguageNameVisualBasic ) != null;

                    ISampleControl sampleControl = sampleItem.SampleControl;

                    Control sampleUserControl = ( Control )sampleControl;
                    // The sample control is docked to fill labelMain and covers its prompt text.
                    // It is told it is displayed only after it is parented.
                    sampleUserControl.Dock = DockStyle.Fill;
                    sampleUserControl.Parent = this.labelMain;
                    sampleControl.OnDisplayed();

                    // A sample without an options control empties the options window and disables
                    // its button.
                    if ( sampleControl.OptionsControl != null ) {
                        this.floatingWindowOptions.SetControl( sampleControl.OptionsControl );
                        this.buttonOptions.Enabled = true;
                    } else {
                        this.floatingWindowOptions.SetControl( null );
                        this.buttonOptions.Enabled = false;
                    }

                    // The property grid shows the component the sample exposes, not the sample
                    // control itself.
                    this.floatingWindowPropertyGrid.Control.SelectedObject = sampleControl.Component;
                    this.buttonPropertyGrid.Enabled = true;
                } else {
                    this.buttonViewSourceCSharp.Enabled = false;
                    this.buttonViewSourceVB.Enabled = false;
                    this.floatingWindowOptions.SetControl( null );
                    this.floatingWindowPropertyGrid.Control.SelectedObject = null;
                    this.buttonPropertyGrid.Enabled = false;
                }

                // The title and status hint follow the new selection. The floating windows are
                // then laid out again without resizing.
                this.UpdateTexts();
                this.LayoutFloatingWindows( false );
            } finally {
                this.ResumeLayout();
            }
        }

        private void ButtonOptionsClick( object sender, EventArgs e ) {
            // Toggles the options window; its position is refreshed without resizing.
            this.floatingWindowOptions.Visible = !this.floatingWindowOptions.Visible;
            this.LayoutFloatingWindows( false );
        }

        private void ButtonPropertyGridClick( object sender, EventArgs e ) {
            this.floatingWindowPropertyGrid.Visible = !this.floatingWindowPropertyGrid.Visible;
            // Visibility is passed as the resize flag, so the property grid is sized only when it
            // is being shown.
            this.LayoutFloatingWindows( this.floatingWindowPropertyGrid.Visible );
        }

        private void ButtonViewSourceCSharpClick( object sender, EventArgs e ) {
            this.ViewSource( MainForm.LanguageNameCSharp );
        }

        private void ButtonViewSourceVBClick( object sender, EventArgs e ) {
            this.ViewSource( MainForm.LanguageNameVisualBasic );
        }

        private void LinkLabelEmailOnLinkClicked( object sender, LinkLabelLinkClickedEventArgs eventArgs ) {
            // The mail subject names the current component. It is URL-escaped because it becomes
            // part of a mailto link.
            ShellExecute( "mailto:support@welvifen.com?Subject=" +
                          Uri.EscapeDataString( string.Format( "{0} Samples Explorer Contact", this.CurrentComponentItem.ComponentName ) ) );
        }

        private void LinkLabelPurchaseLinkClicked( object sender, LinkLabelLinkClickedEventArgs e ) {
            this.PurchaseLinkClicked();
        }

        private void ButtonSubmitOnClick( object sender, EventArgs eventArgs ) {
            string email = this.textBoxEmail.Text;

            if ( Guard.IsEmailAddress( email ) ) {
                // The wait cursor covers the blocking web request and is reset before each message
                // box, so the dialog shows a normal cursor.
                this.Cursor = Cursors.WaitCursor;
                if ( this.SubmitEmail( email ) ) {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show( "You will receive a message from us shortly. Thanks!", "Better ListView", MessageBoxButtons.OK,
                        MessageBoxIcon.Information );
                } else {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show( "Unable to submit. Please check your firewall and try again.", "Better ListView", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation );
                }
            } else {
                MessageBox.Show( "Please enter a valid email address.", "Better ListView", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                // After an invalid address the text is selected and focused so the user can retype
                // it at once.
                this.textBoxEmail.SelectAll();
                this.textBoxEmail.Focus();
            }
        }

        private void PanelLogoClick( object sender, EventArgs e ) {
            ShellExecute( MainForm.UrlComponentOwl );
        }

        private void PictureBoxLogoOnClick( object sender, EventArgs eventArgs ) {
            ShellExecute( MainForm.UrlComponentOwl );
        }

        private void SetFont( ICollection controls, Font font ) {
            foreach ( Control control in controls ) {
                // A new font is built for each control from the given family and that control's
                // own size and style, then the call recurses into child controls.
                control.Font = new Font( font.FontFamily, control.Font.Size, control.Font.Style );
                if ( control.Controls.Count != 0 ) {
                    this.SetFont( control.Controls, font );
                }
            }
        }

        private void UpdateTexts() {
            StringBuilder title = new StringBuilder();

            // With a selection, the title becomes the sample name, a dash, then the fixed
            // application name, and the status bar shows the sample's hint.
            if ( this.thumbnailBrowserSamples.SelectedItems.Count != 0 ) {
                SampleItem sampleItem = ( SampleItem )this.thumbnailBrowserSamples.SelectedItems[ 0 ].Tag;

                title.AppendFormat( "{0} - ", sampleItem.Name );
                this.toolStripStatusLabel.Text = sampleItem.Hint;
            } else {
                this.toolStripStatusLabel.Text = string.Empty;
            }

            title.AppendFormat( "ComponentOwl Samples Explorer" );

            this.Text = title.ToString();
        }

        private void LayoutFloatingWindows( bool resize ) {
            // When the property grid is visible it is placed against the form, and the options
            // window is placed against the grid. Otherwise the options window is placed against
            // the form.
            if ( this.floatingWindowPropertyGrid != null && this.floatingWindowPropertyGrid.Visible ) {
                this.floatingWindowPropertyGrid.Relocate( this, resize );

                if ( this.floatingWindowOptions.Visible ) {
                    this.floatingWindowOptions.Relocate( this.floatingWindowPropertyGrid, false );
                }
            } else if ( this.floatingWindowOptions != null && this.floatingWindowOptions.Visible ) {
                this.floatingWindowOptions.Relocate( this, false );
            }
        }

        private void PurchaseLinkClicked() {
            // Only reachable while the link is enabled, which requires a purchase URL for the
            // current component.
            ShellExecute( this.settingsPurchaseUrls[ this.CurrentComponentItem.ComponentName ] );
        }

        private void ViewSource( string languageName ) {
            // Adding a separator and "." to the folder path makes the shell open that folder
            // itself. The source buttons are enabled only when GetSamplesPath found it.
            ShellExecute( this.GetSamplesPath( languageName ) + Path.DirectorySeparatorChar + '.' );
        }

        private string GetSamplesPath( string languageName ) {
            // The samples root comes from the current user's registry key for the component;
            // without the key or the SamplesPath value no source path is offered.
            // The key is closed once read, since this runs on every sample selection.
            string pathSamples;
            using ( RegistryKey keyComponentRoot = Registry.CurrentUser.OpenSubKey( string.Format( @"SOFTWARE\Component Owl\{0}\", this.CurrentComponentItem.ComponentName ) ) ) {
                pathSamples = keyComponentRoot != null ? ( string )keyComponentRoot.GetValue( "SamplesPath" ) : null;
            }

            if ( pathSamples != null ) {
                // All "Control" text is removed from the type name. For example, a BasicControl
                // sample in C# maps to root\C#\Samples\Basic.
                pathSamples = Path.Combine( pathSamples, string.Format( "{0}\\Samples\\{1}", languageName, this.CurrentSampleItem.SampleControlType.Name.Replace( "Control", "" ) ) );
            }

            // A path that was built but does not exist on disk also gives null, which disables the
            // matching source button.
            if ( pathSamples == null || !Directory.Exists( pathSamples ) ) {
                return null;
            }

            return pathSamples;
        }

        /// <summary>
        /// Designer-style setup that creates every control, sets its layout and wires its event
        /// handlers. Layout and initialization of the containers are suspended until everything is
        /// added, then resumed once at the end.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof (MainForm ) );
            this.linkLabelEmail = new LinkLabel();
            this.buttonSubmit = new Button();
            this.textBoxEmail = new TextBox();
            this.panelButtons = new Panel();
            this.buttonPropertyGrid = new Button();
            this.buttonViewSourceVB = new Button();
            this.buttonOptions = new Button();
            this.buttonViewSourceCSharp = new Button();
            this.toolTip = new ToolTip( this.components );
            this.comboBoxComponent = new ComboBox();
            this.panelHeader = new Panel();
            this.linkLabelPurchase = new LinkLabel();
            this.pictureBoxPurchase = new PictureBox();
            this.labelEmail = new Label();
            this.labelContact = new Label();
            this.statusStrip = new StatusStrip();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.toolStripProgressBar = new ToolStripProgressBar();
            this.labelMain = new Label();
            this.thumbnailBrowserSamples = new BetterThumbnailBrowser.BetterThumbnailBrowser();
            this.panelButtons.SuspendLayout();
            this.panelHeader.SuspendLayout();
            ( ( ISupportInitialize )this.pictureBoxPurchase ).BeginInit();
            this.statusStrip.SuspendLayout();
            ( ( ISupportInitialize )this.thumbnailBrowserSamples ).BeginInit();
            this.SuspendLayout();

            this.linkLabelEmail.Location = new Point( 96, 8 );
            this.linkLabelEmail.Name = "linkLabelEmail";
            this.linkLabelEmail.Size = new Size( 184, 24 );
            this.linkLabelEmail.TabIndex = 1;
            this.linkLabelEmail.TabStop = true;
            this.linkLabelEmail.Text = "support@welvifen.com";
            this.linkLabelEmail.TextAlign = ContentAlignment.MiddleLeft;
            this.linkLabelEmail.LinkClicked += new LinkLabelLinkClickedEventHandler( this.LinkLabelEmailOnLinkClicked );

            this.buttonSubmit.BackColor = SystemColors.Control;
            this.buttonSubmit.FlatStyle = FlatStyle.Flat;
            this.buttonSubmit.Location = new Point( 616, 8 );
            this.buttonSubmit.Name = "buttonSubmit";
            this.buttonSubmit.Size = new Size( 72, 24 );
            this.buttonSubmit.TabIndex = 4;
            this.buttonSubmit.Text = "Submit";
            this.buttonSubmit.UseVisualStyleBackColor = false;
            this.buttonSubmit.Click += new EventHandler( this.ButtonSubmitOnClick );

            this.textBoxEmail.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxEmail.Location = new Point( 480, 8 );
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new Size( 129, 21 );
            this.textBoxEmail.TabIndex = 3;

            this.panelButtons.Controls.Add( this.buttonPropertyGrid );
            this.panelButtons.Controls.Add( this.buttonViewSourceVB );
            this.panelButtons.Controls.Add( this.buttonOptions );
            this.panelButtons.Controls.Add( this.buttonViewSourceCSharp );
            this.panelButtons.Location = new Point( 288, 56 );
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size( 656, 40 );
            this.panelButtons.TabIndex = 3;

            this.buttonPropertyGrid.Location = new Point( 496, 0 );
            this.buttonPropertyGrid.Name = "buttonPropertyGrid";
            this.buttonPropertyGrid.Size = new Size( 144, 40 );
            this.buttonPropertyGrid.TabIndex = 3;
            this.buttonPropertyGrid.Text = "Property Grid";
            this.buttonPropertyGrid.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.toolTip.SetToolTip( this.buttonPropertyGrid, "Show or hide property grid with all properties of the selected component." );
            this.buttonPropertyGrid.UseVisualStyleBackColor = true;
            this.buttonPropertyGrid.Click += new EventHandler( this.ButtonPropertyGridClick );

            this.buttonViewSourceVB.Location = new Point( 176, 0 );
            this.buttonViewSourceVB.Name = "buttonViewSourceVB";
            this.buttonViewSourceVB.Size = new Size( 144, 40 );
            this.buttonViewSourceVB.TabIndex = 1;
            this.buttonViewSourceVB.Text = "Source Code (VB)";
            this.buttonViewSourceVB.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.toolTip.SetToolTip( this.buttonViewSourceVB, "Open folder with Visual Basic source code for this sample in Windows Explorer." );
            this.buttonViewSourceVB.UseVisualStyleBackColor = true;
            this.buttonViewSourceVB.Click += new EventHandler( this.ButtonViewSourceVBClick );

            this.buttonOptions.Location = new Point( 336, 0 );
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.Size = new Size( 144, 40 );
            this.buttonOptions.TabIndex = 2;
            this.buttonOptions.Text = "Options";
            this.buttonOptions.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.toolTip.SetToolTip( this.buttonOptions, "Show or hide additional settings for this sample." );
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonOptions.Click += new EventHandler( this.ButtonOptionsClick );

            this.buttonViewSourceCSharp.Location = new Point( 16, 0 );
            this.buttonViewSourceCSharp.Name = "buttonViewSourceCSharp";
            this.buttonViewSourceCSharp.Size = new Size( 144, 40 );
            this.buttonViewSourceCSharp.TabIndex = 0;
            this.buttonViewSourceCSharp.Text = "Source Code (C#)";
            this.buttonViewSourceCSharp.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.toolTip.SetToolTip( this.buttonViewSourceCSharp, "Open folder with C# source code for this sample in Windows Explorer." );
            this.buttonViewSourceCSharp.UseVisualStyleBackColor = true;
            this.buttonViewSourceCSharp.Click += new EventHandler( this.ButtonViewSourceCSharpClick );

            this.comboBoxComponent.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxComponent.Font = new Font( "Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ( byte )238 );
            this.comboBoxComponent.FormattingEnabled = true;
            this.comboBoxComponent.Location = new Point( 16, 64 );
            this.comboBoxComponent.Name = "comboBoxComponent";
            this.comboBoxComponent.Size = new Size( 256, 32 );
            this.comboBoxComponent.TabIndex = 2;
            this.comboBoxComponent.SelectedIndexChanged += new EventHandler( this.ComboBoxComponentSelectedIndexChanged );

            this.panelHeader.BackColor = SystemColors.Window;
            this.panelHeader.Controls.Add( this.linkLabelPurchase );
            this.panelHeader.Controls.Add( this.pictureBoxPurchase );
            this.panelHeader.Controls.Add( this.labelEmail );
            this.panelHeader.Controls.Add( this.labelContact );
            this.panelHeader.Controls.Add( this.linkLabelEmail );
            this.panelHeader.Controls.Add( this.textBoxEmail );
            this.panelHeader.Controls.Add( this.buttonSubmit );
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Location = new Point( 0, 0 );
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new Size( 960, 40 );
            this.panelHeader.TabIndex = 1;
            this.panelHeader.Paint += new PaintEventHandler( this.PanelHeaderPaint );

            this.linkLabelPurchase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.linkLabelPurchase.Location = new Point( 712, 8 );
            this.linkLabelPurchase.Name = "linkLabelPurchase";
            this.linkLabelPurchase.Size = new Size( 208, 24 );
            this.linkLabelPurchase.TabIndex = 5;
            this.linkLabelPurchase.TabStop = true;
            this.linkLabelPurchase.Text = "Purchase at ComponentOwl.com";
            this.linkLabelPurchase.TextAlign = ContentAlignment.MiddleRight;
            this.linkLabelPurchase.LinkClicked += new LinkLabelLinkClickedEventHandler( this.LinkLabelPurchaseLinkClicked );

            this.pictureBoxPurchase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pictureBoxPurchase.Cursor = Cursors.Hand;
            this.pictureBoxPurchase.Location = new Point( 928, 8 );
            this.pictureBoxPurchase.Name = "pictureBoxPurchase";
            this.pictureBoxPurchase.Size = new Size( 24, 24 );
            this.pictureBoxPurchase.TabIndex = 7;
            this.pictureBoxPurchase.TabStop = false;
            this.pictureBoxPurchase.Click += new EventHandler( this.PictureBoxPurchaseClick );

            this.labelEmail.Location = new Point( 288, 8 );
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new Size( 192, 24 );
            this.labelEmail.TabIndex = 2;
            this.labelEmail.Text = "Let us contact you. Your e-mail:";
            this.labelEmail.TextAlign = ContentAlignment.MiddleLeft;

            this.labelContact.Location = new Point( 8, 8 );
            this.labelContact.Name = "labelContact";
            this.labelContact.Size = new Size( 88, 24 );
            this.labelContact.TabIndex = 0;
            this.labelContact.Text = "Contact us:";
            this.labelContact.TextAlign = ContentAlignment.MiddleLeft;

            this.statusStrip.Items.AddRange( new ToolStripItem[] { this.toolStripStatusLabel, this.toolStripProgressBar } );
            this.statusStrip.Location = new Point( 0, 648 );
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new Size( 960, 22 );
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Text = "statusStrip1";

            this.toolStripStatusLabel.AutoSize = false;
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new Size( 687, 17 );
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;

            this.toolStripProgressBar.Alignment = ToolStripItemAlignment.Right;
            this.toolStripProgressBar.AutoSize = false;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new Size( 256, 16 );

            this.labelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelMain.Location = new Point( 288, 104 );
            this.labelMain.Name = "labelMain";
            this.labelMain.Size = new Size( 656, 528 );
            this.labelMain.TabIndex = 5;
            this.labelMain.Text = "Select sample from the list on the left.";
            this.labelMain.TextAlign = ContentAlignment.MiddleCenter;

            this.thumbnailBrowserSamples.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.thumbnailBrowserSamples.AutoSizeItemsInDetailsView = true;
            this.thumbnailBrowserSamples.ContextMenuStripPlacement = BetterListViewContextMenuPlacement.Default;
            this.thumbnailBrowserSamples.GroupHeaderBehavior = ( BetterListViewGroupHeaderBehavior )13;
            this.thumbnailBrowserSamples.HideSelectionMode = BetterListViewHideSelectionMode.KeepSelection;
            this.thumbnailBrowserSamples.Location = new Point( 16, 104 );
            this.thumbnailBrowserSamples.MultiSelect = false;
            this.thumbnailBrowserSamples.Name = "thumbnailBrowserSamples";
            this.thumbnailBrowserSamples.ShowDefaultGroupHeader = false;
            this.thumbnailBrowserSamples.ShowGroups = true;
            this.thumbnailBrowserSamples.Size = new Size( 256, 528 );
            this.thumbnailBrowserSamples.TabIndex = 4;
            this.thumbnailBrowserSamples.View = BetterListViewView.Details;
            this.thumbnailBrowserSamples.ItemLoaded += new ItemLoadedEventHandler( this.ThumbnailBrowserSamplesItemLoaded );
            this.thumbnailBrowserSamples.LoadingFinished += new LoadingFinishedEventHandler( this.ThumbnailBrowserSamplesLoadingFinished );
            this.thumbnailBrowserSamples.SelectedItemsChanged += new BetterListViewSelectedItemsChangedEventHandler( this.ThumbnailBrowserSamplesSelectedItemsChanged );

            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size( 960, 670 );
            this.Controls.Add( this.labelMain );
            this.Controls.Add( this.statusStrip );
            this.Controls.Add( this.panelHeader );
            this.Controls.Add( this.thumbnailBrowserSamples );
            this.Controls.Add( this.comboBoxComponent );
            this.Controls.Add( this.panelButtons );
            this.Font = new Font( "Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ( byte )238 );
            this.Icon = ( Icon )resources.GetObject( "$this.Icon" );
            this.MinimumSize = new Size( 976, 708 );
            this.Name = "MainForm";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SamplesExplorerForm";
            this.panelButtons.ResumeLayout( false );
            this.panelHeader.ResumeLayout( false );
            this.panelHeader.PerformLayout();
            ( ( ISupportInitialize )this.pictureBoxPurchase ).EndInit();
            this.statusStrip.ResumeLayout( false );
            this.statusStrip.PerformLayout();
            ( ( ISupportInitialize )this.thumbnailBrowserSamples ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
