namespace PISSystemCheck.Properties
{
    /// <summary>
    /// 強型別資源類別，用於查詢當地語系化字串等。
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// 傳回這個類別使用的快取的 ResourceManager 執行個體。
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("PISSystemCheck.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap _1463573038_f_check_256
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("1463573038_f_check_256"); }
        }

        internal static System.Drawing.Bitmap _1346035487_exit
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("1346035487_exit"); }
        }
    }
}
