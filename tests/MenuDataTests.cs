/*
 * Checks that menu rows written through clsData.SaveMenu come back from the file with the expected
 * contents and column types. Each test gets a fresh folder, which the constructor fills with the
 * shipped menu and Dispose deletes. A test adds or changes rows with AddRow, saves, and then calls
 * Load again, so its assertions see the file as written rather than the table still in memory.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace RadialMenu_C.Tests
{
    /// <summary>
    /// The menu file as the dialogs use it through clsData. ReadMenu names a WPF MessageBox, which
    /// can't run under Mono, so Load reads the table as ReadMenu does. The data path points at a
    /// temporary folder, so no test touches a real menu.
    /// </summary>
    public class MenuDataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder and no
        /// test sees another's saves.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _dataPath;

        public MenuDataTests()
        {
            Directory.CreateDirectory(_home);
            // This must be set before GetFolderPath runs, because on Unix ApplicationData resolves
            // under XDG_CONFIG_HOME; this is what moves the data path into _home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
            // The folder and the copy of the shipped empty menu, as App.OnStartup makes them.
            _dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\";
            Directory.CreateDirectory(_dataPath);
            // File.Copy throws when the target exists, which cannot happen in the fresh folder
            // made above.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rmenu_data.xml"), _dataPath + "rmenu_data.xml");
        }

        public void Dispose()
        {
            Directory.Delete(_home, true);
        }

        /// <summary>
        /// Each call reads the file again from disk, so it shows only what a SaveMenu call has
        /// written.
        /// </summary>
        private clsData Load()
        {
            clsData clsD = new clsData();
            using (FileStream fs = new FileStream(_dataPath + "rmenu_data.xml", FileMode.Open))
            {
                clsD.ds = (DataSet)new XmlSerializer(typeof(DataSet)).Deserialize(fs);
            }
            clsD.dtM = clsD.ds.Tables[0];
            // The key on id is what lets the tests look rows up with Rows.Find.
            clsD.dtM.PrimaryKey = new DataColumn[] { clsD.dtM.Columns["id"] };
            clsD.ReadParents();
            return clsD;
        }

        /// <summary>
        /// A row as AddItem, AddMacro and AddGroup's OK make it; a null url makes a group.
        /// </summary>
        private static DataRow AddRow(clsData clsD, string description, string url, object parentId)
        {
            DataRow dRow = clsD.dtM.NewRow();
            dRow["id"] = Guid.NewGuid();
            dRow["description"] = description;
            dRow["URL"] = url;
            dRow["parent_id"] = parentId;
            // A group stores no icon, as DBNull, while an item gets three bytes that the
            // round-trip test compares after reading back.
            dRow["icon_small"] = url == null ? null : new byte[] { 1, 2, 3 };
            dRow["icon_large"] = null;
            clsD.dtM.Rows.Add(dRow);
            return dRow;
        }

        /// <summary>
        /// The shipped menu holds no groups, so dtP is empty, but its schema must still give the
        /// dialogs their string and byte[] columns.
        /// </summary>
        [Fact]
        public void ShippedMenuIsReadByReadParentsWithTheDialogsColumns()
        {
            clsData clsD = new clsData();
            clsD.ReadParents();

            Assert.Equal(0, clsD.dtP.Rows.Count);
            foreach (string column in new[] { "id", "description", "url", "parameters", "parent_id", "windowtitle", "macro" })
            {
                Assert.Equal(typeof(string), clsD.dtP.Columns[column].DataType);
            }
            Assert.Equal(typeof(byte[]), clsD.dtP.Columns["icon_small"].DataType);
            Assert.Equal(typeof(byte[]), clsD.dtP.Columns["icon_large"].DataType);
        }

        /// <summary>
        /// Traced: the group is saved; Editor goes under the group and Orphan under Editor, which
        /// is no group. After the save only two rows remain, the group and Editor.
        /// </summary>
        [Fact]
        public void SaveKeepsEntriesUnderGroupsAndDropsEntriesUnderNonGroups()
        {
            clsData first = Load();
            // Not ASCII, so the file's utf-8 declaration must match what File.WriteAllText writes.
            string groupId = AddRow(first, "Werkzeug – Café", null, DBNull.Value)["id"].ToString();
            first.SaveMenu();

            clsData second = Load();
            DataRow item = AddRow(second, "Editor", "notepad.exe", groupId);
            AddRow(second, "Orphan", "calc.exe", item["id"]);
            second.SaveMenu();

            DataTable read = Load().dtM;
            Assert.Equal(2, read.Rows.Count);
            Assert.Equal("Werkzeug – Café", read.Rows.Find(groupId)["description"]);
            DataRow readItem = read.Rows.Find(item["id"]);
            Assert.Equal(groupId, readItem["parent_id"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, readItem["icon_small"]);
        }

        /// <summary>
        /// Three rows are saved. Editor is then renamed and moved under Tools, and Calculator is
        /// deleted, so two rows are read back.
        /// </summary>
        [Fact]
        public void EditedAndRemovedEntriesAreSaved()
        {
            clsData first = Load();
            string groupId = AddRow(first, "Tools", null, DBNull.Value)["id"].ToString();
            string editedId = AddRow(first, "Editor", "notepad.exe", DBNull.Value)["id"].ToString();
            string removedId = AddRow(first, "Calculator", "calc.exe", DBNull.Value)["id"].ToString();
            first.SaveMenu();

            clsData second = Load();
            DataRow edited = second.dtM.Rows.Find(editedId);
            edited.BeginEdit();
            edited["description"] = "Notepad";
            edited["parent_id"] = groupId;
            edited.EndEdit();
            second.dtM.Rows.Find(removedId).Delete();
            second.SaveMenu();

            DataTable read = Load().dtM;
            Assert.Equal(2, read.Rows.Count);
            Assert.Equal("Notepad", read.Rows.Find(editedId)["description"]);
            Assert.Equal(groupId, read.Rows.Find(editedId)["parent_id"]);
            Assert.Null(read.Rows.Find(removedId));
        }
    }
}
