/*
 * Writes a settings file into the exe's folder, optionally starts a SubscriptionService, opens
 * MainForm and waits for it to finish loading. It then prints a fixed snapshot of the form and
 * plays the scenario named by the first argument. Every helper reaches controls through the static
 * form field, so none of them works before it is set. A modal message box is handled from a timer
 * tick, because the submit click does not return while that box is open.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using ComponentOwl.Samples;
using ComponentOwl.SamplesExplorer;
using ComponentOwl.Stubs;

// Runs the Samples Explorer's MainForm in a process of its own, next to the explorer's exe and samples (MainForm scans the
// folder of the running exe), plays one scenario as a user would and prints what it saw as "key=value" lines for the tests.
// Usage: mono ExplorerDriver.exe SCENARIO [SUBSCRIPTION-URL [RECORDS-FILE PORT]]
internal static class ExplorerDriver
{
    private static MainForm form;

    [STAThread]
    private static int Main(string[] args)
    {
        // The SubscriptionUrl element is added only when a second argument is given; with just a
        // scenario name the settings carry the default component and its code alone.
        string settings = "<SamplesExplorerSettings><DefaultComponent>Better Split Button</DefaultComponent>"
            + "<Component name=\"Better Split Button\" code=\"BSB\" purchaseUrl=\"http://127.0.0.1/buy\" />"
            + (args.Length > 1 ? "<SubscriptionUrl>" + args[1] + "</SubscriptionUrl>" : "") + "</SamplesExplorerSettings>";
        // Written before MainForm is created, replacing any file left by an earlier run.
        File.WriteAllText(Path.Combine(Application.StartupPath, "SamplesExplorerSettings.xml"), settings);

        SubscriptionService service = null;
        // The service starts only with four or more arguments: args[2] is the records file and
        // args[3] the port, which int.Parse must accept.
        if (args.Length > 3)
        {
            service = new SubscriptionService(int.Parse(args[3]), args[2]);
            service.Start();
        }

        form = new MainForm();
        form.Show();
        // Polls until the form is enabled and its status text is non-empty and no longer begins
        // with "Loading"; after 20 seconds it moves on anyway, and the snapshot shows whatever
        // state was reached.
        Pump(() => form.Enabled && Find<ToolStripStatusLabel>().Text.Length != 0 && !Find<ToolStripStatusLabel>().Text.StartsWith("Loading"));

        ComboBox combo = Find<ComboBox>("comboBoxComponent");
        BetterThumbnailBrowser browser = Find<BetterThumbnailBrowser>("thumbnailBrowserSamples");
        Print("components", string.Join(",", combo.Items.Cast<object>()));
        Print("selected", combo.Text);
        Print("enabled", form.Enabled);
        Print("samples", string.Join(",", browser.Items.Select(item => item.Text)));
        Print("status", Find<ToolStripStatusLabel>().Text);
        Print("main", string.Join(",", Find<Label>("labelMain").Controls.Cast<Control>().Select(control => control.GetType().Name)));
        // First throws if no owned window has this title; the grid is taken to be that window's
        // first control.
        Form windowGrid = form.OwnedForms.First(owned => owned.Text == "Property Grid");
        object selectedObject = ((PropertyGrid)windowGrid.Controls[0]).SelectedObject;
        Print("grid", selectedObject == null ? "" : selectedObject.GetType().Name);

        switch (args[0])
        {
            case "start":
                // a sample in a named group joins the default component; switching away and back twice lists its group's
                // header each time it shows that component
                object shown = combo.SelectedItem, other = combo.Items.Cast<object>().First(item => item != shown);
                IList samples = (IList)shown.GetType().GetProperty("Samples").GetValue(shown);
                // Builds a sample of the same type as the first one through its five-argument
                // constructor, reusing its SampleControlType; this needs the list to hold at least
                // one sample.
                samples.Add(Activator.CreateInstance(samples[0].GetType(), "Grouped", "Group", "", SampleOptions.None, samples[0].GetType().GetProperty("SampleControlType").GetValue(samples[0])));
                foreach (object next in new[] { other, shown, other, shown })
                {
                    combo.SelectedItem = next;
                    // After each selection change it waits for the form to be enabled again before
                    // the groups are read.
                    Pump(() => form.Enabled);
                    Print("groups", string.Join(",", browser.Groups.Select(group => group.Header)));
                }

                break;
            case "options":
                // Looked up before the click, so the later checks test this same instance and not
                // a window created anew.
                Form windowOptions = form.OwnedForms.First(owned => owned.Text == "Options");
                Find<Button>("buttonOptions").PerformClick();
                Print("optionsShown", windowOptions.Visible);
                windowOptions.Close();
                Application.DoEvents();
                Print("optionsClosed", !windowOptions.Visible);
                Find<Button>("buttonOptions").PerformClick();
                Print("optionsShownAgain", windowOptions.Visible && !windowOptions.IsDisposed);
                break;
            case "submit":
                Find<TextBox>("textBoxEmail").Text = args.Length > 4 ? args[4] : "ann@example.com";
                // Started before the click because PerformClick does not return while the modal
                // box is up; the timer's ticks arrive in that box's message loop and close it.
                Timer closer = new Timer { Interval = 100 };
                closer.Tick += CloseMessageBox;
                closer.Start();
                Find<Button>("buttonSubmit").PerformClick();
                closer.Stop();
                break;
        }

        form.Close();
        if (service != null)
        {
            service.Stop();
        }

        return 0;
    }

    // the message box is modal: this records what it says and closes it
    private static void CloseMessageBox(object sender, EventArgs eventArgs)
    {
        // Copies the list first, since closing a form changes Application.OpenForms while it is
        // being walked.
        foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
        {
            if (open == form || form.OwnedForms.Contains(open))
            {
                continue;
            }

            string text = string.Join(" ", open.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(field => field.FieldType == typeof(string)).Select(field => field.GetValue(open)));
            Print("message", text);
            open.Close();
        }
    }

    private static void Pump(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Checks the condition before each round of events and sleeps 10 ms between rounds; a
        // timeout is not reported.
        while (!done() && watch.ElapsedMilliseconds < 20000)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
    }

    private static T Find<T>(string name = null) where T : class
    {
        if (typeof(T) == typeof(ToolStripStatusLabel))
        {
            // The status label is always the first item of statusStrip; the name argument is
            // ignored for it.
            return Find<StatusStrip>("statusStrip").Items[0] as T;
        }

        // Searches all nested controls and takes the first match; no match throws on the index.
        return form.Controls.Find(name, true)[0] as T;
    }

    private static void Print(string key, object value)
    {
        Console.WriteLine("{0}={1}", key, value);
    }
}
