using System.Collections.Generic;
using Newtonsoft.Json;
using QimenCloud.Api;
using QimenCloud.Api.scene6h9hgk3463.Request;
using QimenCloud.Api.scene6h9hgk3463.Response;

namespace QimenCloud.Api.scene6h9hgk3463.Request
{
    /// <summary>
    /// 图片银行：按分组、位置分页列出图片
    /// </summary>
    public class AliexpressPhotobankListimagepaginatioRequest : QimenCloudRequest<AliexpressPhotobankListimagepaginatioResponse>
    {
        /// <summary>
        /// 店铺标识
        /// </summary>
        public string Id { get; set; }

        public AeopImagePaginationRequestDomain AeopImagePaginationRequest_ { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.photobank.listimagepaginatio";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "id", Id },
                { "aeop_image_pagination_request", AeopImagePaginationRequest_ == null ? null : JsonConvert.SerializeObject(AeopImagePaginationRequest_) },
            };
        }

        public class AeopImagePaginationRequestDomain
        {
            [JsonProperty("group_id", NullValueHandling = NullValueHandling.Ignore)]
            public string GroupId { get; set; }

            [JsonProperty("current_page")]
            public int CurrentPage { get; set; }

            /// <summary>
            /// 图片位置（allGroup、temp、subGroup、unGroup）
            /// </summary>
            [JsonProperty("location_type", NullValueHandling = NullValueHandling.Ignore)]
            public string LocationType { get; set; }

            [JsonProperty("page_size")]
            public int PageSize { get; set; }
        }
    }

    /// <summary>
    /// 图片银行：列出一个分组下的子分组（GroupId 为空时列出第一层）
    /// </summary>
    public class AliexpressPhotobankListgroupRequest : QimenCloudRequest<AliexpressPhotobankListgroupResponse>
    {
        public string Id { get; set; }

        public string GroupId { get; set; }

        public override string GetApiName()
        {
            return "aliexpress.photobank.listgroup";
        }

        public override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "id", Id }, { "group_id", GroupId } };
        }
    }
}

namespace QimenCloud.Api.scene6h9hgk3463.Response
{
    public class AliexpressPhotobankListimagepaginatioResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public AeopImagePaginationResultDomain Result { get; set; }

        public class AeopImagePaginationResultDomain
        {
            /// <summary>
            /// 接口的业务错误码（如 1180531 调用太频繁）
            /// </summary>
            [JsonProperty("error_code")]
            public long? ErrorCode { get; set; }

            [JsonProperty("error_message")]
            public string ErrorMessage { get; set; }

            [JsonProperty("total")]
            public long? Total { get; set; }

            [JsonProperty("images")]
            public List<PhotobankImageDomain> Images { get; set; }
        }

        public class PhotobankImageDomain
        {
            [JsonProperty("iid")]
            public long Iid { get; set; }

            [JsonProperty("display_name")]
            public string DisplayName { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }

            [JsonProperty("group_id")]
            public string GroupId { get; set; }

            [JsonProperty("width")]
            public long? Width { get; set; }

            [JsonProperty("height")]
            public long? Height { get; set; }

            [JsonProperty("reference_count")]
            public long? ReferenceCount { get; set; }

            /// <summary>
            /// 文件大小（K）
            /// </summary>
            [JsonProperty("file_size")]
            public long FileSize { get; set; }
        }
    }

    public class AliexpressPhotobankListgroupResponse : QimenCloudResponse
    {
        [JsonProperty("result")]
        public PhotobankGroupListResultDomain Result { get; set; }

        public class PhotobankGroupListResultDomain
        {
            [JsonProperty("photo_bank_image_group_list")]
            public List<PhotobankGroupDomain> PhotoBankImageGroupList { get; set; }
        }

        public class PhotobankGroupDomain
        {
            [JsonProperty("group_id")]
            public string GroupId { get; set; }

            [JsonProperty("group_name")]
            public string GroupName { get; set; }
        }
    }
}

namespace MS.Qm.Sdk
{
    public partial class QimenTools
    {
        /// <summary>
        /// 图片银行的图片（分页）
        /// </summary>
        public AliexpressPhotobankListimagepaginatioResponse PhotobankListimagepaginatio(AliexpressPhotobankListimagepaginatioRequest request)
        {
            return Execute(request);
        }

        /// <summary>
        /// 图片银行的分组
        /// </summary>
        public AliexpressPhotobankListgroupResponse PhotobankListgroup(AliexpressPhotobankListgroupRequest request)
        {
            return Execute(request);
        }
    }
}
