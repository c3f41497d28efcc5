/*
 * Presents one Document for a view: name, path, format and update time are read from and written
 * straight to the wrapped Document, with a change notification on each write. The main constructor
 * builds the Document from path, name and update-time strings and wires the open and delete
 * commands. Opening only raises DocumentPath's notification for bound views to react to. Deleting
 * raises DeleteDocumentEvent for subscribers to handle. Selection also switches TitleColor between
 * White and Black.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NaturalReaderModel;

namespace GALMENIX
{
    public class DocumentViewModel : ViewModelBase
    {
        public DocumentViewModel(string path, string name, string updatetime)
        {
            // The parameterless constructor skips this, leaving Document null, so every property
            // that reads it throws NullReferenceException until Document is assigned.
            _doc = GALMENIX.Document.CreateDocument(path, name, updatetime);
            OpenDocumentCommand = new DelegateCommand(OpenDocument);
            DeleteDocumentCommand = new DelegateCommand(DeleteDocument);
        }

        public DocumentViewModel()
        {
        }

        internal virtual void OpenDocument(object obj)
        {
            // Assigning the path to itself changes nothing but runs the DocumentPath setter, whose
            // notification is what signals the open request. With a null path no notification is
            // raised and opening has no visible effect.
            DocumentPath = Document.Path;
        }

        internal virtual void DeleteDocument(object obj)
        {
            // Subscribers always get IntPtr.Zero in MyEventArgs, so the sender identifies which
            // document is meant.
            OnDeleteDocument(new IntPtr());
        }

        internal virtual void OnDeleteDocument(IntPtr e)
        {
            // The handler is read into a local so an unsubscribe between the check and the call
            // cannot cause a call on null.
            EventHandler<MyEventArgs> handler = DeleteDocumentEvent;
            if (handler != null)
            {
                handler(this, new MyEventArgs(e));
            }
        }

        internal virtual Document _doc { get; set; }
        #region prop
        private string _docContent;
        private string _docPath;
        private bool _bIsSelected = false;
        private string _docType;
        private string _docDate;
        public virtual Document Document
        {
            get
            {
                return _doc;
            }
            set
            {
                // Only the first assignment takes effect. The main constructor already sets _doc,
                // so on those instances later assignments are ignored silently.
                if (_doc == null)
                {
                    _doc = value;
                    this.RaisePropertyChanged("Document");
                }
            }
        }

        public virtual string DocumentName
        {
            get { return Document.Name; }
            set
            {
                Document.Name = value;
                this.RaisePropertyChanged("DocumentName");
            }
        }

        public virtual string DocumentPath
        {
            get { return Document.Path; }
            set
            {
                Document.Path = value;
                // The new value is always stored, but a null path raises no notification, so bound
                // views keep showing the previous one.
                if (Document.Path != null)
                    this.RaisePropertyChanged("DocumentPath");
            }
        }
        public virtual string DocumentType
        {
            get { return Document.Format; }
            set
            {
                Document.Format = value;
                this.RaisePropertyChanged("DocumentType");
            }
        }

        public virtual string DocumentDate
        {
            // UpdateTime must parse with DateTime.Parse under the current culture, or this getter
            // throws FormatException. Only the date part is shown.
            get { return DateTime.Parse(Document.UpdateTime).ToLongDateString(); }
            set
            {
                Document.UpdateTime = value;
                this.RaisePropertyChanged("DocumentDate");
            }
        }

        public virtual string DocumentContent
        {
            get { return _docContent; }
            set
            {
                _docContent = value;
                RaisePropertyChanged("DocumentContent");
            }
        }

        public virtual bool? DocumentSelected
        {
            get
            {
                return _bIsSelected;
            }
            set
            {
                _bIsSelected = value.GetValueOrDefault();
                // Selecting gives White and deselecting gives Black. Assigning null counts as
                // false, so it also gives Black. TitleColor raises its own notification before
                // DocumentSelected does.
                if (_bIsSelected)
                    TitleColor = "White";
                else
                    TitleColor = "Black";
                this.RaisePropertyChanged("DocumentSelected");
            }
        }
        private string _titleColor = "Black";
        public virtual string TitleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                this.RaisePropertyChanged("TitleColor");
            }
        }

        public virtual DelegateCommand OpenDocumentCommand { get; set; }

        public virtual DelegateCommand DeleteDocumentCommand { get; set; }
        #endregion

        #region Event
        public virtual event EventHandler<MyEventArgs> DeleteDocumentEvent;
        #endregion
    }
}
