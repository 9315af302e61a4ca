namespace RAW_Launcher.Properties
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("RAW_Launcher.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static byte[] Fritz_Quadrata_Cyrillic_Regular
        {
            get
            {
                object obj = ResourceManager.GetObject("Fritz_Quadrata_Cyrillic_Regular", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] TT_NewRodin_B
        {
            get
            {
                object obj = ResourceManager.GetObject("TT_NewRodin_B", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static byte[] IMMORTAL
        {
            get
            {
                object obj = ResourceManager.GetObject("IMMORTAL", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_bg
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_bg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_close_n
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_close_n", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_close_o
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_close_o", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_configbox
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_configbox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_configbox_close_n
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_configbox_close_n", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap launcher_configbox_close_o
        {
            get
            {
                object obj = ResourceManager.GetObject("launcher_configbox_close_o", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
