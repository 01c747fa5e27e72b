/*
 * Shows an advertisement banner whose content comes from an XML document at the Source URI.
 * Setting Source hands the URI to an XmlDataProvider; each DataChanged event resets the banner and
 * reads Title, Url, Img and Enable from a single Data element. It then passes BeginInitAD (image
 * download) and EndInitAD (display) to ThreadProxy with the captured SynchronizationContext.
 * EndInitAD and ReBeginInitAD share _errorInt to limit retries. A left click opens the parsed Url.
 */
using JSON.GTA.Security;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ADControl.xaml 的交互逻辑
    /// </summary>
    public partial class ADControl : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
            typeof(ADControl), new UIPropertyMetadata(null, _onSourceChanged));

        private XmlDataProvider xmlDataProvider;

        private Uri _adUri;

        private Uri _adImage;

        private bool _isEnable;

        private SynchronizationContext _currentSynchronizationContext;

        private int _errorInt;

        public ADControl()
        {
            // Captured at construction and passed to every ThreadProxy call with EndInitAD, which
            // writes image.Source and Visibility.
            this._currentSynchronizationContext = SynchronizationContext.Current;
            this.InitializeComponent();

            this.xmlDataProvider = new XmlDataProvider();
            // Subscribed here so the handler is in place before OnSourceChanged first assigns the
            // provider's Source.
            this.xmlDataProvider.DataChanged += new EventHandler(xmlDataProvider_DataChanged);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (_adUri != null)
            {
                WebUtil.OpenUrl(_adUri);
            }
        }

        private void xmlDataProvider_DataChanged(object sender, EventArgs e)
        {
            // Every data change starts from a hidden, empty banner with a zeroed retry count, so
            // earlier values and failures do not carry over.
            _adUri = null;
            _adImage = null;
            _isEnable = false;
            _errorInt = 0;
            this.ToolTip = null;
            this.image.Source = null;
            this.Visibility = Visibility.Hidden;

            if (this.xmlDataProvider.Document == null)
            {
                return;
            }

            var eleList = this.xmlDataProvider.Document.GetElementsByTagName("Data");
            // Only a document with exactly one Data element that has children is read; otherwise
            // the banner stays hidden.
            if (eleList.Count == 1 && eleList[0].HasChildNodes)
            {
                foreach (XmlNode node in eleList[0].ChildNodes)
                {
                    // Children are read in order, so a later duplicate overrides an earlier one;
                    // Uri.TryCreate sets its out value to null on failure, so a later unparsable
                    // Url or Img clears an earlier valid one.
                    switch (node.Name)
                    {
                        case "Title":
                            if (string.IsNullOrWhiteSpace(node.InnerText))
                            {
                                this.ToolTip = null;
                            }
                            else
                            {
                                this.ToolTip = node.InnerText;
                            }
                            break;
                        case "Url":
                            Uri.TryCreate(node.InnerText, UriKind.Absolute, out _adUri);
                            break;
                        case "Img":
                            Uri.TryCreate(node.InnerText, UriKind.Absolute, out _adImage);
                            break;
                        case "Enable":
                            // Case and surrounding spaces are ignored, so " True " enables the
                            // banner; any other text, such as "yes", disables it.
                            _isEnable = string.IsNullOrWhiteSpace(node.InnerText) ? false : node.InnerText.Trim().ToLower() == "true";
                            break;
                    }
                }

                ThreadProxy.AsyncExecuted(new Func<byte[]>(this.BeginInitAD), _currentSynchronizationContext, new AsyncExecMethodCallback(EndInitAD));
            }
        }

        /// <summary>
        /// Returns null when the banner is disabled or has no image URI, which leaves it hidden
        /// without counting as an error.
        /// </summary>
        byte[] BeginInitAD()
        {
            if (_isEnable && _adImage != null)
            {
                using (WebClient client = new WebClient())
                {
                    return client.DownloadData(_adImage);
                }
            }

            return null;
        }

        void EndInitAD(ThreadProxyCallbackResult result)
        {
            // A failed download is retried through ReBeginInitAD.
            if (result.HasException)
            {
                ReBeginInitAD();
                return;
            }

            var buffer = result.Value as byte[];
            // An empty buffer leaves the banner hidden and is not retried.
            if (buffer != null && buffer.Length > 0)
            {
                using (var ms = new MemoryStream(buffer))
                {
                    try
                    {
                        var bi = new BitmapImage();
                        bi.BeginInit();
                        bi.StreamSource = ms;
                        // OnLoad reads the whole stream during EndInit, so the MemoryStream can be
                        // disposed once this block ends.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.EndInit();
                        bi.Freeze();

                        this.image.Source = bi;
                        this.Visibility = Visibility.Visible;
                    }
                    catch
                    {
                        // An image that fails to decode is counted and retried like a failed
                        // download.
                        ReBeginInitAD();
                    }
                }
            }
        }

        void ReBeginInitAD()
        {
            this._errorInt++;
            // _errorInt goes 1 to 4 on the first four failures, each starting another attempt; the
            // fifth failure stops, so one data change makes at most five attempts.
            if (this._errorInt < 5)
            {
                this.Visibility = Visibility.Hidden;
                ThreadProxy.AsyncExecuted(new Func<byte[]>(this.BeginInitAD), _currentSynchronizationContext, new AsyncExecMethodCallback(EndInitAD));
            }
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void _onSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ADControl)o).OnSourceChanged(e.NewValue as Uri, e.OldValue as Uri);
        }

        private void OnSourceChanged(Uri newValue, Uri oldValue)
        {
            this.xmlDataProvider.Source = newValue;
        }
    }
}
