/*
 * A plain data holder for one usage record: its Id and ParentId, the user's name and Id, the
 * TranslateEnum platform, a translation count and a creation time. It has no logic of its own, and
 * every member is a settable auto-property.
 */
using GTA.AliTranslate.Models.Enums;
using System;

namespace JSON.GTA.ControlLibrary
{
    public class TranslationDetails
    {
        /// <summary>Id标识 
        /// </summary>
        public int Id { get; set; }

        /// <summary>上一层id 
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>用户名称 
        /// </summary>
        public string UserName { get; set; }

        /// <summary>用户Id 
        /// </summary>
        public int UserId { get; set; }

        /// <summary>操作平台 
        /// </summary>
        public TranslateEnum VisitMethod { get; set; }

        /// <summary>翻译数量 
        /// </summary>
        public int TranslateCount { get; set; }

        /// <summary>操作时间 
        /// </summary>
        public DateTime CreateTime { get; set; }


    }
}
