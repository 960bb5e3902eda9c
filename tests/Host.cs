using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The controls share one UI thread's X11 connection under Mono: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LJRichTextBox.Tests
{
    /// <summary>
    /// Places a control on a shown form, as a program does, and raises the protected
    /// On... methods that a real key press or click would.
    /// </summary>
    static class Host
    {
        public static Form Show(Control control)
        {
            Form form = new Form();
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        public static object Raise(object target, Type declaringType, string method, params object[] args)
        {
            return declaringType.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(target, args);
        }
    }
}
