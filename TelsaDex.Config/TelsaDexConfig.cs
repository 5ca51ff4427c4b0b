/*
 * Builds the service URLs from the ServerHost app setting, with the isRelease flag choosing the
 * port pair.
 */
namespace TelsaDex.Config
{
    public static class TelsaDexConfig
    {
        /// <summary>
        /// When true, the ports are 17385 and 17386, otherwise 18385 and 18386.
        /// </summary>
        private static readonly bool isRelease = true;

        // The server's host: the .config's ServerHost (this machine, where the stand-in runs).
        private static readonly string host = System.Configuration.ConfigurationManager.AppSettings["ServerHost"];

        //服务器地址
        public static string AsynNotifyUrl
        {
            get
            {
                if (isRelease)
                {
                    return "http://" + host + ":17385";
                }
                else
                {
                    return "http://" + host + ":18385";
                }
            }
        }
        public static string UpgradeServiceUrl
        {
            get
            {
                if (isRelease)
                {
                    return "http://" + host + ":17386";
                }
                else
                {
                    return "http://" + host + ":18386";
                }
            }
        }
    }
}
