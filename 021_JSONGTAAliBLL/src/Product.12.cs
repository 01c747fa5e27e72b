/*
 * Adds two delegate types to the partial Product class: a private one for a single item of any
 * type, and a public one for currency-error messages.
 */
using System.Web;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// Being private and nested, this delegate type can only be named from within Product.
        /// </summary>
        private delegate void LocalProductInsertOrReplaceForThread1<T>(T item);

        /// <summary>
        /// Handlers also receive the Product instance itself, alongside the message and the
        /// AliProduct concerned.
        /// </summary>
        public delegate bool PublishCurrencyError(string message, AliProduct product, Product productBLL);
    }
}
