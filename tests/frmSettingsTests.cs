/*
 * Drives the settings dialog from its Shown event, reaching private controls by reflection, then
 * checks the settings object after the dialog closes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MHXboxLib.Setting;
using XboxCommander;
using Xunit;

public class frmSettingsTests
{
    /// <summary>
    /// Opens the real dialog on settings that are all on, turns the three boxes off once it is
    /// shown and clicks OK or Cancel.
    /// </summary>
    [Theory]
    [InlineData("btnOK", DialogResult.OK, "0", false)]
    [InlineData("btnCancel", DialogResult.Cancel, "1", true)]
    public void OkWritesTheBoxesAndCancelLeavesTheSettings(string button, DialogResult expected, string getXbe, bool flags)
    {
        MHSettings settings = new MHSettings { GetXbe = "1", UseBoostMode = true, CalculateTotalItemsDelete = true };
        using (frmSettings form = new frmSettings())
        {
            // Runs only once the dialog is up, so the unchecking and the click happen inside Show
            // and the click ends that call.
            form.Shown += delegate
            {
                foreach (string box in new[] { "chkGetXbe", "chkUseBoostMode", "chkCalculateTotalItemsDelete" })
                {
                    Field<CheckBox>(form, box).Checked = false;
                }
                Field<Button>(form, button).PerformClick();
            };
            Assert.Equal(expected, form.Show(settings));
        }
        // OK expects "0", false, false from the cleared boxes; Cancel expects the starting "1",
        // true, true.
        Assert.Equal((getXbe, flags, flags), (settings.GetXbe, settings.UseBoostMode, settings.CalculateTotalItemsDelete));
    }

    private static T Field<T>(object form, string name)
    {
        // A misspelled control name makes GetField return null, so the test fails here.
        return (T)typeof(frmSettings).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }
}
