namespace JSON.GTA.Logistics.Fooing {
    public static class Helper {
        public static readonly string ShippingWayUri = "http://api.fooing.cn/post/server/?action=getProducts";
        public static readonly string AddOrderUri = "http://api.fooing.cn/post/server/?action=addOrder";
        public static readonly string GetTrackNum = "http://api.fooing.cn/post/server/?action=getTrackNum";

        public static string[] GetCusPas() {
            return LogisticsClientHelper.Read(LogisticsCompany.Fooing);
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <returns></returns>
        public static bool ValidationLogin() {
            var cusAndpas = GetCusPas();
            if(cusAndpas != null && cusAndpas.Length == 2
                && !string.IsNullOrWhiteSpace(cusAndpas[0])
                && !string.IsNullOrWhiteSpace(cusAndpas[1]))
                return true;

            return LoginWindow.ShowWindow();
        }
    }
}
