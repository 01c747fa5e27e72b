/*
 * Rewrites an image URI by turning its "-small." marker into "-original.".
 */
using System;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Wish.BLL
{
    public static class StringExt
    {
        /// <summary>
        /// 原图
        /// </summary>
        public static string GetOriginalImg(this string uri)
        {
            // Replaces every occurrence and returns the string unchanged when the marker is
            // absent.
            return uri.Replace("-small.", "-original.");
        }
    }
}
