/*
 * Tests the localisation layer, the event log writer, the options change check and the grid pager
 * through their public calls, each against concrete expected output. The localisation tests
 * translate keys and Polish texts into English, walk a form's control tree, and read and write the
 * language file. The log test writes to a fresh Windows event log and reads the entries back. The
 * last class compares stored options with new ones and steps a pager over 250 rows. English is set
 * once per process by the static constructor that the first TestEnv call runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AACE.Localization;
using EventLogger;
using Xunit;

namespace Tests
{
    public class LocalisationTests
    {
        public LocalisationTests()
        {
            // The method body is empty. Calling it runs TestEnv's static constructor first, so
            // English is initialised before any assertion.
            TestEnv.English();
        }

        [Fact]
        public void TranslatesByKeyAndByPolishText()
        {
            // Keys and Polish texts resolve alike, and a trailing colon or full stop is kept after
            // the translated text, as the next two assertions show.
            Assert.Equal("Save", "Zapisz".TranslateKey());
            Assert.Equal("Save:", "Zapisz:".TranslateKey());
            Assert.Equal("Cancel.", "Anuluj.".TranslateKey());
            // A key whose English text carries placeholders comes back unformatted, with {0} and
            // {1} left in place.
            Assert.Equal("Model {0} of maker {1} is not supported", "ModelXProducentaXNieJestWspierany".TranslateKey());
            // An unknown key is returned unchanged, not emptied and not thrown on.
            Assert.Equal("NoSuchKey", "NoSuchKey".TranslateKey());
            Assert.Equal("Save changes", Loc.Localize("Zapisz zmiany", "Zapisz zmiany"));
            Assert.Equal("Issue Vat invoice", "WystawfaktureVATBig".TranslateKey());
            // Translating never switches the current language.
            Assert.Equal(Lang.En, Loc.CurrentLang);
        }

        [Fact]
        public void EveryKeyUsedAsFormatKeepsItsPlaceholders()
        {
            // The translated text must keep the placeholders {0} to {3}, which "cash", 1, "Cash"
            // and 10 fill in order. An index above {3} would make string.Format throw
            // FormatException, and a dropped index would lose a value.
            Assert.Equal("Payment form cash converted to these parameters: code 1, name Cash, amount 10",
                string.Format("FormaPlatnosciXSkonwertowanaDoZestawuNastepujacychParametrowKodXNazwaXKwotaX".TranslateKey(), "cash", 1, "Cash", 10));
            // With one argument for two placeholders, string.Format would throw. SafeFormat is
            // expected to leave the pattern as it is and append the argument after a space.
            Assert.Equal("{0} {1} x", "{0} {1}".SafeFormat("x"));
        }

        [Fact]
        public void LocalizesAFormByTagsAndPolishTexts()
        {
            // The form's own Text is localised as well as its controls.
            using (var form = new Form { Text = "Mapowanie stawek VAT" })
            {
                var panel = new Panel();
                // A Tag, when present, is the key and overrides whatever text the designer set.
                var tagged = new Button { Tag = "Zapisz", Text = "designer text" };
                // Without a Tag, the control's current Text is itself the key.
                var untagged = new Label { Text = "Anuluj" };
                var combo = new ComboBox();
                combo.Items.AddRange(new object[] { "Tak", "Nie" });
                var grid = new DataGridView();
                grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Status" });
                grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "x", Tag = "StawkaVAT" });
                // Both controls sit inside a panel, so the assertions only pass if localisation
                // recurses into child controls.
                panel.Controls.Add(tagged);
                panel.Controls.Add(untagged);
                form.Controls.AddRange(new Control[] { panel, combo, grid });

                // One call covers the whole tree: the form title, nested controls, combo box items
                // and grid column headers.
                Loc.Localize(form);

                Assert.Equal("VAT rate mapping", form.Text);
                Assert.Equal("Save", tagged.Text);
                Assert.Equal("Cancel", untagged.Text);
                Assert.Equal(new object[] { "Yes", "No" }, combo.Items.Cast<object>().ToArray());
                // "Status" keeps its text, while the second column's header comes from its Tag,
                // not from "x".
                Assert.Equal("Status", grid.Columns[0].HeaderText);
                Assert.Equal("VAT rate", grid.Columns[1].HeaderText);
            }
        }

        [Fact]
        public void LanguageCfgIsReadAndWritten()
        {
            string dir = TestEnv.NewFolder();
            string cfg = Path.Combine(dir, "Language.cfg");
            // The reader matches the language by its full name.
            File.WriteAllText(cfg, "Lang=Polish;");
            Assert.Equal(Lang.Pl, Loc.ReadLanguageFromCfg(cfg));

            // After this folder is registered, WriteLanguageToCfg writes its Language.cfg, as the
            // following read shows. It writes the short lowercase form "lang=en;", which the
            // reader also accepts.
            Loc.AddLangpackDir(dir);
            Assert.Equal(Lang.En, Loc.WriteLanguageToCfg(Lang.En));
            Assert.Equal("lang=en;", File.ReadAllText(cfg));
            Assert.Equal(Lang.En, Loc.ReadLanguageFromCfg(cfg));

            File.WriteAllText(cfg, "Lang=German;");
            Assert.Equal(Lang.De, Loc.ReadLanguageFromCfg(cfg));
            File.WriteAllText(cfg, "Lang=Klingon;");
            // An unknown language name and a missing file both give Undefined rather than an
            // exception.
            Assert.Equal(Lang.Undefined, Loc.ReadLanguageFromCfg(cfg));
            Assert.Equal(Lang.Undefined, Loc.ReadLanguageFromCfg(Path.Combine(dir, "missing.cfg")));
        }
    }

    public class EventLogTests
    {
        public EventLogTests()
        {
            TestEnv.English();
        }

        [Fact]
        public void EntriesAreWrittenWithTheirCodesAndALongMessageIsSplit()
        {
            // A unique log name, "E" plus 11 hex characters, keeps entries from earlier runs or
            // other tests out of the count.
            Log.LogName = "E" + Guid.NewGuid().ToString("N").Substring(0, 11);
            Log.WriteError("printer failed", Log.PanelEventCodes.Settings);
            Log.WriteWarning("check the paper");
            // A 70000-character message is expected to be split across several entries.
            Log.WriteInformation(new string('x', 70000));

            using (var log = new EventLog(Log.LogName))
            {
                var entries = log.Entries.Cast<EventLogEntry>().ToList();
                // One error, one warning and three information chunks make 5 entries, read in
                // writing order.
                Assert.Equal(5, entries.Count);
                Assert.Equal(EventLogEntryType.Error, entries[0].EntryType);
                // The panel event code passed to WriteError becomes the entry's InstanceId.
                Assert.Equal((long)Log.PanelEventCodes.Settings, entries[0].InstanceId);
                Assert.Equal("printer failed", entries[0].Message);
                Assert.Equal(EventLogEntryType.Warning, entries[1].EntryType);
                // Two full chunks of 32766 characters leave 70000 - 65532 = 6468 for the third.
                Assert.Equal(new[] { 32766, 32766, 70000 - 2 * 32766 }, entries.Skip(2).Select(e => e.Message.Length).ToArray());
            }
        }
    }

    public class OptionsAndPagingTests
    {
        [Fact]
        public void OptionsConfigReportsWhatChanged()
        {
            string file = Path.Combine(TestEnv.NewFolder(), "options.xml");
            // The options file does not exist yet at this point.
            var first = new OptionsConfig(file);
            first.Add("Port", "80");
            first.Add("Shop", "shop.test");
            // Check on a missing file returns true and sets ThereWasNoConfiguration. The next
            // instance passes with the same pairs, so this first Check stored them.
            Assert.True(first.Check());
            Assert.True(first.ThereWasNoConfiguration);

            var same = new OptionsConfig(file);
            same.Add("Port", "80");
            same.Add("Shop", "shop.test");
            Assert.True(same.Check());

            var changed = new OptionsConfig(file);
            changed.Add("Port", "8080");
            changed.Add("Shop", "shop.test");
            // A changed value makes Check return false. The report gives one line per change, in
            // the form "name: old => new".
            Assert.False(changed.Check());
            Assert.Equal("Port: 80 => 8080" + Environment.NewLine, changed.GetChangeReport());

            // After saving, 8080 is the stored value, so the next instance with the same pairs
            // passes.
            changed.SaveNewConfiguration(false);
            var again = new OptionsConfig(file);
            again.Add("Port", "8080");
            again.Add("Shop", "shop.test");
            Assert.True(again.Check());

            var fewer = new OptionsConfig(file);
            fewer.Add("Port", "8080");
            // A dropped option fails Check, yet the report stays empty because it lists only
            // changed values.
            Assert.False(fewer.Check());
            Assert.Equal("", fewer.GetChangeReport());
        }

        [Fact]
        public void PaginationPagesTwoHundredFiftyRows()
        {
            // 250 rows at 100 per page give pages of 100, 100 and 50 rows.
            var source = new BindingSource { DataSource = Enumerable.Range(0, 250).ToList() };
            var pager = new PaginationManager
            {
                CurrentPageLabel = new Label(), AllPagesLabelValue = new Label(),
                FirstPageButton = new Button(), LastPageButton = new Button(),
                PreviousPageButton = new Button(), NextPageButton = new Button(),
                BindingSource = source, DgEvents = new DataGridView()
            };
            // Wires the four buttons to page changes. Setting CurrentPage afterwards fills the
            // grid and both labels.
            pager.InitializeEvents();
            pager.CurrentPage = 1;
            Func<List<object>> shown = () => (List<object>)pager.DgEvents.DataSource;

            Assert.Equal("3", pager.AllPagesLabelValue.Text);
            Assert.Equal(Enumerable.Range(0, 100).Cast<object>(), shown());
            // On the first page the previous button is disabled.
            Assert.False(pager.PreviousPageButton.Enabled);

            pager.NextPageButton.PerformClick();
            Assert.Equal(2, pager.CurrentPage);
            Assert.Equal(100, shown()[0]);

            pager.LastPageButton.PerformClick();
            Assert.Equal("3", pager.CurrentPageLabel.Text);
            // The last page holds rows 200 to 249, and the next button is disabled there.
            Assert.Equal(Enumerable.Range(200, 50).Cast<object>(), shown());
            Assert.False(pager.NextPageButton.Enabled);

            pager.FirstPageButton.PerformClick();
            // Going back to the first page shows rows from 0 again.
            Assert.Equal(0, shown()[0]);
        }
    }
}
