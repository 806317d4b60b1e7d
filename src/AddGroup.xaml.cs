/*
 * Lets the user add, rename, re-parent or delete a menu group, which is a menu row saved without a
 * URL. The constructor loads the menu table and the group list and binds the parent combo box to
 * the groups view. Setting itemID after construction loads an existing row into the form and shows
 * Remove. Without it, OK adds a new row. OK checks the input, writes the row into clsD.dtM and
 * calls SaveMenu, so each change is written to the data file before the window closes.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Runtime.InteropServices;

namespace RadialMenu_C
{
    /// <summary>
    /// Interaction logic for AddGroup.xaml
    /// </summary>
    public partial class AddGroup : Window
    {
        /// <summary>
        /// Each window creates its own clsData, so the tables it edits are a fresh copy read from
        /// the data file by Init.
        /// </summary>
        clsData clsD = new clsData();
        clsUtilities clsU = new clsUtilities();
        /// <summary>
        /// The row being edited: set by FindItemById or FindItem for an existing group, or by
        /// btnOk_Click for a new one. Remove and the edit path rely on it.
        /// </summary>
        DataRow dRow;

        private string _Description;
        /// <summary>
        /// Null means add mode. Any value set through itemID switches OK to editing the matching
        /// row.
        /// </summary>
        private string _itemID;



        public AddGroup()
        {
            InitializeComponent();
            Init();
            
        }

        #region methods

        /// <summary>
        /// The menu must be read before itemID is set, because FindItemById searches clsD.dtM,
        /// which ReadMenu fills.
        /// </summary>
        private void Init()
        {
            
            clsD.ReadMenu();
            clsD.ReadParents();
            txtDescription.MaxLength = 50;
            
           
            // The combo box uses the groups view that ReadParents filters and sorts, so its items
            // and indexes follow that view.
            cmbParent.ItemsSource = clsD.dtP.DefaultView;
            cmbParent.DisplayMemberPath = "description";
            cmbParent.SelectedValuePath = "id";


            // Remove stays hidden in add mode. FindItemById shows it once an existing row is
            // found.
            btnRemove.Visibility = System.Windows.Visibility.Hidden;

        }

        

        #endregion

        #region eventhandlers
        /// <summary>
        /// DragMove throws unless the left button is down, hence the button check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }



        /// <summary>
        /// Validation shows one message at a time: an empty description is reported first, and the
        /// self-parent check runs only when a description is present.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Boolean bOk = true;
            if (txtDescription.Text == string.Empty)
            {
                MessageBox.Show("The description value is mandatory.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }
            else if (_itemID != null && cmbParent.SelectedValue != null && cmbParent.SelectedValue.ToString() == _itemID)
            {
                MessageBox.Show("A group can't be its own parent.", "Validation warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                bOk = false;
            }
           
            if (bOk)
            {
                // The duplicate-name check runs only for new groups. Renaming an existing group
                // skips it.
                if (_itemID == null )
                {
                    // The comparison ignores case and scans every row of dtP's table, not only the
                    // filtered view. With an existing "Tools", a new "tools" is rejected and the
                    // window stays open.
                    foreach (DataRow dr in clsD.dtP.Rows)
                    {
                        if (string.Equals(((string)dr["Description"]).ToLower(),txtDescription.Text.ToLower()))
                        {
                            MsgBox msg = new MsgBox();
                            msg.Show("Attention", "A group already exists with this name.",MsgBox.btnType.btnOk);

                           return;
                        }
                    }

                    // New groups get a fresh Guid as their key, matching the primary key that
                    // ReadMenu sets on the id column.
                    dRow = clsD.dtM.NewRow();
                    dRow["id"] = Guid.NewGuid();
                    dRow["description"] = txtDescription.Text;
                    if (cmbParent.SelectedValue != null)
                    {
                        // The parent id comes from the selected DataRowView of the groups view. No
                        // selection stores DBNull, which makes the group top-level.
                        DataRowView drvParent = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = drvParent["id"];
                    }
                    else
                    {
                        dRow["parent_id"] = DBNull.Value;
                    }
                    // Leaving URL and the icons without a value lets ReadParents' "url is null"
                    // filter list this row as a group.
                    dRow["URL"] = null;
                    dRow["icon_small"] = null;
                    dRow["icon_large"] = null;

                    clsD.dtM.Rows.Add(dRow);
                    clsD.SaveMenu();
                }
                else
                {
                    // BeginEdit and EndEdit group the description and parent changes into one edit
                    // of the row found when itemID was set.
                    dRow.BeginEdit();
                    dRow["description"] = txtDescription.Text;
                    if (cmbParent.SelectedValue != null)
                    {
                        DataRowView drvParent = cmbParent.SelectedItem as DataRowView;
                        dRow["parent_id"] = drvParent["id"];
                    }
                    else
                    {
                        dRow["parent_id"] = DBNull.Value;
                    }
                  
                    
                    dRow.EndEdit();
                    clsD.SaveMenu();
                }
                this.Close();
            }

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Delete only marks the row. The AcceptChanges inside SaveMenu removes it before the file
        /// is written.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (itemID != "")
            {
                if (new MsgBox().Show("Remove item", "Are you sure you want to remove this item?", MsgBox.btnType.btnYesNo))
                {
                    dRow.Delete();
                    clsD.SaveMenu();
                    this.Close();
                }



            }
        }



        



        #endregion

        #region properties
        /// <summary>
        /// Setting Description looks up a row by that exact, case-sensitive text through FindItem.
        /// Unlike itemID, it does not change _itemID.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                FindItem();
            }
        }

        /// <summary>
        /// Setting this after construction loads the row with that key into the form through
        /// FindItemById.
        /// </summary>
        public string itemID
        {
            get { return _itemID.ToString(); }
            set
            {
                _itemID = value;
                FindItemById();
            }
        }

        

        /// <summary>
        /// Takes the first row of dtM whose description equals _Description exactly. It fills only
        /// the text box, not the parent selection.
        /// </summary>
        private void FindItem()
        {
            foreach (System.Data.DataRow dr in clsD.dtM.Rows)
            {
                string strDescription = (string)dr["Description"];
                if (string.Equals(strDescription, _Description))
                {
                    txtDescription.Text = dr["Description"].ToString();

                    dRow = dr;
                    break;
                }
            }


        }

        /// <summary>
        /// Rows.Find relies on the primary key ReadMenu put on id. If no row matches, the form
        /// stays as it was and Remove stays hidden.
        /// </summary>
        private void FindItemById()
        {
            dRow = clsD.dtM.Rows.Find(_itemID);
            if (dRow != null)
            {
                txtDescription.Text = dRow["Description"].ToString();

                // Selecting by value matches parent_id against the combo's id column. A DBNull
                // parent leaves no selection.
                cmbParent.SelectedValue = dRow["parent_id"];
                btnRemove.Visibility = System.Windows.Visibility.Visible;

            }
        }




        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }




    }
}
