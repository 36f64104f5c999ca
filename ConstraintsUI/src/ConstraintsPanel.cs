/*
 * Shows the constraint sets of one Rhino document as a tree, with a button row above it and,
 * beside it, the detail panel of the selected item. Rhino drives the lifecycle: PanelShown stores
 * the document serial, attaches the UI and watcher handlers through Enable, and rebuilds the tree.
 * PanelHidden and PanelClosing clear the selection and detach everything. Watcher events for the
 * same document rebuild the tree from DocumentConstraints. The add, delete, move and sketch
 * buttons change the document model first, through Rhino commands or DocumentConstraints. The tree
 * is then patched locally or rebuilt, and the prior selection is restored by id where the code
 * does so.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ConstraintsUI.Commands;
using ConstraintsUI.ConstraintsSDK;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using Binding = Eto.Forms.Binding;
using ButtonMenuItem = Eto.Forms.ButtonMenuItem;
using Button = Eto.Forms.Button;
using Command = Rhino.Commands.Command;
using ContextMenu = Eto.Forms.ContextMenu;
using Control = Eto.Forms.Control;
using Cursor = Eto.Forms.Cursor;
using EtoExtensions = Rhino.UI.EtoExtensions;
using Math = System.Math;
using MouseEventArgs = Eto.Forms.MouseEventArgs;
using Panel = Eto.Forms.Panel;
using Size = System.Drawing.Size;
using TableCell = Eto.Forms.TableCell;
using Utils = ConstraintsUI.Utils;

namespace ConstraintsUI
{
	/// <summary>
	/// Rhino identifies a registered panel by the Guid on its class, so this value must stay fixed
	/// for the panel to be found again.
	/// </summary>
	[Guid("4A985C3A-AD29-4F8D-927F-6629DD8D355A")]
	public class ConstraintsPanel : Panel, IPanel
	{
		/// <summary>
		/// Pixel size of the toolbar button images, also used as the add button height.
		/// </summary>
		private const int buttonImageSize = 16;
		private const int constraintIconSize = 18;

		/// <summary>
		/// Runtime serial of the document the panel shows; each lifecycle call overwrites it.
		/// Watcher handlers compare against it to ignore other documents, and BuildCollection loads
		/// from it.
		/// </summary>
		private uint DocSerialNumber;

		private TreeGridView constraintsView;
		private TreeGridItemCollection constraintsCollection;
		private readonly Panel constraintUiHolder;
		private Button showWidgetButton;
		private readonly Panel showWidgetButtonPanel;
		private readonly ImageButton createSketchButton;

		private readonly AddButtonEx addConstraintButton;

		private readonly ImageButton upButton;
		private readonly ImageButton downButton;
		private readonly ImageButton deleteButton;

		/// <summary>
		/// Guid.Empty when nothing is selected or the selection is not a
		/// ConstraintsManagerItemBase.
		/// </summary>
		public Guid SelectedConstraint => SelectedItem?.Id ?? Guid.Empty;
		public ConstraintsManagerItemBase SelectedItem => constraintsView.SelectedItem as ConstraintsManagerItemBase;
		/// <summary>
		/// The detail control of the selected item, or null. It is reset on every selection change
		/// and refreshed when the selected constraint changes.
		/// </summary>
		public ConstraintPanelBase ActivePanel { get; private set; }

		private readonly List<ConstraintsManagerItemBase> setItems;

		public ConstraintsPanel()
		{
			constraintsView = new TreeGridView();

			constraintsCollection = new TreeGridItemCollection();

			// Create a panel to hold constraint-specific UI
			constraintUiHolder = new Panel();

			showWidgetButton = new Button {Text = "Show Widget"};

			showWidgetButtonPanel = new Panel();

			createSketchButton = new ImageButton();

			addConstraintButton = new AddButtonEx
			{
				Height = buttonImageSize,
				Width = 22,
				ToolTip = "Add constraint"
			};

			upButton = new ImageButton();

			downButton = new ImageButton();

			deleteButton = new ImageButton();

			setItems = new List<ConstraintsManagerItemBase>();

			// The view
			constraintsView.AllowMultipleSelection = false;
			constraintsView.ShowHeader = false;

			// add a column to the grid
			var col = new GridColumn
			{
				DataCell = new ImageTextCell
				{
					TextBinding = Binding.Delegate<ConstraintsManagerItemBase, string>(
						c => c.Name, (c, s) => c.Name = s),
					ImageBinding = Binding.Delegate<ConstraintsManagerItemBase, Image>(
						c => c.Image)
				},
				Expand = true,
				Editable = true,
				Sortable = false
			};

			// Up, down and delete start disabled because nothing is selected yet; RefreshButtonRow
			// enables them on selection.
			createSketchButton.Image = Utils.SvgImageFromResource(ResourceIds.Svg_SketchConstraintsSvg, buttonImageSize);

			EnableUpButton(false);

			EnableDownButton(false);

			EnableDeleteButton(false);

			createSketchButton.ToolTip = "Create constraint sketch";

			upButton.ToolTip = "Move up";

			downButton.ToolTip = "Move down";

			deleteButton.ToolTip = "Delete";

			constraintsView.Columns.Add(col);

			// Binds the still-empty collection, so the view has a data store before the first
			// BuildCollection.
			RefreshDataStore();

			// Create a vertical splitter
			var verticalSplitter = new CustomSplitter();

			// Create left-side panel with a label and list box
			var leftPanel = new Panel
			{
				Content = new TableLayout
				{
					Padding = new Padding(2),
					Rows =
					{
						new TableRow(
							new TableCell
							{
								Control = new TableLayout
								{
									Rows =
									{
										new TableRow(
											createSketchButton,
											addConstraintButton,
											deleteButton,
											upButton,
											downButton,
											null
										)
										{ ScaleHeight = false }
									}
								}
							})
						{ ScaleHeight = false },
						new TableRow(new TableCell(constraintsView)) { ScaleHeight = true }
					}
				}
			};

			verticalSplitter.Panel1 = leftPanel;
			verticalSplitter.Panel1MinimumSize = 100;

			// Create right-side panel with a dynamic control
			var rightPanel = new Panel
			{
				Content = new TableLayout
				{
					Padding = new Padding(2),
					Spacing = new Eto.Drawing.Size(5, 5),
					Rows =
					{
						new TableRow(new TableCell(showWidgetButtonPanel, false) { ScaleWidth = true }),
						new TableRow(new TableCell(constraintUiHolder))
					}
				}
			};

			verticalSplitter.Panel2 = rightPanel;
			verticalSplitter.Panel2MinimumSize = 100;

			verticalSplitter.Orientation =
				Orientation.Vertical;

			// Set the splitter as the content of this panel
			Content = verticalSplitter;
		}

		public void PanelClosing(uint documentSerialNumber,
			bool onCloseDocument)
		{
			DocSerialNumber = documentSerialNumber;

			// Clearing the selection also removes the detail control's widget button, so a stale
			// item is not shown when the panel returns.
			UnselectAll();

			Enable(false);
		}

		public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
		{
			DocSerialNumber = documentSerialNumber;

			UnselectAll();

			Enable(false);
		}

		public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
		{
			DocSerialNumber = documentSerialNumber;

			Enable(true);

			// Enable runs before the build, so changes made to the document while the panel was
			// hidden show up here.
			BuildCollection();
		}

		/// <summary>
		/// Discards the whole tree and re-adds every constraint set of the current document in
		/// enumeration order. Expansion and selection are lost, so callers that care save the
		/// selected id first and call TrySelect afterwards.
		/// </summary>
		private void BuildCollection()
		{
			Clear();

			foreach (var set in new DocumentConstraints(DocSerialNumber))
			{
				AddConstraints(set);
			}
		}

		/// <summary>
		/// Both flags make Enable and EnableUiEvents idempotent, so repeated calls never subscribe
		/// a handler twice or unsubscribe one that is not attached.
		/// </summary>
		private bool eventWatchersEnabled;
		private bool uiEventsAttached;

		public void Enable(bool enable)
		{
			// UI events follow the same on/off switch as the document watchers.
			EnableUiEvents(enable);

			if (enable && !eventWatchersEnabled)
			{
				ConstraintsEventWatcher.OnConstraintAdded += ConstraintsEventWatcher_OnConstraintAdded;
				ConstraintsEventWatcher.OnConstraintRemoved += ConstraintsEventWatcher_OnConstraintRemoved;
				ConstraintsEventWatcher.OnConstraintChanged += ConstraintsEventWatcher_OnConstraintChanged;
				ConstraintsEventWatcher.OnConstraintsChanged += ConstraintsEventWatcher_OnConstraintsChanged;
				ConstraintsEventWatcher.OnConstraintsAdded += ConstraintsEventWatcher_OnConstraintsAdded;
				ConstraintsEventWatcher.OnConstraintsRemoved += ConstraintsEventWatcher_OnConstraintsRemoved;
				eventWatchersEnabled = true;
			}
			else if (!enable && eventWatchersEnabled)
			{
				ConstraintsEventWatcher.OnConstraintAdded -= ConstraintsEventWatcher_OnConstraintAdded;
				ConstraintsEventWatcher.OnConstraintRemoved -= ConstraintsEventWatcher_OnConstraintRemoved;
				ConstraintsEventWatcher.OnConstraintChanged -= ConstraintsEventWatcher_OnConstraintChanged;
				ConstraintsEventWatcher.OnConstraintsChanged -= ConstraintsEventWatcher_OnConstraintsChanged;
				ConstraintsEventWatcher.OnConstraintsAdded -= ConstraintsEventWatcher_OnConstraintsAdded;
				ConstraintsEventWatcher.OnConstraintsRemoved -= ConstraintsEventWatcher_OnConstraintsRemoved;
				eventWatchersEnabled = false;
			}
		}

		private void ConstraintsEventWatcher_OnConstraintsChanged(object sender, ConstraintsEventArgs e)
		{
			if (e.Constraints.DocSerialNumber != DocSerialNumber)
				return;

			// The rebuild replaces every tree item, so the selection is kept as an id and looked
			// up again in the new items.
			var curId = SelectedConstraint;

			BuildCollection();

			TrySelect(curId);
		}

		private void ConstraintsEventWatcher_OnConstraintAdded(object sender, ConstraintEventArgs e)
		{
			if (e.Constraints.DocSerialNumber != DocSerialNumber)
				return;

			BuildCollection();
		}

		private void ConstraintsEventWatcher_OnConstraintRemoved(object sender, ConstraintEventArgs e)
		{
			if (e.Constraints.DocSerialNumber != DocSerialNumber)
				return;

			BuildCollection();
		}

		private void ConstraintsEventWatcher_OnConstraintChanged(object sender, ConstraintEventArgs e)
		{
			// This handler does not compare document serials. It acts only when the changed
			// constraint is the selected one, and it refreshes the detail panel in place instead
			// of rebuilding the tree.
			if (SelectedConstraint != e.Constraint.Id)
				return;

			// This is where constraints update their ui.

			ActivePanel.Refresh();
		}

		private void ConstraintsEventWatcher_OnConstraintsAdded(object sender, ConstraintsEventArgs e)
		{
			if (e.Constraints.DocSerialNumber != DocSerialNumber)
				return;

			BuildCollection();
		}

		private void ConstraintsEventWatcher_OnConstraintsRemoved(object sender, ConstraintsEventArgs e)
		{
			if (e.Constraints.DocSerialNumber != DocSerialNumber)
				return;

			BuildCollection();
		}

		private void RefreshDataStore()
		{
			// Reassigns the same collection so the TreeGridView reloads it after items were added,
			// removed or swapped.
			constraintsView.DataStore = constraintsCollection;
		}

		/// <summary>
		/// Used both by the lifecycle and, temporarily, by TryDeleteConstraint, which detaches
		/// these handlers while it changes the tree.
		/// </summary>
		public void EnableUiEvents(bool enable)
		{
			if (enable && !uiEventsAttached)
			{
				constraintsView.SelectedItemChanged += ConstraintsView_SelectedItemChanged;
				constraintsView.KeyDown += ConstraintsView_KeyDown;
				addConstraintButton.MouseUp += AddConstraintButton_MouseUp;
				createSketchButton.Click += CreateSketchButton_Click;
				upButton.Click += UpButton_Click;
				downButton.Click += DownButton_Click;
				deleteButton.Click += DeleteButton_Click;
				showWidgetButton.Click += ShowWidgetButton_Click;
				uiEventsAttached = true;
			}
			else if (!enable && uiEventsAttached)
			{
				constraintsView.SelectedItemChanged -= ConstraintsView_SelectedItemChanged;
				constraintsView.KeyDown -= ConstraintsView_KeyDown;
				addConstraintButton.MouseUp -= AddConstraintButton_MouseUp;
				createSketchButton.Click -= CreateSketchButton_Click;
				upButton.Click -= UpButton_Click;
				downButton.Click -= DownButton_Click;
				deleteButton.Click -= DeleteButton_Click;
				showWidgetButton.Click -= ShowWidgetButton_Click;
				uiEventsAttached = false;
			}
		}

		private void CreateSketchButton_Click(object sender, EventArgs e)
		{
			// The command can change the document, and a rebuild through the watcher handlers
			// would drop the selection, so the id is saved beforehand and reselected afterwards.
			var selectedId = SelectedConstraint;
			RhinoApp.RunScript("ConstraintSketch", true);
			TrySelect(selectedId);
		}

		#region Constraint details button

		private void ShowWidgetButton_Click(object sender, EventArgs e)
		{
			if (SelectedItem != null)
			{
				TryShowWidget(SelectedItem);
			}
		}

		/// <summary>
		/// Looks the constraint up again in a fresh DocumentConstraints by the item's id. It
		/// returns false when the constraint no longer exists, and redraws the views only if the
		/// document is still found.
		/// </summary>
		protected virtual bool TryShowWidget(ConstraintsManagerItemBase item)
		{
			var docCon = new DocumentConstraints(item.DocSerial);

			var constraint = docCon.ConstraintFromId(item.Id);

			if (constraint != null)
			{
				constraint.ShowWidget();

				var doc = RhinoDoc.FromRuntimeSerialNumber(item.DocSerial);
				if (doc != null)
				{
					doc.Views.Redraw();
				}

				return true;
			}

			return false;
		}

		#endregion

		#region Reordering buttons

		private void UpButton_Click(object sender, EventArgs e)
		{
			// The up button is enabled only when the item is not first among its siblings, so
			// index - 1 is at least 0 when reached through the button.
			if (TryGetItemPosition(SelectedItem, out var index, out _, out _))
			{
				MoveConstraint(SelectedItem, index, index - 1);
			}
		}

		private void DownButton_Click(object sender, EventArgs e)
		{
			if (TryGetItemPosition(SelectedItem, out var index, out _, out _))
			{
				MoveConstraint(SelectedItem, index, index + 1);
			}
		}

		/// <summary>
		/// Changes the document model first. Only if that succeeds does it swap the two entries in
		/// the tree collection, so the two stay in the same order. For example, moving index 2 up
		/// swaps entries 2 and 1 in the sibling list of the selected item.
		/// </summary>
		private bool MoveConstraint(ConstraintsManagerItemBase item, int oldIndex, int newIndex)
		{
			if (!item.CanMove)
				return false;

			if (MoveItemPositions(item, oldIndex, newIndex))
			{
				if (SelectedItem != null)
				{
					// Take care - childcollection may not equal treecollection
					var childCollection = constraintsCollection;

					// Sibling items live under the parent's Children; items without a TreeGridItem
					// parent sit in the root collection.
					var parentItem = SelectedItem.Parent as TreeGridItem;

					if (parentItem != null)
					{
						childCollection = parentItem.Children;
					}

					var oldItem = childCollection[oldIndex];

					var newItem = childCollection[newIndex];

					childCollection[oldIndex] = newItem;

					childCollection[newIndex] = oldItem;

					RefreshDataStore();

					// The item may now be first or last, so the up and down buttons are
					// re-evaluated.
					RefreshButtonRow(SelectedItem);

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A constraint item is swapped inside its owning Constraints set. A set item is swapped at
		/// document level. Any other item type, or a constraint whose set cannot be found, returns
		/// false and leaves both model and tree unchanged.
		/// </summary>
		protected virtual bool MoveItemPositions(ConstraintsManagerItemBase item, int oldIndex, int newIndex)
		{
			var docCon = new DocumentConstraints(item.DocSerial);

			if (item is ConstraintsManagerConstraintItem)
			{
				var constraint = docCon.ConstraintFromId(item.Id);

				if (constraint?.Constraints != null)
				{
					return constraint.Constraints.SwapPositions(oldIndex, newIndex);
				}
			}
			else if (item is ConstraintsManagerSetItem)
			{
				// We only swap positions in the doc. 
				// Constraints that are disabled cause problems
				return docCon.SwapPositions(oldIndex, newIndex);
			}

			return false;
		}

		#endregion

		private void RefreshButtonRow(ConstraintsManagerItemBase item)
		{
			// Up is disabled at the first position and down at the last; CanMove and CanDelete can
			// veto each one. With no item, all three buttons are disabled.
			if (TryGetItemPosition(item, out _, out bool first, out bool last))
			{
				EnableUpButton(!first && item.CanMove);
				EnableDownButton(!last && item.CanMove);
				EnableDeleteButton(item.CanDelete);
			}
			else
			{
				EnableUpButton(false);
				EnableDownButton(false);
				EnableDeleteButton(false);
			}
		}

		#region Deleting constraints

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			TryDeleteConstraint(SelectedItem);
		}

		#endregion

		#region Adding constraints

		/// <summary>
		/// Builds a fresh context menu on every click, with one entry per constraint command, and
		/// shows it at once.
		/// </summary>
		private void AddConstraintButton_MouseUp(object sender, MouseEventArgs e)
		{
			if (GetAddConstraintItemList(out var constraintItems))
			{
				var cm = new ContextMenu();

				foreach (var item in constraintItems)
				{
					var cmdName = item.CommandName;

					// When the selection lies inside a set, the command runs in scripted form and
					// targets that set. For example, command Foo with set A becomes "-Foo
					// _Sketch=_A _Enter". Otherwise the plain command name runs and the command
					// asks for its input.
					if (TryGetSetOptionName(out var setName) && !string.IsNullOrEmpty(setName))
					{
						cmdName = "-" + cmdName + " _Sketch=_" + setName + " _Enter";
					}

					// cmdName is declared inside the loop, so each menu entry's lambda captures
					// its own command string.
					cm.Items.Add(new ButtonMenuItem((x, y) =>
					{
						var selectedId = SelectedConstraint;

						RhinoApp.RunScript(cmdName, true);

						TrySelect(selectedId);
					})
					{
						Text = item.Name,
						Image = item.Icon,
						ToolTip = item.Tooltip
					});
				}

				cm.Show();
			}
		}

		#endregion

		/// <summary>
		/// Breadth-first search over the tree. items grows while the loop runs, and Count is read
		/// on every pass, so the children appended for an unmatched item are visited later. It
		/// stops at the first id match and selects it. Returns false, leaving the selection
		/// unchanged, when the id is not found, for example Guid.Empty.
		/// </summary>
		private bool TrySelect(Guid idItem)
		{
			// Find the item with the id for the selection

			var items = constraintsCollection.ToList();

			for (var i = 0; i < items.Count; ++i)
			{
				if (!(items[i] is ConstraintsManagerItemBase item))
					continue;

				if (item.Id == idItem)
				{
					constraintsView.SelectedItem = item;

					return true;
				}
				else
				{
					items.AddRange(item.Children);
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the set that owns the selection. The nearest set ancestor wins; otherwise the
		/// selection itself counts if it is a set item. On success the sanitized set name is
		/// returned; otherwise the name is empty and the result false.
		/// </summary>
		private bool TryGetSetOptionName(out string setName)
		{
			if (SelectedItem != null)
			{
				setName = SelectedItem.Name;

				ConstraintsManagerSetItem setItem = SelectedItem as ConstraintsManagerSetItem;

				for (var parent = SelectedItem.Parent; parent != null; parent = parent.Parent)
				{
					if (parent is ConstraintsManagerSetItem p)
					{
						setItem = p;
						break;
					}
				}

				if (setItem != null)
				{
					setName = Utils.SanitizeName(setItem.Name);

					return true;
				}
			}

			setName = "";

			return false;
		}

		/// <summary>
		/// Virtual so a subclass can supply another menu. This version always returns the same 15
		/// commands and always returns true. Each icon is drawn by creating a throwaway constraint
		/// of that type.
		/// </summary>
		protected virtual bool GetAddConstraintItemList(out ConstraintCommandItem[] items)
		{
			items = new[]
			{
				new ConstraintCommandItem
				{
					Name = "Length",
					CommandName = LengthConstraintCmd.Instance.EnglishName,
					Icon = new LengthConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets the length of a line"
				},
				new ConstraintCommandItem
				{
					Name = "Angle",
					CommandName = AngleConstraintCmd.Instance.EnglishName,
					Icon = new AngleConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets an angle between two lines"
				},
				new ConstraintCommandItem
				{
					Name = "Anchor",
					CommandName = AnchorConstraintCmd.Instance.EnglishName,
					Icon = new AnchorConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Locks a control point of a line in place with a point"
				},
				new ConstraintCommandItem
				{
					Name = "Equal Length",
					CommandName = EqualLengthConstraintCmd.Instance.EnglishName,
					Icon = new EqualLengthConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets two lines to have equal lengths"
				},
				new ConstraintCommandItem
				{
					Name = "Equal Angle",
					CommandName = EqualAngleConstraintCmd.Instance.EnglishName,
					Icon = new EqualAngleConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets the angle between two pairs of lines to be the same"
				},
				new ConstraintCommandItem
				{
					Name = "Tangent Arc",
					CommandName = TangentArcConstraintCmd.Instance.EnglishName,
					Icon = new TangentArcConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets an arc to be tangent with two lines"
				},
				new ConstraintCommandItem
				{
					Name = "Collinear",
					CommandName = CollinearConstraintCmd.Instance.EnglishName,
					Icon = new CollinearConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets two lines to lie on the same line"
				},
				new ConstraintCommandItem
				{
					Name = "Length Ratio",
					CommandName = LengthRatioConstraintCmd.Instance.EnglishName,
					Icon = new LengthRatioConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets a ratio between the length of two lines"
				},
				new ConstraintCommandItem
				{
					Name = "Parallel",
					CommandName = ParallelConstraintCmd.Instance.EnglishName,
					Icon = new ParallelConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets two lines to be parallel"
				},
				new ConstraintCommandItem
				{
					Name = "Perpendicular",
					CommandName = PerpendicularConstraintCmd.Instance.EnglishName,
					Icon = new PerpendicularConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets two lines to be perpendicular"
				},
				new ConstraintCommandItem
				{
					Name = "On Line",
					CommandName = OnLineConstraintCmd.Instance.EnglishName,
					Icon = new OnLineConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets a line to lie on user defined line"
				},
				new ConstraintCommandItem
				{
					Name = "Vertical",
					CommandName = VerticalConstraintCmd.Instance.EnglishName,
					Icon = new VerticalConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets a line to be aligned to the Y axis of its construction plane"
				},
				new ConstraintCommandItem
				{
					Name = "Horizontal",
					CommandName = HorizontalConstraintCmd.Instance.EnglishName,
					Icon = new HorizontalConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets a line to be aligned to the X axis of its construction plane"
				},
				new ConstraintCommandItem
				{
					Name = "Coincident",
					CommandName = CoincidentConstraintCmd.Instance.EnglishName,
					Icon = new CoincidentConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets two points to be coincident"
				},
				new ConstraintCommandItem
				{
					Name = "Point On Line",
					CommandName = PointOnLineConstraintCmd.Instance.EnglishName,
					Icon = new PointOnLineConstraint().GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
					Tooltip = "Sets a point to be on a line at the specified line parameter"
				}
			};
			return true;
		}

		#region Button images

		/// <summary>
		/// Each of these three methods switches both Enabled and the image, using the gray SVG when
		/// disabled, so the look of the button always matches its state.
		/// </summary>
		private void EnableUpButton(bool enable)
		{
			upButton.Enabled = enable;

			upButton.Image = enable ? Utils.SvgImageFromResource(ResourceIds.UpSvg, buttonImageSize) :
				Utils.SvgImageFromResource(ResourceIds.UpGraySvg, buttonImageSize);
		}

		private void EnableDownButton(bool enable)
		{
			downButton.Enabled = enable;

			downButton.Image = enable ? Utils.SvgImageFromResource(ResourceIds.DownSvg, buttonImageSize) :
				Utils.SvgImageFromResource(ResourceIds.DownGraySvg, buttonImageSize);
		}

		private void EnableDeleteButton(bool enable)
		{
			deleteButton.Enabled = enable;

			deleteButton.Image = enable ? Utils.SvgImageFromResource(ResourceIds.DeleteSvg, buttonImageSize) :
				Utils.SvgImageFromResource(ResourceIds.DeleteGraySvg, buttonImageSize);
		}

		#endregion

		private void ConstraintsView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Keys.Delete)
			{
				TryDeleteConstraint(SelectedItem);
			}
		}

		/// <summary>
		/// Items with an empty id are ignored along with null and non-deletable items.
		/// </summary>
		private void TryDeleteConstraint(ConstraintsManagerItemBase item, bool unselect = true)
		{
			if (item == null || !item.CanDelete || item.Id == Guid.Empty)
				return;

			if (unselect)
			{
				// Unselecting first clears the detail panel and button row before the item
				// disappears.
				constraintsView.UnselectAll();
			}

			// Handlers are detached while the tree is modified, so removing the item does not fire
			// SelectedItemChanged mid-change; they are reattached on every path out.
			EnableUiEvents(false);

			if (TryDelete(item))
			{
				// Remove item from collection
				if (item.Parent != null)
				{
					// Only items under a TreeGridItem parent are removed here; a root item stays
					// in the collection after a successful delete.
					if (item.Parent is TreeGridItem parent)
					{
						parent.Children.Remove(item);

						RefreshDataStore();
					}
				}
			}

			EnableUiEvents(true);
		}

		/// <summary>
		/// Each branch wraps its change in its own undo record, with AddUndo recorded inside it, so
		/// one Undo restores the prior constraint state. It returns false when the document is
		/// gone, the owning set is not found, or the item type is not one of the three handled
		/// here.
		/// </summary>
		protected virtual bool TryDelete(ConstraintsManagerItemBase item)
		{
			var doc = RhinoDoc.FromRuntimeSerialNumber(item.DocSerial);

			if (doc != null)
			{
				var docCon = new DocumentConstraints(item.DocSerial);

				if (item is ConstraintsManagerSetItem)
				{
					var record = doc.BeginUndoRecord("Remove constraints");

					docCon.AddUndo();

					var success = docCon.RemoveById(item.Id);

					doc.EndUndoRecord(record);

					return success;
				}
				else if (item is ConstraintsManagerConstraintItem)
				{
					var constraint = docCon.ConstraintFromId(item.Id);

					if (constraint?.Constraints != null)
					{
						var record = doc.BeginUndoRecord("Remove constraint");

						docCon.AddUndo();

						var success = constraint.Constraints.Remove(item.Id);

						doc.EndUndoRecord(record);

						return success;
					}
				}
				else if (item is ConstraintsManagerObjectItem objectItem)
				{
					// Constraints may have been deleted elsewhere
					var origin = docCon.ConstraintsFromId(objectItem.ConstraintsId);

					if (origin != null)
					{
						var record = doc.BeginUndoRecord("Remove constraints additional object");

						docCon.AddUndo();

						var success = origin.RemoveAdditionalObject(objectItem.Id);

						doc.EndUndoRecord(record);

						return success;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the right-hand side from the new selection. The item's own panel fills the
		/// holder, or nothing. The widget button is shown only for items that support widgets. The
		/// button row is updated and the views are redrawn.
		/// </summary>
		private void ConstraintsView_SelectedItemChanged(object sender, EventArgs e)
		{
			ActivePanel = null;

			var item = SelectedItem;

			if (item != null)
			{
				var panel = item.PanelForItem();

				if (panel != null)
				{
					ActivePanel = panel;
				}

				if (item.SupportsWidget)
				{
					showWidgetButtonPanel.Content = showWidgetButton;
				}
				else
				{
					showWidgetButtonPanel.Content = null;
				}
			}
			else
			{
				showWidgetButtonPanel.Content = null;
			}

			constraintUiHolder.Content = ActivePanel;

			RefreshButtonRow(SelectedItem);

			var doc = RhinoDoc.FromRuntimeSerialNumber(DocSerialNumber);

			if (doc != null)
			{
				doc.Views.Redraw();
			}
		}

		/// <summary>
		/// Position among siblings, either the parent's Children or the root collection. It returns
		/// true for any non-null item; an item not in that list gets index -1, and then first is
		/// false.
		/// </summary>
		private bool TryGetItemPosition(ConstraintsManagerItemBase item, out int index, out bool first, out bool last)
		{
			index = -1;
			first = false;
			last = false;

			if (item == null)
				return false;

			var collection = constraintsCollection;
			var parent = item.Parent as TreeGridItem;

			if (parent != null)
			{
				collection = parent.Children;
			}

			index = collection.IndexOf(item);

			first = index == 0;

			// With three siblings, index 2 gives last = true and index 0 gives first = true; a
			// single item is both first and last.
			last = index == (collection.Count - 1);

			return true;
		}

		public void Clear()
		{
			constraintsCollection.Clear();

			// setItems is emptied along with the tree.
			setItems.Clear();

			RefreshDataStore();
		}

		/// <summary>
		/// Adds one set as a root item with two expanded groups: its constraints and the objects it
		/// involves. The object group merges additional objects with the objects constraints refer
		/// to, once per object id.
		/// </summary>
		public void AddConstraints(Constraints constraints)
		{
			// Container
			var id = constraints.Id;

			var containerItem = new ConstraintsManagerSetItem
			{
				Id = id,
				DocSerial = constraints.DocSerialNumber,
				Image = constraints.GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto()
			};
			containerItem.Expanded = true;
			constraintsCollection.Add(containerItem);

			// Constraints list item
			var constraintsItem = new ConstraintsManagerConstraintsItem
			{
				Id = id.GuidXor(170),
				Expanded = true,
				DocSerial = constraints.DocSerialNumber
			};

			// Additional objects item
			var objectsItem = new ConstraintsManagerObjectsItem
			{
				Id = id.GuidXor(85),
				Expanded = true,
				DocSerial = constraints.DocSerialNumber
			};

			containerItem.Children.Add(constraintsItem);
			containerItem.Children.Add(objectsItem);

			var guidBool = new Dictionary<Guid, bool>();

			// Fill guid bool with additional objects

			foreach (var guid in constraints.AdditionalObjects)
			{
				guidBool[guid] = true;
			}

			// Add constraint objects
			foreach (var constraint in constraints)
			{
				AddConstraint(constraint, constraintsItem);

				foreach (var co in constraint.AssociatedIdentifiers)
				{
					// This runs after the additional objects were entered, so an object that is
					// both additional and referenced by a constraint ends up marked false.
					guidBool[co.ObjectId] = false;
				}
			}

			var doc = RhinoDoc.FromRuntimeSerialNumber(constraints.DocSerialNumber);

			if (doc != null)
			{
				foreach (var b in guidBool)
				{
					var objId = b.Key;

					var obj = doc.Objects.Find(objId);

					// Ids with no object in the document are left out of the objects group; if the
					// document itself is missing, the group stays empty.
					if (obj != null)
					{
						var objectItem = new ConstraintsManagerObjectItem
						{
							Id = objId,
							DocSerial = constraints.DocSerialNumber,
							ConstraintsId = constraints.Id,
							Image = obj.GetObjectIcon(constraintIconSize),
							IsAdditionalObject = b.Value
						};

						objectsItem.Children.Add(objectItem);
					}
				}
			}

			RefreshDataStore();
		}

		/// <summary>
		/// A null parent puts the constraint at the root of the tree instead of under a group.
		/// </summary>
		public void AddConstraint(Constraint constraint, ConstraintsManagerItemBase parent)
		{
			var item = new ConstraintsManagerConstraintItem
			{
				Id = constraint.Id,
				TypeId = constraint.TypeId,
				DocSerial = constraint.DocSerialNumber,
				Image = constraint.GetIcon(new Size(constraintIconSize, constraintIconSize)).ToEto(),
				SupportsWidget = constraint.SupportsWidget
			};

			if (parent != null)
			{
				parent.Children.Add(item);
			}
			else
			{
				constraintsCollection.Add(item);
			}

			RefreshDataStore();
		}

		/// <summary>
		/// Also drops the widget button; the selection-changed handler, if attached, clears the
		/// detail panel.
		/// </summary>
		protected void UnselectAll()
		{
			constraintsView.UnselectAll();
			showWidgetButtonPanel.Content = null;
		}
	}
}
