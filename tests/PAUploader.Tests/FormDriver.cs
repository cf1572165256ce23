using System;
using System.Reflection;
using System.Windows.Forms;
using BillysValidators;
using Xunit;

// The forms hold the PA in one static property and Mono's WinForms wants one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PAUploader.Tests
{
    /// <summary>
    /// Reaches a form's own fields and handlers, as its buttons do.
    /// </summary>
    internal static class FormDriver
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        public static void SetText(Form form, string name, string text)
        {
            Field<System.Windows.Forms.Control>(form, name).Text = text;
        }

        /// <summary>Runs the form's Load handler (without showing it).</summary>
        public static T Loaded<T>(T form) where T : Form
        {
            form.GetType().GetMethod(form.GetType().Name + "_Load", Private).Invoke(form, new object[] { form, EventArgs.Empty });
            return form;
        }

        /// <summary>The form's SyncPA: the validation gate, then the write into the PA.</summary>
        public static bool Sync(Form form)
        {
            return (bool)form.GetType().GetMethod("SyncPA", Private).Invoke(form, null);
        }

        public static ValidationManager Validation(Form form)
        {
            return Field<ValidationManager>(form, "valManager");
        }
    }
}
