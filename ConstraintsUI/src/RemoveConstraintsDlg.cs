/*
 * Shows a modal dialog listing constraints for a set of ids and deletes the ones the user leaves
 * checked. ShowRemovedConstraintsDialog is the named-callback entry: it resolves the document from
 * its runtime serial number and builds the dialog. The constructor fills a grid with one row for
 * each id that DocumentConstraints can resolve. OK removes the checked rows' constraints inside
 * one undo record, and Cancel just closes.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ConstraintsUI
{
    class RemoveConstraintsDlg : Dialog
    {
        private Label instructionsLabel;
        private GridView constraintsView;

        /// <summary>
        /// Each row holds three values. Index 0 is the Delete flag bound to the checkbox column,
        /// and index 1 is the name shown in the text column. Index 2 is the constraint id, which no
        /// column displays but OK reads to find the constraint.
        /// </summary>
        private ObservableCollection<GridItem> constraintItems;

        private Button okBtn = new Button();
        private Button cancelBtn = new Button();

        Rhino.RhinoDoc doc;

        public RemoveConstraintsDlg(System.Guid[] idsToCheck, Rhino.RhinoDoc doc)
        {
            Title = "Remove Constraints";
            Icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.ConnectionsWindowsSvg, new Size(32, 32));
            this.doc = doc;

            instructionsLabel = new Label();
            instructionsLabel.Text = "These constraints reference a deleted object. Select constraints to delete.";

            constraintsView = new GridView();
            constraintItems = new ObservableCollection<GridItem>();

            // Editable lets the checkbox write its state back into row value 0, which OkBtn_Click
            // reads.
            constraintsView.Columns.Add(new GridColumn
            {
                DataCell = new CheckBoxCell(0),
                HeaderText = "Delete",
                Editable = true
            });
            constraintsView.Columns.Add(new GridColumn { DataCell = new TextBoxCell(1), HeaderText = "Constraints", Editable = false, Expand = true });

            var drawingLayout = new TableLayout
            {
                Padding = new Padding(2),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(instructionsLabel),
                    new TableRow(constraintsView),
                    new TableRow(new TableLayout
                    {
                        Padding = new Padding(2),
                        Spacing = new Size(5, 5),
                        Rows = { new TableRow(new TableCell(cancelBtn, true), new TableCell(okBtn, true)) }
                    })
                }
            };

            Content = drawingLayout;

            okBtn.Text = "OK";

            cancelBtn.Text = "Cancel";

            okBtn.Click += OkBtn_Click;
            cancelBtn.Click += CancelBtn_Click;

            var docConstraints = new DocumentConstraints(doc);

            foreach (var item in idsToCheck)
            {
                var constraint = docConstraints.ConstraintFromId(item);
                // Ids that no longer resolve to a constraint get no row, so the list can be
                // shorter than idsToCheck.
                if (constraint == null)
                    continue;

                // Rows start checked, so pressing OK without changes deletes every listed
                // constraint.
                constraintItems.Add(new GridItem(new object[] { true, constraint.Name, constraint.Id }));
            }

            constraintsView.DataStore = constraintItems;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // All removals happen between BeginUndoRecord and EndUndoRecord, with AddUndo called
            // before them, so they are grouped in one undo record.
            var undoSerial = doc.BeginUndoRecord("Remove connections for deleted objects");

            var docConstraints = new DocumentConstraints(doc);
            docConstraints.AddUndo();

            foreach (var item in constraintItems)
            {
                // The pattern checks skip any row whose flag is not a true bool or whose value 2
                // is not a Guid.
                if (item.Values[0] is bool delete && delete &&
                    item.Values[2] is System.Guid id)
                {
                    var constraint = docConstraints.ConstraintFromId(id);
                    if (constraint.Constraints != null)
                        constraint.Constraints.Remove(id);
                }
            }

            doc.EndUndoRecord(undoSerial);

            Close();
        }

        public static void ShowRemovedConstraintsDialog(object sender, Rhino.Runtime.NamedParametersEventArgs args)
        {
            // Nothing is shown when docSerial is missing, when constraintIds are missing, or when
            // no document has that serial.
            if (!args.TryGetUnsignedInt("docSerial", out uint docSerial))
                return;

            var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(docSerial);
            Guid[] ids;
            if (args.TryGetGuids("constraintIds", out ids) && doc != null)
                new RemoveConstraintsDlg(ids, doc).ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
        }
    }
}
