namespace TelsaDex.Config
{
    public static class TelsaDexConfig
    {
        /// <summary>
        /// Switches both URLs together: release uses one port pair, otherwise the other pair on the
        /// same host.
        /// </summary>
        private static readonly bool isRelease = true;

        //服务器地址
        public static string AsynNotifyUrl
        {
            get
            {
                if (isRelease)
                {
                    return "http://203.0.113.10:17385";
                }
                else
                {
                    return "http://203.0.113.10:18385";
                }
            }
        }
        /// <summary>
        /// Same host as AsynNotifyUrl, with the port one higher in both modes.
        /// </summary>
        public static string UpgradeServiceUrl
        {
            get
            {
                if (isRelease)
                {
                    return "http://203.0.113.10:17386";
                }
                else
                {
                    return "http://203.0.113.10:18386";
                }
            }
        }
    }
}
