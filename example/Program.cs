/*
 * Builds a 320 by 130 form with an LJRichTextBox and a NumTextBox, each under its own label, and
 * runs it as the main window until it is closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// 示例：一个窗体上放置LJRichTextBox和NumTextBox
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms and the clipboard need the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "LJRichTextBox 示例";
            form.ClientSize = new Size(320, 130);

            Label richLabel = new Label();
            richLabel.Text = "变量文本 (LJRichTextBox)";
            richLabel.SetBounds(20, 10, 280, 20);
            // The class has the same name as its namespace, so the type is written out in full.
            LJRichTextBox.LJRichTextBox richTextBox = new LJRichTextBox.LJRichTextBox();
            richTextBox.Location = new Point(20, 30);

            Label numLabel = new Label();
            numLabel.Text = "数字 (NumTextBox)";
            numLabel.SetBounds(20, 65, 280, 20);
            LJRichTextBox.NumTextBox numTextBox = new LJRichTextBox.NumTextBox();
            numTextBox.Location = new Point(20, 85);

            form.Controls.AddRange(new Control[] { richLabel, richTextBox, numLabel, numTextBox });
            // Shows the form and blocks in the message loop until the form closes.
            Application.Run(form);
        }
    }
}
