/*
 * Keeps a process-wide list of message templates fetched from the member API and filters it by
 * template type. Writes and deletes go to the server first and are then mirrored into the list, so
 * no full reload is needed. RefreshMesTemplateFoType replaces the list wholesale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.BLL
{
    public class MsgTemplateBLL
    {

        /// <summary>
        /// Static, so every instance shares one list; it stays null until the first read or write
        /// loads it.
        /// </summary>
        static List<MemberMsgTemplate> Datas = null;
        static readonly object SyncRoot = new object();

        public MemberMsgTemplate[] GetMesTemplateFoType(MsgTemplateType mType)
        {
            if (Datas == null)
                Datas = new List<MemberMsgTemplate>(ApiClient.GetMemberClient().GetAllMsgTemplates());
            return Datas.Where(i => i.MType == mType).ToArray();
        }

        public MemberMsgTemplate[] RefreshMesTemplateFoType(MsgTemplateType mType)
        {
            Datas = new List<MemberMsgTemplate>(ApiClient.GetMemberClient().GetAllMsgTemplates());
            return Datas.Where(i => i.MType == mType).ToArray();
        }

        public void SetMsgTemplate(MemberMsgTemplate entity)
        {
            lock (SyncRoot)
            {
                if (Datas == null)
                    Datas = new List<MemberMsgTemplate>(ApiClient.GetMemberClient().GetAllMsgTemplates());

                // A positive SeqId is an update. Only if the server reports success is the local
                // copy replaced at the same index; if no local copy exists, the entity is
                // appended.
                if (entity.SeqId > 0)
                {
                    if (ApiClient.GetMemberClient().AddOrUpdateMsgTemplate(entity) > 0)
                    {
                        var datas = Datas.Where(i => i.SeqId == entity.SeqId).FirstOrDefault();
                        //模板存在：编辑；模板不存在：添加
                        if (datas != null && datas.SeqId == entity.SeqId)
                        {
                            int index = Datas.IndexOf(datas);
                            Datas.RemoveAt(index);
                            Datas.Insert(index, entity);
                        }
                        else
                        {
                            Datas.Add(entity);
                        }
                    }
                }
                else
                {
                    // A non-positive SeqId is an insert: the id returned by the server becomes the
                    // entity's SeqId before the entity is added.
                    entity.SeqId = ApiClient.GetMemberClient().AddOrUpdateMsgTemplate(entity);
                    Datas.Add(entity);
                }
            }
        }

        public bool DeleteTemplate(int seqId)
        {
            if (seqId > 0)
            {
                // Returns true only when the server delete succeeds and the template is also found
                // and removed locally.
                if (ApiClient.GetMemberClient().DeleteMsgTemplate(seqId))
                {
                    var cur = Datas.Find(i => i.SeqId == seqId);
                    if (cur != null && cur.SeqId > 0)
                    {
                        Datas.Remove(cur);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
