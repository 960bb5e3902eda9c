/*
 * A single-line RichTextBox subclass that highlights template tokens, inserts them from a context
 * menu and draws its border with the Windows visual style for edit boxes. Every text change runs
 * TextChangedEx, which can first reduce the text to its regex matches and then restyles all
 * matches bold green. The context menu is built in InitializeComponent; its insertion items write
 * tokens straight into the selection, and the editing items are handled by name in
 * ContextMenuStripClickEx. WndProc sends WM_NCCALCSIZE to WmNccalcsize, which shrinks the client
 * area and stores the border thickness in borderRect. WmNcpaint then uses borderRect to paint only
 * that border band.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace LJRichTextBox
{
    /// <summary>
    /// 带变量高亮和主题边框的RichTextBox
    /// 关于子类化RichTextBox的具体内容可以参考文档：
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb773885.aspx#see_also
    /// </summary>
    public class LJRichTextBox : System.Windows.Forms.RichTextBox
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        Font FontSelect, FontUnSelect;
        /// <summary>
        /// Per-side border thickness (left, top, right, bottom), not a rectangle in coordinates.
        /// WmNccalcsize writes it and WmNcpaint reads it. Until WmNccalcsize succeeds it is all
        /// zeros, so the area excluded from painting covers the whole window.
        /// </summary>
        private NativeMethods.RECT borderRect;
        /// <summary>
        /// 是否自动高亮
        /// </summary>
        [Browsable(true)]
        [Description("是否自动高亮")]
        public bool AutoHighLight { get; set; }
        /// <summary>
        /// 自动高亮正则文本
        /// </summary>
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        Localizable(true)]
        [DefaultValue(@"\{\-var\.[^\r\n\-\}]+?\-\}|\{\-Page\.[^\r\n\-\}]+?\-\}")]
        [Description("自动高亮的正则表达式")]
        public string AutoHighLightText { get; set; }

        /// <summary>
        /// 是否正则验证
        /// </summary>
        [Browsable(true)]
        [Description("是否正则验证")]
        public bool RegexValidate { get; set; }

        /// <summary>
        /// 正则验证文本
        /// </summary>
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        Localizable(true)]
        [Description("正则验证规则")]
        public string RegexValidateText { get; set; }

        /// <summary>
        /// 获得或设置控件的边框颜色
        /// </summary>
        #region 外观相关
        [Category("外观"), Description("获得或设置控件的边框颜色"), DefaultValue(typeof(Color), "#CCC")]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Invalidate(); }
        }
        private Color _BorderColor = Color.DarkGray;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public LJRichTextBox()
        {
            InitializeComponent();
            // Both fonts are taken from Font here and again in OnFontChanged whenever Font changes.
            FontUnSelect = this.Font;
            FontSelect = new Font(Font, FontStyle.Bold);

            TextChanged += new EventHandler(TextChangedEx);
            KeyDown += new KeyEventHandler(LJRichTextBox_KeyDown);
            // This must come after InitializeComponent, because ContextMenuStrip is only assigned
            // at the end of that method.
            ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStripClickEx);

            Multiline = false;
            Size = new Size(280, 21);
            AutoHighLight = true;
            DetectUrls = false;//关闭自动识别网址
        }

        /// <summary>
        /// 控件字体改变后事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Assigning FontUnSelect and FontSelect again keeps the highlight fonts in step with
            // Font. Without it, TextChangedEx would restyle text with fonts taken from the old
            // Font.
            FontUnSelect = this.Font;
            FontSelect = new Font(Font, FontStyle.Bold);
        }

        /// <summary>
        /// 控件文本改变后事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextChangedEx(object sender, EventArgs e)
        {
            // Restyling moves the selection, so the caret position is saved here and put back
            // after each pass.
            int saveStart = SelectionStart;
            if (RegexValidate && RegexValidateText != null)
            {
                // The text is replaced by the concatenation of all matches, in order. For example,
                // with RegexValidateText "\d", the text "a1b2" becomes "12".
                Match m = Regex.Match(Text, RegexValidateText);
                string newString = string.Empty;
                while (m.Success)
                {
                    newString += m.Value;
                    m = m.NextMatch();
                }
                this.Text = newString;
                this.Select(saveStart, 0);
            }

            if (AutoHighLight)
            {
                // AutoHighLightText starts out null, so this fallback is normally what runs.
                // Beyond the DefaultValue pattern it also matches {-Sys.…-} tokens and [计算:…]
                // tags. It is written back into the property and persists.
                if (string.IsNullOrEmpty(AutoHighLightText))
                {
                    AutoHighLightText = @"\{\-var\.[^\r\n\-\}]+?\-\}|\{\-Page\.[^\r\n\-\}]+?\-\}|\{\-Sys\.[^\r\n\-\}]+?\-\}|\[计算\:[^\r\n]+?\]";
                }
                // An invalid pattern makes Regex.Match throw ArgumentException before any styling
                // happens. The empty catch then leaves the previous formatting in place.
                try
                {
                    // RightToLeft makes the matches run from the end of the text back to its
                    // start. Each match is styled on its own, so the order does not change the
                    // result.
                    Match m = Regex.Match(Text, AutoHighLightText, RegexOptions.RightToLeft);
                    // Everything is first reset to the plain font in black. This clears text that
                    // was highlighted before but no longer matches.
                    SelectAll();
                    SelectionFont = FontUnSelect;
                    SelectionColor = Color.Black;
                    while (m.Success)
                    {
                        // Example: in "id={-var.x-}" the match starts at Index 3 with Length 9, so
                        // only those nine characters turn bold green.
                        Select(m.Index, m.Length);
                        SelectionFont = FontSelect;
                        SelectionColor = Color.Green;
                        m = m.NextMatch();
                    }
                    this.Select(saveStart, 0);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 键盘按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LJRichTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.V)
            {
                // SuppressKeyPress stops the control's built-in paste. Only the plain-text
                // clipboard format is pasted, so the source formatting is not carried in.
                e.SuppressKeyPress = true;
                this.Paste(DataFormats.GetFormat(DataFormats.Text));
            }
        }

        /// <summary>
        /// 菜单项点击后事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuStripClickEx(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem item = e.ClickedItem;

            // Items are matched by their Name values as set in InitializeComponent. Any other item
            // does nothing here; the token insertion items use their own Click handlers.
            switch (item.Name)
            {
                case "menuItemUndo":
                    this.Undo();
                    break;
                case "menuItemCut":
                    this.Cut();
                    break;
                case "menuItemCopy":
                    this.Copy();
                    break;
                case "menuItemPaste":
                    this.Paste(DataFormats.GetFormat(DataFormats.Text));
                    break;
                case "menuItemDel":
                    // Replacing the selection with an empty string deletes it without touching the
                    // clipboard.
                    this.SelectedText = "";
                    break;
                case "menuItemSelectAll":
                    this.SelectAll();
                    break;
            }
        }

        /// <summary>
        /// 插入文本
        /// </summary>
        /// <param name="str"></param>
        public void InsertText(string str)
        {
            // This replaces the current selection, or inserts at the caret when nothing is
            // selected. TextChanged follows, so auto-highlighting applies to the result.
            this.SelectedText = str;
        }

        /// <summary>
        /// 插入彩色文本
        /// </summary>
        public void InsertText(string str, Color color)
        {
            // The start is saved before the insertion because SelectedText moves the caret to the
            // end of the inserted text.
            int saveStart = SelectionStart;
            int highLightLen = str.Length;
            this.SelectedText = str;
            // Example: with the caret at 5 and str "{-x-}" (5 characters), this selects 5..10 to
            // colour it. The colour and bold font are applied after the insertion's TextChanged
            // pass has already restyled the text.
            this.Select(saveStart, highLightLen);
            SelectionColor = color;
            SelectionFont = FontSelect;
            // The caret is left at 10 in black with the normal font, so text typed next does not
            // take on the highlight colour.
            this.Select(saveStart + highLightLen, 0);
            SelectionColor = Color.Black;
            SelectionFont = Font;
        }

        /// <summary>
        /// Builds the context menu with item Names that ContextMenuStripClickEx switches on, then
        /// sets it as ContextMenuStrip. The constructor relies on that when it subscribes to
        /// ItemClicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LJRichTextBox));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemWBVar = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageUrl = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageReferer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageTitle = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageHtml = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageCookie = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageUserAgent = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSysVar = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemTS10 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemTS13 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAppPath = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDesktopPath = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemTag = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDel = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemWBVar,
            this.menuItemSysVar,
            this.menuItemTag,
            this.toolStripSeparator1,
            this.menuItemUndo,
            this.menuItemSelectAll,
            this.toolStripSeparator2,
            this.menuItemCut,
            this.menuItemCopy,
            this.menuItemPaste,
            this.menuItemDel});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(188, 224);
            // 
            // menuItemWBVar
            // 
            this.menuItemWBVar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemPageUrl,
            this.menuItemPageReferer,
            this.menuItemPageTitle,
            this.menuItemPageHtml,
            this.menuItemPageCookie,
            this.menuItemPageUserAgent});
            this.menuItemWBVar.Image = ((System.Drawing.Image)(resources.GetObject("menuItemWBVar.Image")));
            this.menuItemWBVar.Name = "menuItemWBVar";
            this.menuItemWBVar.Size = new System.Drawing.Size(187, 26);
            this.menuItemWBVar.Text = "插入浏览器变量";
            // 
            // menuItemPageUrl
            // 
            this.menuItemPageUrl.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageUrl.Image")));
            this.menuItemPageUrl.Name = "menuItemPageUrl";
            this.menuItemPageUrl.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageUrl.Text = "当前页地址 {-Page.Url-}";
            this.menuItemPageUrl.Click += new System.EventHandler(this.menuItemPageUrl_Click);
            // 
            // menuItemPageReferer
            // 
            this.menuItemPageReferer.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageReferer.Image")));
            this.menuItemPageReferer.Name = "menuItemPageReferer";
            this.menuItemPageReferer.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageReferer.Text = "当前页来源 {-Page.Referer-}";
            this.menuItemPageReferer.Click += new System.EventHandler(this.menuItemPageReferer_Click);
            // 
            // menuItemPageTitle
            // 
            this.menuItemPageTitle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageTitle.Image")));
            this.menuItemPageTitle.Name = "menuItemPageTitle";
            this.menuItemPageTitle.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageTitle.Text = "当前页标题 {-Page.Title-}";
            this.menuItemPageTitle.Click += new System.EventHandler(this.menuItemPageTitle_Click);
            // 
            // menuItemPageHtml
            // 
            this.menuItemPageHtml.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageHtml.Image")));
            this.menuItemPageHtml.Name = "menuItemPageHtml";
            this.menuItemPageHtml.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageHtml.Text = "当前页Html {-Page.Html-}";
            this.menuItemPageHtml.Click += new System.EventHandler(this.menuItemPageHtml_Click);
            // 
            // menuItemPageCookie
            // 
            this.menuItemPageCookie.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageCookie.Image")));
            this.menuItemPageCookie.Name = "menuItemPageCookie";
            this.menuItemPageCookie.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageCookie.Text = "当前页Cookie {-Page.Cookie-}";
            this.menuItemPageCookie.Click += new System.EventHandler(this.menuItemPageCookie_Click);
            // 
            // menuItemPageUserAgent
            // 
            this.menuItemPageUserAgent.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageUserAgent.Image")));
            this.menuItemPageUserAgent.Name = "menuItemPageUserAgent";
            this.menuItemPageUserAgent.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageUserAgent.Text = "当前页UserAgent {-Page.UserAgent-}";
            this.menuItemPageUserAgent.Click += new System.EventHandler(this.menuItemPageUserAgent_Click);
            // 
            // menuItemSysVar
            // 
            this.menuItemSysVar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemTS10,
            this.menuItemTS13,
            this.toolStripSeparator3,
            this.menuItemAppPath,
            this.menuItemDesktopPath});
            this.menuItemSysVar.Image = ((System.Drawing.Image)(resources.GetObject("menuItemSysVar.Image")));
            this.menuItemSysVar.Name = "menuItemSysVar";
            this.menuItemSysVar.Size = new System.Drawing.Size(187, 26);
            this.menuItemSysVar.Text = "插入系统变量";
            // 
            // menuItemTS10
            // 
            this.menuItemTS10.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTS10.Image")));
            this.menuItemTS10.Name = "menuItemTS10";
            this.menuItemTS10.Size = new System.Drawing.Size(291, 26);
            this.menuItemTS10.Text = "10位时间戳 {-Sys.TS10-}";
            this.menuItemTS10.Click += new System.EventHandler(this.menuItemTS10_Click);
            // 
            // menuItemTS13
            // 
            this.menuItemTS13.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTS13.Image")));
            this.menuItemTS13.Name = "menuItemTS13";
            this.menuItemTS13.Size = new System.Drawing.Size(291, 26);
            this.menuItemTS13.Text = "13位时间戳 {-Sys.TS13-}";
            this.menuItemTS13.Click += new System.EventHandler(this.menuItemTS13_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(288, 6);
            // 
            // menuItemAppPath
            // 
            this.menuItemAppPath.Image = ((System.Drawing.Image)(resources.GetObject("menuItemAppPath.Image")));
            this.menuItemAppPath.Name = "menuItemAppPath";
            this.menuItemAppPath.Size = new System.Drawing.Size(291, 26);
            this.menuItemAppPath.Text = "软件目录 {-Sys.AppPath-}";
            this.menuItemAppPath.Click += new System.EventHandler(this.menuItemAppPath_Click);
            // 
            // menuItemDesktopPath
            // 
            this.menuItemDesktopPath.Image = ((System.Drawing.Image)(resources.GetObject("menuItemDesktopPath.Image")));
            this.menuItemDesktopPath.Name = "menuItemDesktopPath";
            this.menuItemDesktopPath.Size = new System.Drawing.Size(291, 26);
            this.menuItemDesktopPath.Text = "桌面路径 {-Sys.DesktopPath-}";
            this.menuItemDesktopPath.Click += new System.EventHandler(this.menuItemDesktopPath_Click);
            // 
            // menuItemTag
            // 
            this.menuItemTag.Name = "menuItemTag";
            this.menuItemTag.Text = "插入标签 [计算:公式]";
            this.menuItemTag.Click += new System.EventHandler(this.menuItemTag_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(184, 6);
            // 
            // menuItemUndo
            // 
            this.menuItemUndo.Name = "menuItemUndo";
            this.menuItemUndo.Size = new System.Drawing.Size(187, 26);
            this.menuItemUndo.Text = "撤消(&U)";
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Name = "menuItemSelectAll";
            this.menuItemSelectAll.Size = new System.Drawing.Size(187, 26);
            this.menuItemSelectAll.Text = "全选(&A)";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(184, 6);
            // 
            // menuItemCut
            // 
            this.menuItemCut.Name = "menuItemCut";
            this.menuItemCut.Size = new System.Drawing.Size(187, 26);
            this.menuItemCut.Text = "剪切(&X)";
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Name = "menuItemCopy";
            this.menuItemCopy.Size = new System.Drawing.Size(187, 26);
            this.menuItemCopy.Text = "复制(&C)";
            // 
            // menuItemPaste
            // 
            this.menuItemPaste.Name = "menuItemPaste";
            this.menuItemPaste.Size = new System.Drawing.Size(187, 26);
            this.menuItemPaste.Text = "粘贴(&P)";
            // 
            // menuItemDel
            // 
            this.menuItemDel.Name = "menuItemDel";
            this.menuItemDel.Size = new System.Drawing.Size(187, 26);
            this.menuItemDel.Text = "删除(&D)";
            // 
            // LJRichTextBox
            // 
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Owns contextMenuStrip1, which is created with this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem menuItemCut;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem menuItemTag;
        private System.Windows.Forms.ToolStripMenuItem menuItemUndo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuItemPaste;
        private System.Windows.Forms.ToolStripMenuItem menuItemDel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem menuItemSelectAll;
        private System.Windows.Forms.ToolStripMenuItem menuItemWBVar;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageUrl;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageReferer;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageTitle;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageHtml;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageCookie;
        private System.Windows.Forms.ToolStripMenuItem menuItemPageUserAgent;
        private System.Windows.Forms.ToolStripMenuItem menuItemSysVar;
        private System.Windows.Forms.ToolStripMenuItem menuItemTS10;
        private System.Windows.Forms.ToolStripMenuItem menuItemTS13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem menuItemAppPath;
        private System.Windows.Forms.ToolStripMenuItem menuItemDesktopPath;

        #region 系统菜单插入
        /// <summary>
        /// Each handler from here to the end of the region replaces the selection with a fixed
        /// token. The fallback highlight pattern matches each of these token forms, so with
        /// AutoHighLight on they turn bold green.
        /// </summary>
        private void menuItemPageUrl_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Url-}";
        }

        private void menuItemPageReferer_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Referer-}";
        }

        private void menuItemPageTitle_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Title-}";
        }

        private void menuItemPageHtml_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Html-}";
        }

        private void menuItemPageCookie_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Cookie-}";
        }

        private void menuItemPageUserAgent_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.UserAgent-}";
        }

        private void menuItemTS10_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.TS10-}";
        }

        private void menuItemTS13_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.TS13-}";
        }

        private void menuItemAppPath_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.AppPath-}";
        }

        private void menuItemDesktopPath_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.DesktopPath-}";
        }

        private void menuItemTag_Click(object sender, EventArgs e)
        {
            // The inserted text matches the \[计算\:[^\r\n]+?\] part of the fallback pattern.
            this.SelectedText = "[计算:公式]";
        }
        #endregion

        /// <summary>
        /// 重写WndProc方法，以实现RichTextBox绘制Border的处理
        /// 对消息进行分派
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Only three messages are handled here, and every other message goes to the base
            // control. WM_THEMECHANGED is not passed on: UpdateStyles reapplies CreateParams, so
            // the client-edge removal is checked again under the new theme.
            switch (m.Msg)
            {
                // 非工作区绘图消息
                case NativeMethods.WM_NCPAINT:
                    WmNcpaint(ref m);
                    break;
                // 计算非工作区大小消息
                case NativeMethods.WM_NCCALCSIZE:
                    WmNccalcsize(ref m);
                    break;
                // 设置主题状态变化
                case NativeMethods.WM_THEMECHANGED:
                    UpdateStyles();
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }

        }

        #region 重画控件的边框
        // 在计算非工作区大小的时候把边框区去掉
        private void WmNccalcsize(ref Message m)
        {
            // 让消息先被后续的组件进行处理
            base.WndProc(ref m);

            // 判断visual style的状态，如果没有启用，则不需要进行处理
            if (!RenderWithVisualStyles())
                return;

            // Win32 sets the layout of LParam by WParam. A zero WParam means LParam points to a
            // single RECT. A nonzero WParam means it points to NCCALCSIZE_PARAMS, whose first
            // rectangle is the proposed window rectangle.
            NativeMethods.NCCALCSIZE_PARAMS NCCSParam = new NativeMethods.NCCALCSIZE_PARAMS();
            NativeMethods.RECT WndRect;

            if (m.WParam == IntPtr.Zero)
            {
                // 获得原来的尺寸 (包含边框区域)
                WndRect = (NativeMethods.RECT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.RECT));
            }
            else
            {
                // 获得原来的尺寸 (包含边框区域)
                NCCSParam = (NativeMethods.NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.NCCALCSIZE_PARAMS));
                WndRect = NCCSParam.rgrc0;
            }

            // 内容区域尺寸
            NativeMethods.RECT ContentRect;

            // 获得设备上下文
            IntPtr hDC = NativeMethods.GetWindowDC(this.Handle);

            // 获得被绘制的目标的visual style
            IntPtr hTheme = NativeMethods.OpenThemeData(this.Handle, "EDIT");

            // A return of 0 (S_OK) means the themed content rectangle was computed. On any other
            // return, the message keeps the result the base control produced.
            if (NativeMethods.GetThemeBackgroundContentRect(hTheme, hDC, NativeMethods.EP_EDITTEXT, NativeMethods.ETS_NORMAL, ref WndRect, out ContentRect) == 0)
            {
                ContentRect.Inflate(-1, -1);

                // 原来的内容区域和经过 visual style计算后的区域的大小差就是边框区域
                borderRect = new NativeMethods.RECT(
                    ContentRect.Left - WndRect.Left,
                    ContentRect.Top - WndRect.Top,
                    WndRect.Right - ContentRect.Right,
                    WndRect.Bottom - ContentRect.Bottom);

                // 根据不同的消息WParam的参数
                // 返回新的非工作区的大小
                if (m.WParam == IntPtr.Zero)
                {
                    // Writing the content rectangle back makes Windows size the client area to it,
                    // leaving the border band as non-client area.
                    Marshal.StructureToPtr(ContentRect, m.LParam, false);
                }
                else
                {
                    NCCSParam.rgrc0 = ContentRect;
                    Marshal.StructureToPtr(NCCSParam, m.LParam, false);
                }
                // WVR_REDRAW asks Windows to redraw the whole window after this size change.
                m.Result = new IntPtr((uint)NativeMethods.WVRFlags.WVR_REDRAW);
            }

            // The theme handle and window DC are released whether or not the theme call succeeded.
            NativeMethods.CloseThemeData(hTheme);
            NativeMethods.ReleaseDC(this.Handle, hDC);
        }

        // 绘制边框区域
        private void WmNcpaint(ref Message m)
        {
            // 让消息先被后续的组件进行处理
            base.WndProc(ref m);

            // 判断visual style的状态，如果没有启用，则不需要进行处理
            if (!RenderWithVisualStyles())
            {
                return;
            }
            // 绘制的目标
            int partId = NativeMethods.EP_EDITTEXT;
            
            // 根据控件的当前状态 (启用，只读...)
            // 来选择恰当的状态常量
            int stateId = Enabled ? (ReadOnly ? NativeMethods.ETS_READONLY : NativeMethods.ETS_NORMAL) : NativeMethods.ETS_DISABLED;

            // 获得整个窗口的大小
            NativeMethods.RECT WndRect;
            NativeMethods.GetWindowRect(this.Handle, out WndRect);
            // Turns screen coordinates into window-relative ones with origin 0,0. For example,
            // screen (100,200)-(380,221) becomes (0,0)-(280,21).
            WndRect.Right -= WndRect.Left;
            WndRect.Bottom -= WndRect.Top;
            WndRect.Top = WndRect.Left = 0;

            // 窗口的DC
            IntPtr hDC = NativeMethods.GetWindowDC(this.Handle);

            // 考虑到透明效果，最好是只画非工作区的区域，所以，这里将工作区排除掉
            NativeMethods.RECT ContentRect = WndRect;
            // The content rectangle is rebuilt from the stored border thickness, and then left out
            // of the clip. This way only the border band is painted and the client area is left as
            // it is.
            ContentRect.Left += borderRect.Left;
            ContentRect.Top += borderRect.Top;
            ContentRect.Right -= borderRect.Right;
            ContentRect.Bottom -= borderRect.Bottom;
            NativeMethods.ExcludeClipRect(hDC, ContentRect.Left, ContentRect.Top, ContentRect.Right, ContentRect.Bottom);

            // 这里如果是透明状态，那么父窗口（如果有背景图）的背景会被显示出来
            IntPtr hTheme = NativeMethods.OpenThemeData(this.Handle, "EDIT");
            // A nonzero return means the themed border has transparent parts. The parent's
            // background is drawn first so it shows through them. This check always uses
            // ETS_NORMAL, whatever stateId is.
            if (NativeMethods.IsThemeBackgroundPartiallyTransparent(hTheme, NativeMethods.EP_EDITTEXT, NativeMethods.ETS_NORMAL) != 0)
            {
                NativeMethods.DrawThemeParentBackground(this.Handle, hDC, ref WndRect);
            }

            // 绘制出非工作区的边框
            NativeMethods.DrawThemeBackground(hTheme, hDC, partId, stateId, ref WndRect,
                IntPtr.Zero);

            NativeMethods.CloseThemeData(hTheme);
            NativeMethods.ReleaseDC(this.Handle, hDC);

            // Zero tells Windows the non-client paint was handled.
            m.Result = IntPtr.Zero;
        }

        /// <summary>
        /// 判断当前系统下，是否启动了visual style。
        /// </summary>
        /// <returns>已启用 visual style, 返回 true, 否则 false</returns>
        private bool VisualStylesEnabled()
        {
            // 获得Application的Type
            Type appType = typeof(Application);

            // 查找是否提供RenderWithVisualStyles属性
            PropertyInfo visualStylesEnabled = appType.GetProperty("RenderWithVisualStyles");

            // 判断RenderWithVisualStyle是否存在
            if (visualStylesEnabled == null)
            {
                // 没有该属性时，通过p/invoke判断
                // 获得系统的版本信息
                OperatingSystem os = Environment.OSVersion;
                // 判断是否是XP以上系统
                if ((os.Platform == PlatformID.Win32NT) &&
                     ((os.Version.Major == 5 && os.Version.Minor >= 1) ||
                      (os.Version.Major > 5)))
                {
                    // 首先检查dll的版本
                    NativeMethods.DLLVersionInfo dvi = new NativeMethods.DLLVersionInfo();
                    // cbSize must be set before DllGetVersion is called, so the callee knows the
                    // size of the structure.
                    dvi.cbSize = Marshal.SizeOf(typeof(NativeMethods.DLLVersionInfo));
                    // 0 (S_OK) means the version was read. The result then also requires a major
                    // version above 5 and theming to be active for both the system and the
                    // application.
                    if (NativeMethods.DllGetVersion(ref dvi) == 0)
                    {
                        return dvi.dwMajorVersion > 5 &&
                            NativeMethods.IsThemeActive() &&
                            NativeMethods.IsAppThemed();
                    }
                }
                // Every fallback path that cannot confirm theming returns false, so the default
                // border is kept.
                return false;
            }

            // 读取RenderWithVisualStyles的值
            return (bool)visualStylesEnabled.GetValue(null, null);
        }

        /// <summary>
        /// 判断当前系统是否已启用 visual styles, 如果已启用，则返回 true, 否则返回 false
        /// </summary>
        /// <returns>true 已启用 visual style, 否则 false</returns>
        private bool RenderWithVisualStyles()
        {
            // Custom border handling applies only with BorderStyle.Fixed3D and visual styles on.
            // WmNccalcsize, WmNcpaint and CreateParams all consult this.
            return (BorderStyle == BorderStyle.Fixed3D) && VisualStylesEnabled();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;

                // 排除掉winform中自带的边框
                if (RenderWithVisualStyles() && ((cp.ExStyle & NativeMethods.WS_EX_CLIENTEDGE) == NativeMethods.WS_EX_CLIENTEDGE))
                    cp.ExStyle ^= NativeMethods.WS_EX_CLIENTEDGE;
                return cp;
            }
        }

        #endregion
    }
}
