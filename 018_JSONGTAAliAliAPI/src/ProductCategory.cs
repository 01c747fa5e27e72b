/*
 * Fetches a shop's product category tree and each category's attribute definitions from a remote
 * API, turning the JSON replies into AliProductCategory and AliCategoryAttribute objects.
 * GetAllCategories asks for the children of category 0. DeepGetChildCategorys then walks down from
 * each of them, sending one request per non-leaf node and storing the result in ChildCategories.
 * GetAttributes downloads a category's attribute JSON, writes the raw text to a file, and passes
 * it to the string overload. That overload builds attributes through GenAttributeFromJToken and
 * GenValueFromJToken, which call each other so that values can carry nested attributes. Request
 * failures that have a description are rethrown as ApiException with the request URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System.IO;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Exceptions;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ali.AliAPI
{
    [Authorize]
    public class ProductCategory : ContextBoundObject, IProductCategoryAPI
    {
        /// <summary>
        /// Requests the direct children of categoryId and builds a new list with ID, Level,
        /// multilingual Names, Isleaf and ParentCategoryId. It returns null when success is false
        /// or aeopPostCategoryList is not an array, so an empty list comes back only when that
        /// array is empty.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public IList<AliProductCategory> GetChildCategorys(long categoryId)
        {
            try
            {
                var response = RequestHelper.CreateGetHttpResponse(CommonData.GetChildProductCategoryUrl(categoryId,CurrentShop));
                 using (response)
                {
                   
                    var responseString = RequestHelper.GetResponseString(response);
                    var responseJObj = JsonConvert.DeserializeObject(responseString) as JObject;

                    // The reply must hold a success value that bool.Parse accepts; if it is
                    // missing or not true/false, an exception is thrown instead of null being
                    // returned.
                    bool success = bool.Parse(responseJObj["success"].ToString());
                    if (success)
                    {
                        var catechilds = responseJObj["aeopPostCategoryList"] as JArray;
                        if (catechilds != null)
                        {
                          IList<AliProductCategory> childs = new List<AliProductCategory>();
                          foreach (var currToken in catechilds)
                          {
                              var childCategory = new AliProductCategory();
                              //赋id值与层级
                              childCategory.ID = Convert.ToInt64(currToken["id"].ToString());
                              childCategory.Level = Convert.ToInt32(currToken["level"].ToString());

                              //处理多语言名称
                              var jnames = currToken["names"] as JObject;
                              // Each property of names maps a language key to the category's name
                              // in that language.
                              var jp = jnames.Children().ToList();
                              foreach (JToken item in jp)
                              {
                                  var jitem = item as JProperty;
                                  var key = jitem.Name;
                                  var value = jitem.Value.ToString();
                                  childCategory.Names.Add(key, value);
                              }
                              //赋是否叶子节点 标识
                              childCategory.Isleaf = bool.Parse(currToken["isleaf"].ToString());
                              // The parent id comes from the argument, not from the JSON, so
                              // top-level categories fetched with 0 get ParentCategoryId 0.
                              childCategory.ParentCategoryId = categoryId;
                              childs.Add(childCategory);
                          }
                          return childs;
                        }
                        return null;
                    }
                    return null;
                }
            }
            catch (RequestWebException rwex)
            {
                // An exception with no description is rethrown unchanged. Otherwise it is wrapped
                // in ApiException, with the URL rebuilt from the same arguments as the request.
                if (string.IsNullOrEmpty(rwex.Description))
                    throw;
                throw new ApiException(rwex.Description, rwex, APIErrorHander.ParseException, CommonData.GetChildProductCategoryUrl(categoryId, CurrentShop));
            }
        }
        /// <summary>
        /// 递归获取子节点
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public IList<AliProductCategory> DeepGetChildCategorys(AliProductCategory category)
        {
            // A leaf returns null at once: no request is sent and its ChildCategories is left as
            // it was.
            if (category.Isleaf)
            {
                return null;
            }
            // The subtree is fetched depth-first, one request per non-leaf node. Example: if A has
            // a non-leaf child B and a leaf child C, and B has only leaf children, requests go out
            // for A and B only, two in total.
            var cc = this.GetChildCategorys(category.ID);
            if (cc == null)
            {
                category.ChildCategories = null;
            }
            else
            {
                // The recursive calls below ignore their return values. Each call fills
                // ChildCategories on its own node, so the whole tree hangs off this array.
                category.ChildCategories = cc.ToArray();
            }
            if (category.ChildCategories != null)
            {
                foreach (AliProductCategory item in category.ChildCategories)
                {
                    this.DeepGetChildCategorys(item);
                }
            }

            return category.ChildCategories;
        }
        /// <summary>
        /// 获取所有类目信息
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public IList<AliProductCategory> GetAllCategories()
        {
            // The children of 0 are the top-level categories.
            var rootCates = this.GetChildCategorys(0);
            if (rootCates != null)
            {
                foreach (var item in rootCates)
                {
                    this.DeepGetChildCategorys(item);
                }
            }
            // The roots come back with their subtrees attached through ChildCategories, or null if
            // the root request returned null.
            return rootCates;
        }
        #region IProductCategoryAPI 成员

        /// <summary>
        /// Every URL builder in this class takes this shop, so it has to be set before any request
        /// method is called.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
        /// <summary>
        /// 根据指定类目获取属性信息,并将调用api得到的json返回值写入文件
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public ProductAttributeCollection GetAttributes(AliProductCategory category)
        {
            try
            {
                var response =RequestHelper.CreateGetHttpResponse(CommonData.GetProductCategoryAttributesUrl(CurrentShop,category.ID));
                using (response)
                {
                   var responseString = RequestHelper.GetResponseString(response);
                   var responseJObj = JsonConvert.DeserializeObject(responseString) as JObject;
                   bool success = bool.Parse(responseJObj["success"].ToString());
                 if (success)
                   {
                       System.IO.File.WriteAllText(category.GetCategoryAttributeFile(CurrentShop), responseString);
                       // The same text is deserialized again inside the overload, and success is
                       // checked a second time there.
                       return GetAttributes(category, responseString);
                   }
                   return null;
                }
            }
            catch (RequestWebException rwex)
            {
                if (string.IsNullOrEmpty(rwex.Description))
                    throw;
                throw new ApiException(rwex.Description, rwex,APIErrorHander.ParseException, CommonData.GetProductCategoryAttributesUrl(CurrentShop, category.ID));
            }
            
        }
        /// <summary>
        /// 用已经得到的json字符串，自动解析并获取属性信息
        /// </summary>
        /// <param name="category"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public ProductAttributeCollection GetAttributes(AliProductCategory category, string json)
        {
            // Needs no request and no CurrentShop. It returns null when success is false. The
            // reply must contain an attributes array, or the loop fails on null.
            var responseJObj = JsonConvert.DeserializeObject(json) as JObject;
            bool success = bool.Parse(responseJObj["success"].ToString());
            if (success)
            {

                var attrs = responseJObj["attributes"] as JArray;
                ProductAttributeCollection attrcol = new ProductAttributeCollection();

                foreach (var attrtoken in attrs)
                {
                    var attr = GenAttributeFromJToken(attrtoken, category, ParentType.Category);
                    
                    // SKU attributes are inserted at index Spec-1. When they arrive in ascending
                    // spec order, they end up first in spec order. Example: a non-SKU attribute,
                    // then SKU spec 1, then SKU spec 2 gives SKU1 at 0, SKU2 at 1 and the non-SKU
                    // attribute at 2.
                    if (attr.SKU)
                    {
                        attrcol.Insert(attr.Spec-1, attr);
                    }
                    else
                    {
                        attrcol.Add(attr);
                    }
                }
                return attrcol;
            }
            return null;
        }

        /// <summary>
        /// The parent is either a category or an AttributeValue, and parentType records which.
        /// skuStyleValue, inputType, units and values are optional. The other keys read here must
        /// be present and parseable.
        /// </summary>
        private AliCategoryAttribute GenAttributeFromJToken(JToken token,object parent,ParentType parentType)
        {
            AliCategoryAttribute r = new AliCategoryAttribute(parent,parentType);
            r.CustomizedName = bool.Parse(token["customizedName"].ToString());
            r.CustomizedPic = bool.Parse(token["customizedPic"].ToString());
            r.Required = bool.Parse(token["required"].ToString());
            r.Id = long.Parse(token["id"].ToString());
            r.AttributeShowTypeValue = token["attributeShowTypeValue"].ToString();
            r.KeyAttribute = bool.Parse(token["keyAttribute"].ToString());
            if (token["skuStyleValue"] != null)
            {
                r.SkuStyleValue = token["skuStyleValue"].ToString();
            }
            if (token["inputType"] != null)
            {
                r.InputType = token["inputType"].ToString();
            }
            //units 单位
            if (token["units"] != null)
            {
                var units = token["units"] as JArray;

                foreach (JObject unit in units)
                {
                    var pu = new AliPropertyUnit(r,Convert.ToDouble(unit["rate"].ToString()), unit["unitName"].ToString());
                    r.Units.Add(pu);
                }
                // Only required attributes get a default unit: the first one in the list.
                if (r.Required && r.Units.Count > 0)
                {
                    r.Units[0].IsSelected = true;
                }
            }
            //names
            {
                // names is required; if it is missing, Children() is called on null.
                var jnames = token["names"] as JObject;
                var jp = jnames.Children().ToList();
                foreach (JToken item in jp)
                {
                    var jitem = item as JProperty;
                    var key = jitem.Name;
                    var value = jitem.Value.ToString();
                    r.Names.Add(key, value);
                }
                
            }

            // The caller uses SKU and Spec to decide where this attribute goes in the collection.
            r.SKU = bool.Parse(token["sku"].ToString());
            r.Spec = Convert.ToInt32(token["spec"].ToString());

            //values
            if (token["values"] != null)
            {
                var tkvalues = token["values"] as JArray;
                var avlist = new List<AttributeValue>();

                foreach (var value in tkvalues)
                {
                    // Each value is built by GenValueFromJToken, which may call back into this
                    // method for nested attributes.
                    avlist.Add(GenValueFromJToken(value, r));
                }
                r.Values = avlist;
            }

            r.Visible = bool.Parse(token["visible"].ToString());
            return r;
        }

        /// <summary>
        /// Builds one AttributeValue. Its own attributes array becomes child attributes with
        /// ParentType.Value, so recursion stops only where those arrays are empty. Every value must
        /// carry an attributes array, even an empty one.
        /// </summary>
        private AttributeValue GenValueFromJToken(JToken token, AliCategoryAttribute attr)
        {
            var av = new AttributeValue(attr);

            // The value id is converted to Int32, while attribute ids above are parsed as long.
            av.Id = Convert.ToInt32(token["id"].ToString());

            //处理多语言名称
            {
                var jnames = token["names"] as JObject;
                var jp = jnames.Children().ToList();
                foreach (JToken item in jp)
                {
                    var jitem = item as JProperty;
                    var key = jitem.Name;
                    var value = jitem.Value.ToString();
                    av.Names.Add(key, value);
                }
            }

            //attributes
            {
                var keyvalues = token["attributes"] as JArray;
                var attrcol = new ProductAttributeCollection();
                foreach (var item in keyvalues)
                {
                    var attr2 = GenAttributeFromJToken(item, av, ParentType.Value);
                    attrcol.Add(attr2);
                }
                av.Attributes = attrcol;
            }
            return av;
        }
       
        #endregion
    }

}
