/*
 * The common face of the input controls in Controls/: ViewEdit builds them from Label.xml, reads
 * and writes them through Key and Value, and asks Check() whether a required field is filled.
 */
using System;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 输入控件接口
    /// </summary>
    public interface IInput
    {
        /// <summary>
        /// 控件对应的键值，即ProjectInfo的属性名
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// 控件的值
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// 控件绑定的字段标签
        /// </summary>
        Label Label { get; set; }

        /// <summary>
        /// 控件信息check
        /// </summary>
        bool Check();

        string Name { get; set; }

        int Left { get; set; }

        int Top { get; set; }

        int Height { get; set; }

        int Width { get; set; }

        Padding Margin { get; set; }

        Padding Padding { get; set; }

        bool ReadOnly { get; set; }

        BorderStyle BorderStyle { get; set; }

        bool Focus();

        event EventHandler Click;

        event EventHandler TextChanged;

        event EventHandler GotFocus;

        event MouseEventHandler MouseDown;

        event MouseEventHandler MouseMove;

        event MouseEventHandler MouseUp;
    }
}
