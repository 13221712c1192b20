using System;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// Headless implementation of ITextControl; members that need a screen or clipboard throw
    /// NotImplementedException, so callers should check IsServerTextControl before using them.
    /// </summary>
    public class PrmServerTextControl : TXTextControl.ServerTextControl, ITextControl
    {
        /// <summary>
        /// Backing field for Tag; it holds whatever the caller stores and is never read by this
        /// class itself.
        /// </summary>
        private Object tag;
    
        /// <summary>
        /// Indicates that only the ServerTextControl has been initialized. There is no UI elements such as clipboard, image toolbar etc.
        /// </summary>
        public bool IsServerTextControl
        {
            get
            {
                // Constant, so callers can branch away from display-only members without catching
                // exceptions.
                return true;
            }
        }

        /// <summary>
        /// Clone method of ServerTextControl
        /// </summary>
        /// <returns>A new instance of ServerTextControl class</returns>
        public ITextControl Clone()
        {
            // Returns an empty control, not a copy: content, tag and loaded format are not carried
            // over.
            return new PrmServerTextControl(); 
        }

        public object Tag
        {
            get
            {
                return this.tag;
            }

            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <value>Not supported by ServerTextControl</value>
        /// <exception cref="System.NotImplementedException">Not supported by ServerTextControl</exception>
        public System.Drawing.Size Size
        {
            get {
                // Size, ViewMode and Visible describe an on-screen window and have no meaning
                // here.
                throw new NotImplementedException();
            }

            set {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <value>Not supported by ServerTextControl</value>
        /// <exception cref="System.NotImplementedException">Not supported by ServerTextControl</exception>
        public TXTextControl.ViewMode ViewMode
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <value>Not supported by ServerTextControl</value>
        /// <exception cref="System.NotImplementedException">Not supported by ServerTextControl</exception>
        public bool Visible
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <exception cref="System.NotImplementedException">Not supported by ServerTextControl</exception>
        public void Paste(TXTextControl.ClipboardFormat format)
        {
            // Pasting needs a clipboard, which a server control does not have.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <exception cref="System.NotImplementedException">Not supported by ServerTextControl</exception>
        public void Paste()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stub method to override from ITextControl interface. Not supported by ServerTextControl.
        /// </summary>
        /// <value>Always false for ServerTextControl</value>
        public bool IsEditMode
        {
            // There is no interactive editing on a server control, so this never reports edit
            // mode.
            get { return false; }
        }

        /// <summary>
        /// Null until a binary load goes through one of the overloads below; loads through other
        /// base overloads leave it unchanged.
        /// </summary>
        public TXTextControl.BinaryStreamType? LoadedStreamType { get; private set; }

        public void Load(byte[] binaryData, TXTextControl.BinaryStreamType binaryStreamType, TXTextControl.LoadSettings loadSettings)
        {
            // Recorded before the base load runs, so if the load throws, the format still reflects
            // this attempt rather than the previous document.
            LoadedStreamType = binaryStreamType;
            base.Load(binaryData, binaryStreamType, loadSettings);
        }

        public void Load(byte[] binaryData, TXTextControl.BinaryStreamType binaryStreamType)
        {
            LoadedStreamType = binaryStreamType;
            base.Load(binaryData, binaryStreamType);
        }
    }
}
