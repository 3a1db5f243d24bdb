/*
 * Strongly typed access to Properties/Resources.resx: the four images of FormEdit and WProject.
 * The art itself is not part of the source tree, so each one is a blank placeholder image.
 */
namespace WorkPlatform.Properties
{
    using System;

    /// <summary>
    /// 强类型资源类，用于查找本地化的字符串等
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// 返回此类使用的缓存的 ResourceManager 实例
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WorkPlatform.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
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

        internal static global::System.Drawing.Bitmap drop
        {
            get
            {
                object obj = ResourceManager.GetObject("drop", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap pixelicious_1261
        {
            get
            {
                object obj = ResourceManager.GetObject("pixelicious_1261", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap 关闭1
        {
            get
            {
                object obj = ResourceManager.GetObject("关闭1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap 灯泡
        {
            get
            {
                object obj = ResourceManager.GetObject("灯泡", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
