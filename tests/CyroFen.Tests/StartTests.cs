/*
 * Checks what the form does on start-up: the one-time welcome message, tab and control texts, a
 * language file picked by a setting, the debug panel, and the firmware path kept across a restart.
 * FreshSettings writes the stored settings that every other test starts from, and each test
 * changes only what it needs before opening forms inside Ui.Run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CyroFen.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Folder is the directory of the application's assembly, where the Resources folder with
        /// the language files is found.
        /// </summary>
        internal static string Folder { get { return Path.GetDirectoryName(typeof(frmPCInterface).Assembly.Location); } }

        /// <summary>
        /// Marks the program as run before, sets the debug flag, and clears the language and the
        /// firmware path, so no earlier test's settings carry over.
        /// </summary>
        internal static void FreshSettings(string debug = "False")
        {
            ConfigSettings.WriteSetting("RunAlready", "True");
            ConfigSettings.WriteSetting("DebugVersion", debug);
            ConfigSettings.WriteSetting("LanguageResource", "");
            ConfigSettings.WriteSetting("FirmwarePath", "");
        }

        [Fact]
        public void FirstStartShowsWelcomeOnceAndLaysOutBothTabs()
        {
            FreshSettings();
            ConfigSettings.WriteSetting("RunAlready", "False");
            Ui.Run(ui =>
            {
                ui.Answer("OK");
                frmPCInterface form = ui.Open();
                // A single queued "OK" closes the welcome box; when the form is opened a second
                // time the count stays at one, and the setting afterwards shows the first start
                // was recorded.
                Assert.Single(ui.Messages);
                Assert.StartsWith("This program will allow you", ui.Messages[0]);
                Assert.Equal("Tank Monitor PC Interface " + Application.ProductVersion, form.Text);
                Assert.Equal("Tank settings", Ui.Find<TabPage>(form, "tabPageMain").Text);
                Assert.Equal("Firmware and data", Ui.Find<TabPage>(form, "tabPageFirmware").Text);
                Assert.Equal("Sensor offset", Ui.Find<Label>(form, "lblOffset").Text);
                Assert.True(Ui.Find<Button>(form, "btnRefresh").Bounds.Width > 0);
                Ui.Find<TabControl>(form, "tabUserOptions").SelectedIndex = 1;
                Assert.True(Ui.Find<GroupBox>(form, "grpLiveData").Visible);
                Assert.False(Ui.Find<GroupBox>(form, "grpDebug").Visible);
                form.Close();

                form = ui.Open();
                Assert.Single(ui.Messages);
                form.Close();
            });
            Assert.Equal("True", ConfigSettings.ReadSetting("RunAlready"));
        }

        [Fact]
        public void LanguageFileNamedBySettingChangesTheTexts()
        {
            FreshSettings();
            string resources = Path.Combine(Folder, "Resources");
            // French.resx is a copy of the default file with only two strings changed; the checks
            // that follow show that the changed strings are used while entries left alone still
            // carry their default values.
            string text = File.ReadAllText(Path.Combine(resources, "DefaultLanguage.resx"))
                .Replace("Tank Monitor PC Interface", "Moniteur de cuve")
                .Replace("Error communicating with monitor", "Erreur de communication");
            File.WriteAllText(Path.Combine(resources, "French.resx"), text);
            ConfigSettings.WriteSetting("LanguageResource", "French");
            try
            {
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.Open();
                    Assert.StartsWith("Moniteur de cuve ", form.Text);
                    Assert.Equal("https://example.com/", Ui.Find<PictureBox>(form, "HeaderPicture").Tag);
                    Assert.Equal("Erreur de communication", Ui.Field<string>(form, "CommunicationError"));
                    form.Close();
                });
                // When the setting names a language with no file, the form falls back to the
                // default texts.
                ConfigSettings.WriteSetting("LanguageResource", "Missing");
                Ui.Run(ui =>
                {
                    frmPCInterface form = ui.Open();
                    Assert.StartsWith("Tank Monitor PC Interface ", form.Text);
                    form.Close();
                });
            }
            finally
            {
                File.Delete(Path.Combine(resources, "French.resx"));
                ConfigSettings.WriteSetting("LanguageResource", "");
            }
        }

        [Fact]
        public void DebugPanelListsPortsAndClearsTheConsole()
        {
            FreshSettings("True");
            Ui.Run(ui =>
            {
                frmPCInterface form = ui.Open();
                Ui.Find<TabControl>(form, "tabUserOptions").SelectedIndex = 1;
                Assert.True(Ui.Find<GroupBox>(form, "grpDebug").Visible);
                ComboBox ports = Ui.Find<ComboBox>(form, "cboUSBPort");
                Assert.True(ui.WaitFor(() => ports.Items.Count > 0, 3000));
                // The debug port list must hold every port name on the system, no more and no
                // fewer.
                Assert.Equal(Ui.PortNames().Length, ports.Items.Count);
                TextBox console = Ui.Find<TextBox>(form, "txtConsole");
                console.AppendText("---> 5349");
                ui.Click(form, "btnClearScreen");
                Assert.Equal("", console.Text);
                form.Close();
            });
        }

        [Fact]
        public void ChosenFirmwareFileIsThereAfterRestart()
        {
            FreshSettings();
            // The name contains a space, and the hex file holds one end-of-file record, which is
            // enough for the path to be chosen.
            string hex = Path.Combine(Path.GetTempPath(), "Chosen Firmware.hex");
            File.WriteAllText(hex, ":00000001FF\n");
            Ui.Run(ui =>
            {
                frmPCInterface form = ui.Open();
                ui.Answer(hex);
                ui.Click(form, "btnLoadFirmware");
                Assert.Equal("Chosen Firmware.hex", Ui.Find<ProgressBar>(form, "progressBar1").Text);
                form.Close();

                // Reopening the form shows the same file name and keeps the full path, which
                // proves the choice is stored in settings rather than only in the form.
                form = ui.Open();
                Assert.Equal("Chosen Firmware.hex", Ui.Find<ProgressBar>(form, "progressBar1").Text);
                Assert.Equal(hex, Ui.Field<string>(form, "FirmwarePath"));
                form.Close();
            });
        }
    }
}
