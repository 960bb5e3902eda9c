/*
 * A TextBox that filters keystrokes down to digits, backspace and a decimal point, then checks the
 * whole text on every change. Text that is not an optionally signed decimal, such as pasted
 * letters, is cleared completely.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace LJRichTextBox
{
    /// <summary>
    /// 数字文本框类
    /// </summary>
    public class NumTextBox : TextBox
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NumTextBox()
        {
            InitializeComponent();
            this.KeyPress += new KeyPressEventHandler(NumTextBox_KeyPress);
            this.TextChanged += new EventHandler(NumTextBox_TextChanged);
        }

        /// <summary>
        /// 键盘按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key is rejected unless one of the checks below accepts it. Character 48–57 are
            // the digits and 8 is backspace.
            e.Handled = true;
            if ((e.KeyChar >= 48 && e.KeyChar <= 57) || e.KeyChar == 8)
            {
                e.Handled = false;
            }
            // Character 46 is the decimal point. It is accepted only if the current text with a
            // point appended still parses as a float. For example, "12" becomes "12." and is
            // accepted, while "1.2" would become "1.2." and is rejected.
            if (e.KeyChar == 46)
            {
                if (this.Text.Length <= 0)
                    e.Handled = true;
                else
                {
                    float f;
                    if (float.TryParse(this.Text + e.KeyChar, out f))
                    {
                        e.Handled = false;
                    }
                }
            }
        }

        /// <summary>
        /// 文本改变后的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumTextBox_TextChanged(object sender, EventArgs e)
        {
            // A sign can only arrive through pasted or assigned text, since the key filter rejects
            // it. For example, "12a" becomes "". The empty string matches the pattern, so the
            // TextChanged raised by that assignment leaves it unchanged.
            this.Text = !Regex.IsMatch(this.Text, @"^[-+]?\d*\.?\d*$") ? "" : this.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 加载控件
        //加载控件，该函数由控件的属性自动为控件代码添加。
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NumTextBox
            // 
            this.Name = "NumTextBox";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
