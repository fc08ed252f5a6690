/*
 * These tests cover the platform selection dialog, the password dialog and the file association
 * check, each against a fresh copy of the data tree. Each test resets the platform root through
 * TestData.Fresh. It then drives modal dialogs through Dialogs handlers, which are registered
 * before ShowDialog and which set controls and click buttons once the form shows. Settings saved
 * by one form are read back by a new instance, so within a test the Doc folder carries state
 * between constructions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CS.Base.Doc;
using RED_StateMachine;
using Xunit;

namespace CS.Rescue.Tests
{
    public class SettingsTests
    {
        static T Find<T>(Form form, string name) where T : Control
        {
            // The search descends into nested containers; First throws if no control has the name,
            // which fails the test.
            return Dialogs.AllControls(form).OfType<T>().First(c => c.Name == name);
        }

        /// <summary>A fresh data tree whose map folder holds SampleMap.zip (an empty archive when the tree ships none).</summary>
        static string FreshWithMap()
        {
            TestData.Fresh();
            string maps = CSF.Get(CSFolder.Doc) + "Rescue" + Path.DirectorySeparatorChar + "Map";
            Directory.CreateDirectory(maps);
            string sample = Path.Combine(maps, "SampleMap.zip");
            // A ZipArchive created in Create mode and then disposed writes an empty archive, so
            // the map list holds at least one zip.
            if (!File.Exists(sample)) ZipFile.Open(sample, ZipArchiveMode.Create).Dispose();
            return maps;
        }

        [Fact]
        public void FirstRunShowsDefaultsAndTheChoiceIsRemembered()
        {
            string maps = FreshWithMap();
            // The expected default is the first zip by case-insensitive name, because other maps
            // shipped in the tree may sort before SampleMap.zip.
            string firstMap = Directory.GetFiles(maps, "*.zip").Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).First();

            Configuration defaults = new PlatformSlectionForm(false).GetConfig();
            Assert.Equal(CSCategory.SEC, defaults.Category);
            Assert.Equal(MapVersion.P2016, defaults.MapVersion);
            Assert.Equal(CsBotType.DIY, defaults.BotType);
            Assert.Equal(RSUserType.Player, defaults.User);
            Assert.Equal("User/Rescue/Robot/CsBot.rdi", defaults.CsBot_RDI_File);
            Assert.Equal(firstMap, defaults.fieldFile.FileName);
            Assert.False(defaults.bRememberMe);

            PlatformSlectionForm dlg = new PlatformSlectionForm(false);
            // The handler must be registered before ShowDialog, which blocks. Its timer ticks
            // inside the modal message loop on this thread, and disposal after ShowDialog returns
            // stops it.
            using (new Dialogs().On<PlatformSlectionForm>(f =>
            {
                Find<ComboBox>(f, "cb_Category").SelectedItem = CSCategory.PRI;
                ComboBox map = Find<ComboBox>(f, "cb_Map");
                map.SelectedItem = map.Items.Cast<FieldFile>().First(m => m.FileName == "SampleMap.zip");
                Find<CheckBox>(f, "chk_RememberMe").Checked = true;
                Dialogs.Click(f, "OK");
            }))
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());

            Configuration chosen = dlg.GetConfig();
            Assert.Equal(CSCategory.PRI, chosen.Category);
            Assert.Equal("SampleMap.zip", chosen.fieldFile.FileName);

            // The next start reads it back from the Doc folder, with remember-me on.
            Configuration next = new PlatformSlectionForm(false).GetConfig();
            Assert.True(next.bRememberMe);
            Assert.Equal(CSCategory.PRI, next.Category);
            Assert.Equal("SampleMap.zip", next.fieldFile.FileName);
            Assert.Equal(defaults.CsBot_RDI_File, next.CsBot_RDI_File);
        }

        [Fact]
        public void CancelGivesNullAndSavesNothing()
        {
            FreshWithMap();
            PlatformSlectionForm dlg = new PlatformSlectionForm(true);
            using (new Dialogs().On<PlatformSlectionForm>(f => Dialogs.Click(f, "Cancel")))
                dlg.ShowDialog();

            Assert.Null(dlg.GetConfig());
            // Cancelling must leave no config file in the Doc folder.
            Assert.False(File.Exists(CSF.GetFullFile(PlatformSlectionForm.ConfigFile, CSFolder.Doc)));
        }

        static bool EnterPassword(string password)
        {
            PasswordForm pwf = new PasswordForm();
            using (new Dialogs().On<PasswordForm>(f =>
            {
                Find<TextBox>(f, "tb_Password").Text = password;
                Dialogs.Click(f, "OK");
            }))
                pwf.ShowDialog();
            // bOK is read after the dialog has closed.
            return pwf.bOK;
        }

        [Fact]
        public void OnlyThePasswordWhoseHashIsInTheDocFolderPasses()
        {
            TestData.Fresh();
            // With no hash file in the fresh tree, even the right password is refused.
            Assert.False(EnterPassword("rescue-team"));

            // The stored hash is the lowercase hex SHA-256 of the UTF-8 bytes, and it ends in a
            // newline that the form is expected to accept.
            using (SHA256 sha = SHA256.Create())
                File.WriteAllText(CSF.GetFullFile(PasswordForm.PasswordFile, CSFolder.Doc),
                    BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("rescue-team"))).Replace("-", "").ToLower() + "\n");

            Assert.False(EnterPassword("wrong"));
            Assert.False(EnterPassword(""));
            Assert.True(EnterPassword("rescue-team"));
        }

        [Fact]
        public void AnUnknownFileTypeHasNoProgram()
        {
            // An extension made up for the test is expected to have no registered program.
            Assert.False(FileAssociation.IsAssociated(".no-such-type"));
        }
    }
}
