/*
 * Loads and saves the menu data, a DataSet serialized as XML in the user's roaming
 * application-data folder under "Radial menu". ReadMenu puts the first table in dtM for editing,
 * keyed on id, and can restore a backup file if reading fails. ReadParents reads the same file
 * again into a separate dtP, whose default view lists only rows without a URL, sorted by id for
 * lookups. SaveMenu commits dtM, deletes rows whose parent is missing from that view, and writes
 * the whole DataSet back. ReadParents must therefore run before SaveMenu.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using System.Windows;

namespace RadialMenu_C
{
    class clsData
    {
        
        /// <summary>
        /// ds owns dtM after ReadMenu, so saving ds persists edits to dtM. dtP belongs to a
        /// separate DataSet and is never written back.
        /// </summary>
        public DataSet ds = new DataSet();
        public DataTable dt = new DataTable();
        public DataTable dtP = new DataTable();
        public DataTable dtM = new DataTable();

        public double _RadialMenuHeight = 350;

        clsUtilities clsU = new clsUtilities();

        /// <summary>
        /// Any non-empty query returns null at once. Only the empty default reads the file.
        /// </summary>
        public DataTable ReadMenu(string query="")
        {

            if (query == "")
            {
                FileStream fs = null;
                try
                {

                    XmlSerializer serializer = new XmlSerializer(typeof(DataSet));
                    fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\" + "rmenu_data.xml", FileMode.Open);
                    this.ds = (DataSet)serializer.Deserialize(fs);
                    fs.Close();

                    // The first table is taken as the menu table, with id made its primary key so
                    // Rows.Find works.
                    this.dtM = ds.Tables[0]; ;
                    dtM.PrimaryKey = new DataColumn[] { dtM.Columns["id"] };
                    // The windowtitle and macro columns are added when a file lacks them, so code
                    // that reads them finds them present.
                    if (!dtM.Columns.Contains("windowtitle"))
                    {
                        dtM.Columns.Add("windowtitle");
                    }
                    if (!dtM.Columns.Contains("macro"))
                    {
                        dtM.Columns.Add("macro");
                    }
                    return dtM;
                }
                catch (Exception)
                {
                    // The inner catch also covers fs still being null when opening the file itself
                    // failed.
                    try
                    {
                        fs.Close();
                    }
                    catch
                    {

                    }
                    var messageBoxResult = MessageBox.Show("Something went wrong reading the menu items. Do you want to load the last succesfull loaded data file?", "Error reading data file", MessageBoxButton.YesNo);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\";
                        // With the user's consent, the backup file is copied over the main file
                        // and then read. The restored data becomes the current data file.
                        File.Copy(strPath + "rmenu_data_bck.xml", strPath + "rmenu_data.xml", true);
                        

                        XmlSerializer serializer = new XmlSerializer(typeof(DataSet));
                        fs = new FileStream(strPath + "rmenu_data_bck.xml", FileMode.Open);
                        try
                        {
                            this.ds = (DataSet)serializer.Deserialize(fs);
                        }
                        finally
                        {
                            fs.Close();
                        }
                        this.dtM = ds.Tables[0]; ;
                        dtM.PrimaryKey = new DataColumn[] { dtM.Columns["id"] };
                        return dtM;

                    }
                    // Returns null when the user declines recovery, leaving dtM as it was.
                    return null;
                    
                }


            }
            else
            {
               return null; 
            }
        }
             

        /// <summary>
        /// Reads the data file again into a new DataSet, so dtP is independent of dtM and reflects
        /// the file as it was when this ran. The file is closed even if deserialization throws.
        /// </summary>
        public void ReadParents()
        {
            DataSet ds = new DataSet();

            FileStream fs = null;
            XmlSerializer serializer = new XmlSerializer(typeof(DataSet));
            fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\" + "rmenu_data.xml", FileMode.Open);
            try
            {
                ds = (DataSet)serializer.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }

            this.dtP = ds.Tables[0]; ;
            dtP.PrimaryKey = new DataColumn[] { dtP.Columns["id"] };
            // Sorting by id is what lets DefaultView.Find look up a parent by its id, both here in
            // SaveMenu and in the windows.
            dtP.DefaultView.Sort = "id";
            // Only rows without a URL, the groups, stay in the view, so only they can be chosen as
            // parents or count as existing parents.
            dtP.DefaultView.RowFilter = "url is null";
            if (!dtP.Columns.Contains("windowtitle"))
            {
                dtP.Columns.Add("windowtitle");
            }
            if (!dtP.Columns.Contains("macro"))
            {
                dtP.Columns.Add("macro");
            }


        }

    

        /// <summary>
        /// Must run after ReadParents, since the parent check uses dtP's view.
        /// </summary>
        public void SaveMenu()
        {
            // The first AcceptChanges removes rows already marked deleted and makes the rest
            // Unchanged. Deleting in the loop then only marks rows instead of removing them, so
            // the foreach over Rows keeps working.
            dtM.AcceptChanges();
            //checking if the parent still exists:

            foreach (System.Data.DataRow dr in dtM.Rows)
            {
                string strParentId = dr["parent_id"].ToString();
                if (strParentId != "")
                {
                    // A parent id not found among the groups in dtP's view deletes the row. A
                    // top-level row, with an empty parent_id, is always kept.
                    if (dtP.DefaultView.Find(strParentId) == -1)
                    {
                        dr.Delete();
                    }


                }
                

            }

            // The second AcceptChanges removes the rows marked by the loop before the DataSet is
            // serialized.
            dtM.AcceptChanges();
            dt.TableName = "rmenudata";
            dt.AcceptChanges();
            ds.AcceptChanges();



            

            // The whole DataSet is converted through ToXml and overwrites the data file in one
            // write.
            string xml = this.ds.ToXml();

            File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Radial menu\\" + "rmenu_data.xml", xml);


        }

    }
}
