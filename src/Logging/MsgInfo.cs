/*
 * Holds one log message record: lists of message texts and message sets, plus module, type,
 * referenced level, an optional timestamp and an untyped Data payload. IsValid checks Module and,
 * when the context allows hierarchy checks, each message set; message texts are not validated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Util;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Logging
{
    public class MsgInfo : CpiPersistence, IMsgInfo
    {
        #region Private Members

        /// <summary>
        /// Both lists are created at declaration, so every constructor starts with empty lists.
        /// Duplicates and null entries are not rejected.
        /// </summary>
        List<IMsgTxt> _msgTxt = new List<IMsgTxt>();
        List<IMsgSet> _msgSet = new List<IMsgSet>();

        #endregion

        #region Public Methods

        /// <summary>
        /// The initializer argument is not read, so the object starts with the same empty state as
        /// the parameterless constructor.
        /// </summary>
        public MsgInfo(IInitializer initializer)
        {

        }

        public MsgInfo()
            : base()
        {

        }

        /// <summary>
        /// Remove all MsgTxt
        /// </summary>
        public void ClearMsgTxts()
        {
            _msgTxt.Clear();
        }

        /// <summary>
        /// Add MsgTxt
        /// </summary>
        public void AddMsgTxt(IMsgTxt msgTxt)
        {
            _msgTxt.Add(msgTxt);
        }

        /// <summary>
        /// Remove MsgTxt
        /// </summary>
        public void RemoveMsgTxt(IMsgTxt msgTxt)
        {
            // Removes only the first equal entry, and does nothing when the text is absent.
            _msgTxt.Remove(msgTxt);
        }

        /// <summary>
        /// MsgTxt collection
        /// </summary>
        public IEnumerable<IMsgTxt> MsgTxts
        {
            get
            {
                // The live list is returned, so later adds and removes show through the returned
                // enumerable.
                return _msgTxt;
            }
        }

        /// <summary>
        /// Add MsgSet
        /// </summary>
        public void AddMsgSet(IMsgSet msgSet)
        {
            _msgSet.Add(msgSet);
        }

        /// <summary>
        /// Remove MsgSet
        /// </summary>
        public void RemoveMsgSet(IMsgSet msgSet)
        {
            _msgSet.Remove(msgSet);
        }

        /// <summary>
        /// MsgSet collection
        /// </summary>
        public IEnumerable<IMsgSet> MsgSets
        {
            get
            {
                return _msgSet;
            }
        }

        #endregion

        #region IMsgInfo Members

        public string Module { get; set; }

        public EMsgInfoType Type { get; set; }

        public ILevel RefLevel { get; set; }

        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// The &amp;= operator makes every message set get validated even after an earlier failure.
        /// Message texts are never checked.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {
            bool isValid = true;

            isValid &= CpiValidator.ValidateProperty(this, "Module", Module, 50, false, context);

            if (context.CanCheckHierachy)
            {
                foreach (var item in MsgSets)
                {
                    isValid &= item.IsValid(context);
                }
            }

            return isValid;
        }

        #endregion

        #region ICpiPersistenceData Members

        public object Data { get; set; }

        #endregion

    }
}
