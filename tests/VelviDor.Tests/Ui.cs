using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelviDor.Tests
{
    /// <summary>
    /// Runs window code on its own STA thread while a timer answers the windows it opens, step by step, in order.
    /// </summary>
    public static class Ui
    {
        public class Step
        {
            public Func<Form, bool> Match;
            public Action<Form> Act;
        }

        public static Step Form<T>(Action<T> act) where T : Form
        {
            return new Step { Match = f => f is T, Act = f => act((T)f) };
        }

        /// <summary>A message box whose title contains the text: its message goes to check, then it is answered.</summary>
        public static Step Message(string title, DialogResult answer, Action<string> check = null)
        {
            return new Step
            {
                Match = f => f.GetType().Name == "MessageBoxForm" && f.Text.Contains(title),
                Act = f =>
                {
                    check?.Invoke((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.DialogResult = answer;
                }
            };
        }

        public static void Run(Action body, params Step[] steps)
        {
            Exception failure = null;
            int next = 0;
            Thread thread = new Thread(() =>
            {
                DateTime started = DateTime.Now;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                    if (DateTime.Now - started > TimeSpan.FromSeconds(60))
                    {
                        failure = failure ?? new TimeoutException("no window for step " + next + "; open: " + string.Join(", ", open.Select(f => f.GetType().Name + " '" + f.Text + "'")));
                        open.ForEach(f => { f.DialogResult = DialogResult.Cancel; f.Close(); });
                        return;
                    }
                    Form form = next < steps.Length ? open.LastOrDefault(steps[next].Match) : null;
                    if (form == null)
                        return;
                    Step step = steps[next++];
                    // posted, not called: Mono fires no timer tick while a tick handler runs, and an action may open a modal window
                    form.BeginInvoke(new Action(() =>
                    {
                        try { step.Act(form); }
                        catch (Exception ex) { failure = failure ?? ex; form.Close(); }
                    }));
                };
                timer.Start();
                try { body(); }
                catch (Exception ex) { failure = failure ?? ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception("window step failed", failure);
            Assert.Equal(steps.Length, next);
        }

        /// <summary>Raises an event of a control the way Windows Forms raises it (OnKeyDown, OnDoubleClick, ...).</summary>
        public static void Raise(Control control, string onEvent, EventArgs args)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }

        public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T && (match == null || match((T)child)))
                    return (T)child;
                T found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Field instances of a form, as its designer code holds them.</summary>
        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(form);
        }
    }
}
