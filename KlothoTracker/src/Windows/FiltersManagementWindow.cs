/*
 * Edits the named sets of allowed groups through the shared COGroupsManager and keeps two lists in
 * step with it: the filters list is rebuilt on OnFiltersChanged and the groups checklist on
 * OnCOGroupsChanged. Picking a filter copies its name into the text box and ticks the groups it
 * allows. Add and Change send the typed name with a fresh list of the ticked groups, and a false
 * result shows KlothoTrackerError's message in a box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using KlothoTracker.Controller;
using KlothoTracker.Model;
using KlothoTracker.Utility;

namespace KlothoTracker.Windows
{
    /// <summary>
    /// Lists the CO groups filters and adds, changes and deletes them through the COGroupsManager,
    /// which saves the filters file after each change.
    /// </summary>
    public class FiltersManagementWindow : Form
    {
        /// <summary>
        /// Taken from the tracker at construction and not disposed here.
        /// </summary>
        private COGroupsManager coGroupsManager;

        public FiltersManagementWindow(KlothoTrackerMain klothoTracker)
        {
            this.coGroupsManager = klothoTracker.COGroupsManager;
            this.InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                this.Icon = KlothoTrackerMain.KlothoIcon;
            }

            refreshFilters();
            // Both lists are filled before subscribing, so the form opens with current data even
            // if no change event follows.
            refreshGroups();
            // Detached again in OnFormClosed.
            this.coGroupsManager.OnFiltersChanged += refreshFilters;
            // Groups are watched too, since adding, renaming or deleting a group changes the rows
            // of the checklist.
            this.coGroupsManager.OnCOGroupsChanged += refreshGroups;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Both handlers come off together; otherwise the manager's events would keep the
            // closed form alive and update its disposed controls.
            coGroupsManager.OnFiltersChanged -= refreshFilters;
            coGroupsManager.OnCOGroupsChanged -= refreshGroups;
            base.OnFormClosed(e);
        }

        private void refreshFilters()
        {
            // The rebuild drops the selection, while the name box and the ticks keep what was last
            // shown.
            this.filtersListBox.Items.Clear();
            foreach (string filter in coGroupsManager.GetPossibleFilters)
            {
                // The manager rebuilds the "All" filter itself.
                if (filter != COGroupsManager.AllFilterName)
                {
                    this.filtersListBox.Items.Add(filter);
                }
            }
        }

        private void refreshGroups()
        {
            this.groupsCheckedListBox.Items.Clear();
            foreach (string coGroup in coGroupsManager.GetPossibleGroups)
            {
                if (coGroup != COGroupsManager.UnknownCOGroupName)
                {
                    this.groupsCheckedListBox.Items.Add(coGroup);
                }
            }
            // Clearing the checklist loses its ticks, so they are set again from the selected
            // filter; ticks not yet sent with Add or Change are lost whenever the groups change.
            checkAllowedGroups();
        }

        /// <summary>
        /// Ticks the groups the selected filter allows.
        /// </summary>
        private void checkAllowedGroups()
        {
            // SelectedItem is null when no filter is selected; whenever GetFilter returns null,
            // every group is unticked.
            COGroupsFilter filter = coGroupsManager.GetFilter((string)this.filtersListBox.SelectedItem);
            for (int i = 0; i < this.groupsCheckedListBox.Items.Count; i++)
            {
                // Example: a filter allowing only A, with groups A and B listed, ticks A and
                // unticks B.
                this.groupsCheckedListBox.SetItemChecked(i, filter != null && filter.IsGroupAllowed((string)this.groupsCheckedListBox.Items[i]));
            }
        }

        /// <summary>
        /// A new list each time, since the filter keeps the list it is given.
        /// </summary>
        private IList<string> allowedGroups()
        {
            // CheckedItems holds the ticked groups in list order; with none ticked the result is
            // an empty list, not null.
            return this.groupsCheckedListBox.CheckedItems.Cast<string>().ToList();
        }

        private void showErrorIfFailed(bool success)
        {
            if (!success)
            {
                Logging.LogAndMessageBox(KlothoTrackerError.GetMessage(), LogLevel.ERROR);
            }
        }

        #region UI EVENTS

        private void filtersListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection leaves the name and the ticks as they are.
            if (this.filtersListBox.SelectedItem != null)
            {
                this.nameBox.Text = (string)this.filtersListBox.SelectedItem;
                checkAllowedGroups();
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Adds a new filter from the typed name and ticks whatever is selected, so a shown
            // filter can be copied under another name.
            showErrorIfFailed(coGroupsManager.AddFilter(this.nameBox.Text, allowedGroups()));
        }

        private void changeButton_Click(object sender, EventArgs e)
        {
            if (this.filtersListBox.SelectedItem != null)
            {
                // The selected name finds the filter and the typed name replaces it, so this
                // renames it and resets its allowed groups.
                showErrorIfFailed(coGroupsManager.ChangeFilter((string)this.filtersListBox.SelectedItem, this.nameBox.Text, allowedGroups()));
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (this.filtersListBox.SelectedItem != null)
            {
                coGroupsManager.DeleteFilter((string)this.filtersListBox.SelectedItem);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region UI FORM INITIALIZATION

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CheckOnClick lets a single click toggle a tick instead of first selecting the row.
        /// </summary>
        private void InitializeComponent()
        {
            this.filtersListBox = new System.Windows.Forms.ListBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameBox = new System.Windows.Forms.TextBox();
            this.groupsLabel = new System.Windows.Forms.Label();
            this.groupsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.addButton = new System.Windows.Forms.Button();
            this.changeButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // filtersListBox
            // 
            this.filtersListBox.Location = new System.Drawing.Point(12, 12);
            this.filtersListBox.Name = "filtersListBox";
            this.filtersListBox.Size = new System.Drawing.Size(150, 134);
            this.filtersListBox.TabIndex = 0;
            this.filtersListBox.SelectedIndexChanged += new System.EventHandler(this.filtersListBox_SelectedIndexChanged);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(170, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.Text = "Name";
            // 
            // nameBox
            // 
            this.nameBox.Location = new System.Drawing.Point(170, 31);
            this.nameBox.Name = "nameBox";
            this.nameBox.Size = new System.Drawing.Size(198, 20);
            this.nameBox.TabIndex = 1;
            // 
            // groupsLabel
            // 
            this.groupsLabel.AutoSize = true;
            this.groupsLabel.Location = new System.Drawing.Point(170, 58);
            this.groupsLabel.Name = "groupsLabel";
            this.groupsLabel.Size = new System.Drawing.Size(80, 13);
            this.groupsLabel.Text = "Allowed groups";
            // 
            // groupsCheckedListBox
            // 
            this.groupsCheckedListBox.CheckOnClick = true;
            this.groupsCheckedListBox.Location = new System.Drawing.Point(170, 74);
            this.groupsCheckedListBox.Name = "groupsCheckedListBox";
            this.groupsCheckedListBox.Size = new System.Drawing.Size(198, 64);
            this.groupsCheckedListBox.TabIndex = 2;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(12, 155);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // changeButton
            // 
            this.changeButton.Location = new System.Drawing.Point(93, 155);
            this.changeButton.Name = "changeButton";
            this.changeButton.Size = new System.Drawing.Size(75, 23);
            this.changeButton.TabIndex = 4;
            this.changeButton.Text = "Change";
            this.changeButton.UseVisualStyleBackColor = true;
            this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Location = new System.Drawing.Point(174, 155);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 5;
            this.deleteButton.Text = "Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(293, 155);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // FiltersManagementWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 190);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.changeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.groupsCheckedListBox);
            this.Controls.Add(this.groupsLabel);
            this.Controls.Add(this.nameBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.filtersListBox);
            this.Name = "FiltersManagementWindow";
            this.Text = "Filters Management";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox filtersListBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameBox;
        private System.Windows.Forms.Label groupsLabel;
        private System.Windows.Forms.CheckedListBox groupsCheckedListBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button changeButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button closeButton;

        #endregion
    }
}
