/*
 * Describes one message passed between a sender and a receiver, both BuyerPersonInfo, with its
 * text, optional image file, creation time and type and relation IDs. The source is fixed by the
 * constructor and cannot be changed afterwards, while every other property stays freely settable.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class AliMessageInfo
    {
        public AliMessageInfo(MsgSources msgSources)
        {
            
            this.MessageSource = msgSources;
        }

        public long ID
        {
            get;
            set;
        }

        public bool HaveFile
        {
            get;
            set;
        }

        public string ImageFilePath
        {
            get;
            set;
        }

        public DateTime CreateDateTime
        {
            get;
            set;
        }

        public BuyerPersonInfo ReceiverInfo
        {
            get;
            set;
        }

        public BuyerPersonInfo SenderInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Takes one of the MsgType values: Member, Order or Store.
        /// </summary>
        public MsgType MessageType
        {
            get;
            set;
        }

        public MsgSources MessageSource
        {
            get;
            private set;
        }

        public string Content
        {
            get;
            set;
        }

        public long TypeID
        {
            get;
            set;
        }

        public long RelationID
        {
            get;
            set;
        }
    }
}
