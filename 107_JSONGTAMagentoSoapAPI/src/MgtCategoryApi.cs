/*
 * Fetches the shop's category tree through the Magento SOAP client and copies it into a
 * MgtCategory hierarchy. CurrentShop must be set first, through the constructor or the property.
 * Its SHOP_IDENTITY selects the client, and its SHOP_AccessToken is sent with the request. GetTree
 * converts the root node, and GetChildren then recurses level by level. SOAP failures are
 * translated into the program's own exceptions.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Security.AutoLogin;
namespace JSON.GTA.Magento.SoapAPI
{
    [Authorize]
    public class MgtCategoryApi:ContextBoundObject, IMgtCategoryApi
    {
        public MgtCategoryApi()
        {

        }
        public MgtCategoryApi(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }
        public ONLINE_SHOP CurrentShop { set; get; }

        [AutoLogin("CurrentShop")]
        public MgtCategory GetTree()
        {
            try
            {
                var tree = MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).catalogCategoryTree(CurrentShop.SHOP_AccessToken, null, null);
                var root = new MgtCategory();
                root.CategoryId =tree.category_id;
                root.Children = GetChildren(root,tree.children);
                // The root is marked active without reading the remote value, while child nodes
                // take is_active from the response.
                root.IsActive = true;
                root.Level = tree.level;
                root.Name = tree.name;
                root.Postion = tree.position;
                return root;
            }
            catch (System.EntryPointNotFoundException)
            {
                // A missing native entry point during the call is reported as a
                // RequestWebException.
                throw new RequestWebException();
            }
            catch (System.ServiceModel.FaultException e)
            {
                // A fault whose message begins "Session expired" becomes UnauthorizedException;
                // any other fault is wrapped in ApiException, with the original kept as the inner
                // exception.
                if (e.Message.StartsWith("Session expired")) throw new UnauthorizedException();
                throw new ApiException(e.Message, e);
            }
        }

        /// <summary>
        /// A null children array yields null, not an empty array, so leaf nodes end with Children
        /// == null and callers must check for it.
        /// </summary>
        static MgtCategory[] GetChildren(MgtCategory parent,  IAPI.MagentoService.catalogCategoryEntity[] children)
        {
            if (children != null)
            {
                var result = new MgtCategory[children.Length];
                for (int i = 0; i < children.Length; i++)
                {
                    result[i] = new MgtCategory();
                    result[i].CategoryId = children[i].category_id;
                    // Only is_active equal to 1 counts as active; 0 or any other value gives
                    // false.
                    result[i].IsActive = children[i].is_active == 1;
                    result[i].Children = GetChildren(result[i],children[i].children);
                    result[i].Level = children[i].level;
                    result[i].Name = children[i].name;
                    result[i].Postion = children[i].position;
                }
                return result;
            }
            return null;
        }
    }
}
