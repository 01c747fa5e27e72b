/*
 * Describes a logistics company option and validates it, and gives each server-side service a
 * localized name looked up from a key=value text file. A static constructor loads that file once
 * per process into a shared map. The Service_Name and Is_Server setters both recompute CnName from
 * that map. Service_Name also decides through IsTrackingWebsite whether TrackingWebsite must be
 * filled in and must match the URL pattern. ToString, Clone and Compare all read the same settable
 * fields, and CompareTo orders instances by display name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Verification;
using System.IO;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流公司
    /// </summary>
    public class Logistics : VerifyObject<Logistics>, IComparable
    {        
        /// <summary>
        /// Shared by every instance and filled only by the static constructor; maps a service name
        /// to its localized name. It stays empty when the data file is missing, and then CnName is
        /// always null.
        /// </summary>
        static readonly Dictionary<string, string> CnNameMap = new Dictionary<string, string>();

        static Logistics()
        {
            // Relative to the directory returned by AppContext.ExecPath, which Path.Combine
            // prefixes.
            const string path = @"Platforms\Ali\Data\LogisticsWay.txt";
            string fileName = Path.Combine(AppContext.ExecPath, path);
            if (File.Exists(fileName))
            {
                string[] lines = File.ReadAllLines(fileName);
                foreach (string line in lines)
                {
                    if (line == null) continue;
                    // Each line is split at its first '=', so a value may itself contain '='. For
                    // example "A = B=C" gives key "A" and value "B=C".
                    int index = line.IndexOf("=");
                    // Skips lines with no '=' (-1) and lines starting with '=' (0), which would
                    // give an empty key.
                    if (index <= 0) continue;
                    string s = line.Substring(0, index).Trim();
                    string v = line.Substring(index + 1).Trim();
                    if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(v))
                    {
                        continue;
                    }
                    // Indexer assignment, so a key repeated later in the file overwrites the
                    // earlier value instead of throwing.
                    Logistics.CnNameMap[s] = v;
                }
            }
        }

        public int ID { get; set; }
        public string Logistics_Company { get; set; }

        string _displayName;
        [Required(ErrorMessageResourceName = "LogisticsDisplayNameRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string Display_Name 
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged("Display_Name");
                }
            }
        }

        string _serviceName;
        [Required(ErrorMessageResourceName = "LogisticsServiceNameRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string Service_Name 
        {
            get
            {
                return _serviceName;
            }
            set
            {
                // Notifies only on a real change. It also notifies IsTrackingWebsite and
                // TrackingWebsite, whose rules depend on the service name, and then refreshes
                // CnName.
                if (_serviceName != value)
                {
                    _serviceName = value;
                    OnPropertyChanged("Service_Name");
                    OnPropertyChanged("IsTrackingWebsite");
                    OnPropertyChanged("TrackingWebsite");
                    UpdateCnName();
                }
            }
        }
        public int MinProcessDay { get; set; }
        public int MaxProcessDay { get; set; }
        public string TrackingNoRegex { get; set; }
        public string RecommendOrder { get; set; }

        bool _isServer;
        public bool Is_Server 
        {
            get
            {
                return _isServer;
            }
            set
            {
                // No change check and no notification here, but CnName is recomputed on every
                // assignment, so the order in which Is_Server and Service_Name are set does not
                // matter.
                _isServer = value;
                UpdateCnName();
            }
        }

        /// <summary>
        /// CnName gets a map entry only when the instance is server-side, Service_Name is non-empty
        /// and the name is a key in CnNameMap. In every other case it is reset to null.
        /// </summary>
        void UpdateCnName()
        {
            string cnName;
            if (this.Is_Server && !string.IsNullOrEmpty(this.Service_Name) 
                && Logistics.CnNameMap.TryGetValue(this.Service_Name, out cnName))
            {
                this.CnName=cnName;
                return;
            }
            this.CnName = null;
        }

        /// <summary>
        /// RegularExpressionAttribute needs the whole string to match, so only characters U+0000 to
        /// U+00FF pass; any CJK character fails. Null or empty passes.
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "RemarkIsChinese")]
        public string Remark { get; set; }

        /// <summary>
        /// Both rules are keyed on IsTrackingWebsite being true, so the website field is checked
        /// only for "other"-type services.
        /// </summary>
        [RequiredIf("IsTrackingWebsite", true, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "Required")]
        [ValidateIf("IsTrackingWebsite", true, typeof(RegularExpressionAttribute), @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "TrackingWebsiteFormatError")]
        public string TrackingWebsite { get; set; }

        public bool IsTrackingWebsite
        {
            get
            {
                if (string.IsNullOrEmpty(this.Service_Name))
                {
                    return false;
                }

                // True only when the name starts with "other", ignoring case under the current
                // culture. For example "Other" and "OTHER_X" give true, but "MyOther" gives false.
                if (this.Service_Name.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A server-side entry gives "Display(CnName)", or just the display name when no localized
        /// name was found. Any other entry gets the bracketed prefix in front of the display name.
        /// </summary>
        public override string ToString()
        {
            if (this.Is_Server)
            {
                if (string.IsNullOrEmpty(this.CnName))
                {
                    return this.Display_Name;
                }
                return this.Display_Name + "(" + this.CnName + ")";
            }
            return "[自]" + this.Display_Name;
        }

        public string CnName { get; private set; }

        bool _isDefault;
        public bool IsDefault 
        {
            get
            {
                return _isDefault;
            }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    OnPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// CnName is not copied directly; the copied Is_Server and Service_Name setters rebuild it
        /// on the new instance.
        /// </summary>
        public Logistics Clone()
        {
            return new Logistics
            {
                IsDefault = IsDefault,
                Display_Name = Display_Name,
                ID = ID,
                Is_Server = Is_Server, 
                Logistics_Company = Logistics_Company,
                Service_Name = Service_Name,
                MaxProcessDay = MaxProcessDay,
                MinProcessDay = MinProcessDay, 
                RecommendOrder = RecommendOrder,
                Remark = Remark,
                TrackingNoRegex = TrackingNoRegex,
                TrackingWebsite = TrackingWebsite
            };
        }

        /// <summary>
        /// Compares every settable field by value and leaves out the derived CnName. It returns
        /// false for null.
        /// </summary>
        public bool Compare(Logistics val)
        {
            return val != null
                && IsDefault == val.IsDefault
                && Display_Name == val.Display_Name
                && ID == val.ID
                && Is_Server == val.Is_Server
                && Logistics_Company == val.Logistics_Company
                && Service_Name == val.Service_Name
                && MaxProcessDay == val.MaxProcessDay
                && MinProcessDay == val.MinProcessDay
                && RecommendOrder == val.RecommendOrder
                && Remark == val.Remark
                && TrackingNoRegex == val.TrackingNoRegex
                && TrackingWebsite == val.TrackingWebsite;
        }

        /// <summary>
        /// Returns a fresh instance on each call, so callers can change it freely. Its service name
        /// makes IsTrackingWebsite true.
        /// </summary>
        public static Logistics OtherLogistics
        {
            get { return new Logistics {Service_Name = "Other"}; }
        }

        /// <summary>
        /// The argument's name is compared against this one, case-insensitively, so sorting puts
        /// names in descending order.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                // A non-null argument that is not a Logistics throws InvalidCastException here.
                var logistics = (Logistics)obj;
                return string.Compare(logistics.Display_Name, this.Display_Name, true);
            }
            else
            {
                // Against null, an empty or null name counts as equal (0) and any other name sorts
                // after it (1).
                if (string.IsNullOrEmpty(this.Display_Name))
                    return 0;
                return 1;
            }
        }
    }
}
