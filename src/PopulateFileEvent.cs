/*
 * Event data that carries a print object name, print index, file name and a flag for opening a
 * dialog to the handlers of a file-populating event.
 */
using System;

namespace MELRILIX.Print.Printing.Classes
{
    public class PopulateFileEvent : EventArgs
    {
        #region ctor.
        public PopulateFileEvent() { }

        /// <summary>
        /// Sets all four values at once. Only PrintObject can be changed later; the other three are
        /// read-only after construction.
        /// </summary>
        public PopulateFileEvent(string printObject, string printIndex, bool opendialog, string fileName)
        {
            this._printObject = printObject;
            this._printIndex = printIndex;
            this._openDialog = opendialog;
            this._fileName = fileName;
        }
        #endregion

        #region fields.
        string _printObject;
        string _printIndex;
        bool _openDialog;
        string _fileName;
        #endregion

        #region properties.
        public string PrintObject
        {
            get { return _printObject; }
            set { this._printObject = value; }
        }

        public string PrintIndex
        {
            get { return this._printIndex; }
        }

        public bool OpenDialog
        {
            get { return this._openDialog; }
        }

        public string FileName
        {
            get { return this._fileName; }
        }
        #endregion
    }
}
