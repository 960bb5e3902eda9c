/*
 * xUnit tests that host an LJRichTextBox on a shown form. They check placeholder highlighting, the
 * highlight pattern property, regex filtering, the insert and edit menus, Ctrl+V, InsertText, and
 * border handling without visual styles. The helpers read formatting by selecting a range and
 * reading SelectionFont and SelectionColor, so every check also moves the selection.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace LJRichTextBox.Tests
{
    public class LJRichTextBoxTests
    {
        static bool IsHighlighted(LJRichTextBox box, int start, int length)
        {
            box.Select(start, length);
            // Colours are compared by ToArgb, so a named colour matches an unnamed one with the
            // same value.
            return box.SelectionFont.Bold && box.SelectionColor.ToArgb() == Color.Green.ToArgb();
        }

        static bool IsPlain(LJRichTextBox box, int start, int length)
        {
            box.Select(start, length);
            return !box.SelectionFont.Bold && box.SelectionColor.ToArgb() == Color.Black.ToArgb();
        }

        static ToolStripMenuItem MenuItem(LJRichTextBox box, string name)
        {
            // Find searches drop-downs as well, because searchAllChildren is true; indexing [0]
            // throws if no item has that name.
            return (ToolStripMenuItem)box.ContextMenuStrip.Items.Find(name, true)[0];
        }

        // A mouse click on a menu item raises ContextMenuStrip.ItemClicked, which the edit commands listen to.
        static void ClickEditItem(LJRichTextBox box, string name)
        {
            // OnItemClicked is protected and declared on ToolStrip, so the method is looked up on
            // that type.
            Host.Raise(box.ContextMenuStrip, typeof(ToolStrip), "OnItemClicked",
                new ToolStripItemClickedEventArgs(MenuItem(box, name)));
        }

        [Fact]
        public void PlaceholdersAreHighlightedAndLoseItWhenTheyNoLongerMatch()
        {
            LJRichTextBox box = new LJRichTextBox();
            // Disposing the form also disposes the box it holds.
            using (Host.Show(box))
            {
                // Layout: 'a' is at 0, "{-Page.Url-}" fills 1 to 12, 'b' is at 13, and
                // "{-var.name-}" fills 14 to 25.
                box.Text = "a{-Page.Url-}b{-var.name-}";
                Assert.True(IsPlain(box, 0, 1));
                Assert.True(IsHighlighted(box, 1, 12));
                Assert.True(IsPlain(box, 13, 1));
                Assert.True(IsHighlighted(box, 14, 12));

                // Typed over the closing brace, the text takes the placeholder's style until the reset.
                box.Select(25, 1);
                // Index 25 is the closing brace, so the text becomes "{-var.name-x", which no
                // longer matches.
                box.SelectedText = "x";
                Assert.True(IsPlain(box, 14, 12));

                // A Font set by the form after construction is the one the text keeps.
                box.Font = new Font(FontFamily.GenericSansSerif, 20);
                box.Text = "a{-Page.Url-}";
                box.Select(0, 1);
                Assert.Equal(20, box.SelectionFont.Size);
                box.Select(1, 12);
                Assert.Equal(20, box.SelectionFont.Size);
            }
        }

        [Fact]
        public void EmptyPatternIsReplacedByTheDefaultThatCoversSysAndTags()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.AutoHighLightText = "";
                // "{-Sys.TS10-}" fills 0 to 11, a space is at 12, and "[计算:1+2]" fills 13 to 20.
                box.Text = "{-Sys.TS10-} [计算:1+2]";
                Assert.False(string.IsNullOrEmpty(box.AutoHighLightText));
                Assert.True(IsHighlighted(box, 0, 12));
                Assert.True(IsPlain(box, 12, 1));
                Assert.True(IsHighlighted(box, 13, 8));
            }
        }

        [Fact]
        public void InvalidPatternKeepsTheEarlierColouring()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.Text = "{-Page.Url-}";
                // "(" opens a group it never closes, so it is not a valid .NET regex; the edit
                // must still go through.
                box.AutoHighLightText = "(";
                box.AppendText("x");
                Assert.Equal("{-Page.Url-}x", box.Text);
                Assert.True(IsHighlighted(box, 0, 12));
            }
        }

        [Fact]
        public void RegexValidateKeepsOnlyTheMatchesInOrder()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.RegexValidate = true;
                box.RegexValidateText = @"\d";
                // Each digit match is kept in order, so "a1b2" becomes "12".
                box.Text = "a1b2";
                Assert.Equal("12", box.Text);
            }
        }

        [Fact]
        public void InsertMenuReplacesTheSelectionWithItsPlaceholder()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                ToolStripMenuItem pageMenu = MenuItem(box, "menuItemWBVar");
                ToolStripMenuItem sysMenu = MenuItem(box, "menuItemSysVar");
                Assert.Equal("插入浏览器变量", pageMenu.Text);
                Assert.Equal("插入系统变量", sysMenu.Text);
                Assert.NotNull(pageMenu.Image);
                Assert.NotNull(sysMenu.Image);

                // The expected strings follow the order of the items in the two drop-downs. Each
                // click replaces the selected "_" at index 1.
                string[] expected = {
                    "{-Page.Url-}", "{-Page.Referer-}", "{-Page.Title-}", "{-Page.Html-}", "{-Page.Cookie-}",
                    "{-Page.UserAgent-}", "{-Sys.TS10-}", "{-Sys.TS13-}", "{-Sys.AppPath-}", "{-Sys.DesktopPath-}" };
                int i = 0;
                foreach (ToolStripMenuItem menu in new[] { pageMenu, sysMenu })
                {
                    foreach (ToolStripItem item in menu.DropDownItems)
                    {
                        if (item is ToolStripSeparator)
                            continue;
                        Assert.NotNull(item.Image);
                        box.Text = "a_b";
                        box.Select(1, 1);
                        item.PerformClick();
                        Assert.Equal("a" + expected[i++] + "b", box.Text);
                    }
                }
                // The drop-downs must hold exactly ten items that are not separators, one for each
                // expected string.
                Assert.Equal(expected.Length, i);

                box.Text = "";
                MenuItem(box, "menuItemTag").PerformClick();
                Assert.Equal("[计算:公式]", box.Text);
            }
        }

        [Fact]
        public void EditMenuRunsItsCommands()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.Text = "hello";
                // Trace: copying "he" and pasting at 5 gives "hellohe". Cutting index 0 gives
                // "ellohe" with "h" on the clipboard. Deleting 4..5 gives "ello". Delete with an
                // empty selection at the end changes nothing.
                ClickEditItem(box, "menuItemSelectAll");
                Assert.Equal(5, box.SelectionLength);

                box.Select(0, 2);
                ClickEditItem(box, "menuItemCopy");
                box.Select(5, 0);
                ClickEditItem(box, "menuItemPaste");
                Assert.Equal("hellohe", box.Text);

                box.Select(0, 1);
                ClickEditItem(box, "menuItemCut");
                Assert.Equal("ellohe", box.Text);
                Assert.Equal("h", Clipboard.GetText());

                box.Select(4, 2);
                ClickEditItem(box, "menuItemDel");
                Assert.Equal("ello", box.Text);
                box.Select(4, 0);
                ClickEditItem(box, "menuItemDel");
                Assert.Equal("ello", box.Text);
            }
        }

        [Fact]
        public void UndoMenuTakesBackTheLastEdit()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.AutoHighLight = false;
                box.Text = "abc";
                box.Select(3, 0);
                // Undo is expected to take back only the inserted "d".
                box.SelectedText = "d";
                ClickEditItem(box, "menuItemUndo");
                Assert.Equal("abc", box.Text);
            }
        }

        [Fact]
        public void CtrlVPastesPlainTextOnce()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                Clipboard.SetText("{-Page.Url-}");
                KeyEventArgs e = new KeyEventArgs(Keys.Control | Keys.V);
                // SuppressKeyPress must be set, and the text must equal the clipboard text exactly
                // once, with no second native paste.
                Host.Raise(box, typeof(Control), "OnKeyDown", e);
                Assert.True(e.SuppressKeyPress);
                Assert.Equal("{-Page.Url-}", box.Text);
            }
        }

        [Fact]
        public void InsertTextGoesInAtTheCaretAndTheColouredFormIsBold()
        {
            LJRichTextBox box = new LJRichTextBox();
            using (Host.Show(box))
            {
                box.AutoHighLight = false;
                box.Text = "ab";
                box.Select(1, 0);
                // The caret at 1 gives "axb" and leaves the caret at 2. "RED" then goes in at 2,
                // and the caret ends at 2 + 3 = 5.
                box.InsertText("x");
                Assert.Equal("axb", box.Text);

                box.InsertText("RED", Color.Red);
                Assert.Equal("axREDb", box.Text);
                Assert.Equal(5, box.SelectionStart);
                box.Select(2, 3);
                Assert.True(box.SelectionFont.Bold);
                Assert.Equal(Color.Red.ToArgb(), box.SelectionColor.ToArgb());
                // The text inserted earlier without a colour stays not bold.
                box.Select(0, 2);
                Assert.False(box.SelectionFont.Bold);
            }
        }

        [Fact]
        public void WithoutVisualStylesTheBorderIsLeftToTheBaseClass()
        {
            LJRichTextBox box = new LJRichTextBox();
            // The border style is set before the handle exists, so it shows up in CreateParams.
            box.BorderStyle = BorderStyle.Fixed3D;
            using (Host.Show(box))
            {
                Assert.False(Application.RenderWithVisualStyles);
                // CreateParams is protected, so it is read by reflection; 0x200 is
                // WS_EX_CLIENTEDGE.
                CreateParams cp = (CreateParams)typeof(Control).GetProperty("CreateParams",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box, null);
                Assert.Equal(0x200, cp.ExStyle & 0x200);

                // 16 bytes hold one Rectangle of four ints, which is the single RECT that
                // WM_NCCALCSIZE reads when wParam is zero.
                IntPtr rect = Marshal.AllocHGlobal(16);
                try
                {
                    Marshal.StructureToPtr(new Rectangle(0, 0, 280, 21), rect, false);
                    // These are WM_NCCALCSIZE, WM_NCPAINT and WM_THEMECHANGED. Each is passed to
                    // the protected WndProc, which must neither throw nor destroy the handle.
                    foreach (int msg in new[] { 0x0083, 0x0085, 0x031A })
                    {
                        Message m = Message.Create(box.Handle, msg, IntPtr.Zero, msg == 0x0083 ? rect : IntPtr.Zero);
                        Host.Raise(box, typeof(LJRichTextBox), "WndProc", m);
                    }
                }
                finally
                {
                    // Freed in finally, so the buffer is released even if WndProc throws.
                    Marshal.FreeHGlobal(rect);
                }
                Assert.True(box.IsHandleCreated);
            }
        }
    }
}
