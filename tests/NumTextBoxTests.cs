/*
 * xUnit tests that raise the protected OnKeyPress of a NumTextBox and set its Text directly. They
 * check that typing is limited to digits, backspace and one dot, and that text which is not a
 * number is cleared.
 */
using System.Windows.Forms;
using Xunit;

namespace LJRichTextBox.Tests
{
    public class NumTextBoxTests
    {
        static bool Accepts(NumTextBox box, char key)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(key);
            Host.Raise(box, typeof(Control), "OnKeyPress", e);
            // A key counts as accepted when the handler leaves Handled false.
            return !e.Handled;
        }

        [Fact]
        public void KeyPressTakesDigitsAndBackspaceOnly()
        {
            NumTextBox box = new NumTextBox();
            using (Host.Show(box))
            {
                Assert.True(Accepts(box, '7'));
                Assert.True(Accepts(box, '\b'));
                Assert.False(Accepts(box, 'a'));
                Assert.False(Accepts(box, '-'));
            }
        }

        [Fact]
        public void DotIsTakenOnlyWhenTheTextStillParses()
        {
            NumTextBox box = new NumTextBox();
            using (Host.Show(box))
            {
                // A dot is refused on empty text, taken after "12", and refused after "1.2", which
                // already has one.
                Assert.False(Accepts(box, '.'));
                box.Text = "12";
                Assert.True(Accepts(box, '.'));
                box.Text = "1.2";
                Assert.False(Accepts(box, '.'));
            }
        }

        [Fact]
        public void TextThatIsNotANumberIsCleared()
        {
            NumTextBox box = new NumTextBox();
            using (Host.Show(box))
            {
                // Setting Text keeps "-12.5" even though the '-' key is refused. "12a" and "1..2"
                // are cleared to empty.
                box.Text = "-12.5";
                Assert.Equal("-12.5", box.Text);
                box.Text = "12a";
                Assert.Equal("", box.Text);
                box.Text = "1..2";
                Assert.Equal("", box.Text);
            }
        }
    }
}
