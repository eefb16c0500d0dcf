// The CustomControls example: its main window, one button and page per control or group of simple controls; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.CustomControls.CommonTabControl;
using LANDEFEN.UI.CustomControls.SchematicControl;
using LANDEFEN.UI.CustomControls.Wizard;
using CheckState = LANDEFEN.UI.CustomControls.CheckState;

namespace LANDEFEN.CustomControlsExample
{
	/// <summary>
	/// Buttons on the left pick a page on the right; each page shows one control of the library
	/// (or opens its window), or several simple ones, built through the controls' public members.
	/// The line at the bottom reports what the controls raise.
	/// </summary>
	class ExampleForm : Form
	{
		/// <summary>
		/// Column of page buttons docked at the left. AddPart appends one button per page in the
		/// order of the calls, and OnLoad shows the page of its first child.
		/// </summary>
		private FlowLayoutPanel mNav;
		/// <summary>
		/// Holds only the page being shown. ShowPart clears it and adds the chosen page, so earlier
		/// pages leave the form's control tree but stay alive in mPages.
		/// </summary>
		private Panel mHost;
		/// <summary>
		/// Status line at the bottom. Log overwrites its text, so it shows only the latest message.
		/// </summary>
		private Label mStatus;
		/// <summary>
		/// The builder for each page button. ShowPart runs a builder only when mPages has no page
		/// for that button, so each builder runs at most once.
		/// </summary>
		private Dictionary<Button, Func<Control>> mBuilders = new Dictionary<Button, Func<Control>>();
		/// <summary>
		/// Built pages by button. A page is kept here from its first showing on, so it keeps its
		/// state (selection, view, counters in its closures) when the user comes back to it.
		/// </summary>
		private Dictionary<Button, Control> mPages = new Dictionary<Button, Control>();
		/// <summary>
		/// The button whose page is shown, drawn bold. It is null until the first ShowPart.
		/// </summary>
		private Button mCurrentButton;

		public ExampleForm()
		{
			Text = "LANDEFEN CustomControls example";
			ClientSize = new Size(1000, 660);
			StartPosition = FormStartPosition.CenterScreen;

			mHost = new Panel();
			mHost.Dock = DockStyle.Fill;
			mNav = new FlowLayoutPanel();
			mNav.Dock = DockStyle.Left;
			mNav.Width = 210;
			mNav.FlowDirection = FlowDirection.TopDown;
			mNav.WrapContents = false;
			mNav.Padding = new Padding(6);
			mStatus = new Label();
			mStatus.Dock = DockStyle.Bottom;
			mStatus.Height = 24;
			mStatus.BorderStyle = BorderStyle.Fixed3D;
			mStatus.TextAlign = ContentAlignment.MiddleLeft;
			// Add order decides docking: WinForms docks the control added last first. The status
			// line therefore takes the whole bottom edge, the navigation column takes the left of
			// what is left, and the host fills the rest.
			Controls.Add(mHost);
			Controls.Add(mNav);
			Controls.Add(mStatus);

			// The buttons appear in the order of these calls. The first one is the page OnLoad
			// shows. No page is built here; each is built on its first showing.
			AddPart("Node graph", BuildSchematicPage);
			AddPart("Tab controls", BuildTabsPage);
			AddPart("Tri-state tree", BuildTreePage);
			AddPart("Time slider", BuildTimeSliderPage);
			AddPart("Opacity slider", BuildOpacityPage);
			AddPart("Dynamic tooltip", BuildDynamicTooltipPage);
			AddPart("Balloon", BuildBalloonPage);
			AddPart("Bitmap form", BuildBitmapFormPage);
			AddPart("Password dialog", BuildPasswordPage);
			AddPart("Help tips", BuildHelpTipsPage);
			AddPart("Message box", BuildMessageBoxPage);
			AddPart("Wizard", BuildWizardPage);
			AddPart("List view", BuildListViewPage);
			AddPart("Boxes and buttons", BuildBoxesPage);
			AddPart("Panels and menus", BuildPanelsPage);
			AddPart("Palette", BuildPalettePage);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The first page is shown once the form loads. This first ShowPart builds its page,
			// makes its button bold and writes its name in the status line.
			ShowPart((Button)mNav.Controls[0]);
		}

		#region Frame

		private void AddPart(string name, Func<Control> builder)
		{
			Button button = new Button();
			button.Text = name;
			button.Size = new Size(190, 30);
			button.TextAlign = ContentAlignment.MiddleLeft;
			// The handler captures its own button, so one shared ShowPart can look up the matching
			// builder and page.
			button.Click += delegate { ShowPart(button); };
			mBuilders[button] = builder;
			mNav.Controls.Add(button);
		}

		/// <summary>
		/// Returns the cached page if there is one; otherwise builds it, docks it to fill and
		/// caches it. It then moves the bold mark from the previous button to this one, puts the
		/// page in the host and logs the button's text.
		/// </summary>
		private void ShowPart(Button button)
		{
			Control page;
			if (!mPages.TryGetValue(button, out page))
			{
				page = mBuilders[button]();
				page.Dock = DockStyle.Fill;
				mPages[button] = page;
			}
			// Null only on the first call, from OnLoad. Otherwise the old button goes back to the
			// form's own font before the new one is made bold.
			if (mCurrentButton != null)
				mCurrentButton.Font = Font;
			mCurrentButton = button;
			// A new bold Font is made from the form's font on each call.
			button.Font = new Font(Font, FontStyle.Bold);
			// Clear only detaches the previous page; it is not disposed, because mPages still
			// holds it for its next showing.
			mHost.Controls.Clear();
			mHost.Controls.Add(page);
			Log(button.Text);
		}

		/// <summary>
		/// Every page reports through this one line. Each call replaces the previous text.
		/// </summary>
		private void Log(string text)
		{
			mStatus.Text = text;
		}

		/// <summary>
		/// A page with a title and a short explanation at the top; the caller fills the rest.
		/// </summary>
		private static Panel NewPage(string title, string explanation)
		{
			// Makes a page with a heading and an explanation, both docked at the top. The
			// explanation is 52 pixels high and the heading 26.
			Panel page = new Panel();
			Label help = new Label();
			help.Text = explanation;
			help.Dock = DockStyle.Top;
			help.Height = 52;
			help.Padding = new Padding(6, 0, 6, 0);
			Label heading = new Label();
			heading.Text = title;
			heading.Dock = DockStyle.Top;
			heading.Height = 26;
			heading.Padding = new Padding(6, 6, 6, 0);
			heading.Font = new Font(Control.DefaultFont.FontFamily, 10.0f, FontStyle.Bold);
			// The heading is added after the explanation, so it is docked first and sits above it
			// at the very top.
			page.Controls.Add(help);
			page.Controls.Add(heading);
			return page;
		}

		/// <summary>
		/// Adds a row of controls under the page's explanation (or, with fill, the rest of the page).
		/// </summary>
		private static FlowLayoutPanel AddRow(Panel page, bool fill)
		{
			// Adds a row of controls to the page and returns it for the caller to fill.
			FlowLayoutPanel row = new FlowLayoutPanel();
			row.Dock = fill ? DockStyle.Fill : DockStyle.Top;
			// The height of 36 only counts for a row docked at the top; a filled row takes
			// whatever space is left.
			row.Height = 36;
			row.Padding = new Padding(4, 2, 4, 2);
			page.Controls.Add(row);
			// BringToFront moves the row to the front of the z-order, so it is docked after every
			// control added earlier. A top row therefore sits below the explanation and below
			// earlier rows, and a filled row takes what they leave.
			row.BringToFront();
			return row;
		}

		/// <summary>
		/// Fills the rest of the page with a column of rows laid out by the library's auto layout,
		/// and a scroll bar at its right that scrolls the column.
		/// </summary>
		private static WidgetPanel AddWidgets(Panel page)
		{
			// Like AddRow, the body is brought to the front so it fills the space below the
			// heading, the explanation and any earlier top rows.
			AutoLayoutPanel body = new AutoLayoutPanel(AutoLayoutPanelStyle.Row);
			body.Dock = DockStyle.Fill;
			page.Controls.Add(body);
			body.BringToFront();
			AutoLayoutVScrollBar scroll = new AutoLayoutVScrollBar();
			scroll.SmallChange = UIInfo.RowHeight(1);
			// A scroll bar 17 pixels wide runs along the right edge, and the widget panel takes
			// the rest of the body.
			body.AddControlRightTopBottom(scroll, 17);
			WidgetPanel widgets = new WidgetPanel();
			body.AddControlLeftRightTopBottom(widgets);
			scroll.ValueChanged += delegate
			{
				// The bar's value moves the content up by that many pixels: a value of 40 gives an
				// offset of -40. The layout then places the rows again.
				widgets.ScrollOffset = -scroll.Value;
				widgets.PerformLayout();
			};
			// The range follows the content after each layout. For example, 500 pixels of rows in
			// a panel 300 high with LargeChange 10 gives Maximum 210. A WinForms bar can reach
			// Maximum - LargeChange + 1, here 201, which covers the 200 pixels that do not fit.
			// When the rows fit, Maximum is held at 0.
			widgets.Layout += delegate { scroll.Maximum = Math.Max(0, widgets.TotalGridHeight - widgets.Height + scroll.LargeChange); };
			return widgets;
		}

		private static Button NewButton(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			// AutoSize fits the button to its text, so rows need no widths for buttons.
			button.AutoSize = true;
			button.Click += click;
			return button;
		}

		private static Label NewLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			// A top margin of 8 moves the label's text down so it sits beside the taller buttons
			// and boxes of its row.
			label.Margin = new Padding(3, 8, 3, 3);
			return label;
		}

		#endregion

		#region Node graph

		/// <summary>
		/// The page's node graph. SelectedNodes, SelectedWires, LogView and AddModeButton all read
		/// this field, so BuildSchematicPage must set it before any of them runs.
		/// </summary>
		private SchematicControl mSchematic;

		private Control BuildSchematicPage()
		{
			Panel page = NewPage("Node graph editor (SchematicControl)",
				"Left button: the mode picked on the toolbar. Select: click a node, Ctrl+click adds or removes, drag on empty space for a rectangle. " +
				"Move: drag a node (or the selection). Select wire: click a wire. Middle button drag pans, Shift + middle drag zooms. " +
				"The second row adds a node, wires two selected nodes (the first picked feeds the second) and deletes the selected nodes and wires.");
			// The toolbar row comes first and the edit row second, so the edit row docks below the
			// toolbar.
			FlowLayoutPanel toolbar = AddRow(page, false);
			FlowLayoutPanel editRow = AddRow(page, false);

			mSchematic = new SchematicControl();
			mSchematic.Dock = DockStyle.Fill;
			mSchematic.BackColor = Color.FromArgb(48, 48, 48);
			// Brought to the front so that it is docked after the two rows: they keep the top and
			// the graph fills what is left.
			page.Controls.Add(mSchematic);
			mSchematic.BringToFront();

			// Left-button modes, each bound to its toolbar button: the button shows which is active.
			AddModeButton(toolbar, "Select", new SelectCMode(mSchematic), true);
			AddModeButton(toolbar, "Move", new MoveCMode(mSchematic), false);
			AddModeButton(toolbar, "Select wire", new SelectWireCMode(mSchematic), false);
			AddModeButton(toolbar, "Pan", new PanCMode(mSchematic), false);
			AddModeButton(toolbar, "Zoom", new ZoomCMode(mSchematic), false);
			// ZoomExtents is followed by LogView, because a zoom raises no event that the page
			// handles.
			toolbar.Controls.Add(NewButton("Zoom extents", delegate { mSchematic.ZoomExtents(false); LogView(); }));
			toolbar.Controls.Add(NewButton("Centre selection", delegate
			{
				// The view is scrolled to the centre of the rectangle from GetSceneExtents. For
				// example, left 0, top -150, width 220 and height 100 give the point 110, -100.
				Rectangle r = mSchematic.GetSceneExtents(true);
				mSchematic.ScrollToCenter(new Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
			}));
			toolbar.Controls.Add(NewButton("Grid", delegate { mSchematic.ShowGrid = !mSchematic.ShowGrid; }));
			// Numbers the added nodes through the closure: Node 1, Node 2 and so on. The count is
			// never reset, so a deleted number is not used again.
			int added = 0;
			editRow.Controls.Add(NewButton("Add node", delegate
			{
				// The new node goes to the middle of the visible area, changed from view
				// coordinates to graph coordinates. It then becomes the only selected node.
				ExampleNode node = new ExampleNode("Node " + (++added), Color.LightGray,
					mSchematic.TransformFromView(new Point(mSchematic.Width / 2, mSchematic.Height / 2)));
				mSchematic.AddNode(node);
				mSchematic.ClearSelection();
				mSchematic.SelectNode(node);
			}));
			editRow.Controls.Add(NewButton("Wire selected", delegate
			{
				List<ASVNode> nodes = SelectedNodes();
				// Exactly two nodes must be selected. With any other count only a hint is logged
				// and no wire is made.
				if (nodes.Count != 2)
				{
					Log("Select two nodes to wire them (click one, Ctrl+click the other)");
					return;
				}
				// The wire goes from the first node in SelectionSet to the second. Its name joins
				// the two nodes' tags with a hyphen, and that name is what the logs show.
				string name = nodes[0].Tag + "-" + nodes[1].Tag;
				mSchematic.AddWire(new BezierWire(nodes[0], nodes[1], name));
				Log("Wire " + name + " added");
			}));
			editRow.Controls.Add(NewButton("Delete selected", delegate
			{
				// A deleted node takes its wires with it, so the selected wires go first.
				List<string> names = new List<string>();
				foreach (ASVWire wire in SelectedWires())
				{
					mSchematic.DeleteWire(wire);
					names.Add(wire.Name);
				}
				// The names are collected in deletion order, so the log lists wires before nodes.
				// With nothing selected, it says so instead of listing.
				foreach (ASVNode node in SelectedNodes())
				{
					mSchematic.DeleteNode(node);
					names.Add((string)node.Tag);
				}
				Log("Deleted: " + (names.Count == 0 ? "nothing is selected" : string.Join(", ", names.ToArray())));
			}));

			// The starting graph has five nodes and four wires, placed in graph coordinates. Image
			// and Noise are in the top row and Output is at the bottom. The page later centres the
			// view on 110, 45, near the middle of this layout.
			ExampleNode image = new ExampleNode("Image", Color.LightSkyBlue, new Point(0, -150));
			ExampleNode noise = new ExampleNode("Noise", Color.Plum, new Point(220, -150));
			ExampleNode blur = new ExampleNode("Blur", Color.PaleGreen, new Point(0, -20));
			ExampleNode mix = new ExampleNode("Mix", Color.Khaki, new Point(110, 110));
			ExampleNode output = new ExampleNode("Output", Color.LightSalmon, new Point(110, 240));
			foreach (ExampleNode node in new ExampleNode[] { image, noise, blur, mix, output })
				mSchematic.AddNode(node);
			mSchematic.AddWire(new BezierWire(image, blur, "image-blur"));
			mSchematic.AddWire(new BezierWire(blur, mix, "blur-mix"));
			mSchematic.AddWire(new BezierWire(noise, mix, "noise-mix"));
			mSchematic.AddWire(new BezierWire(mix, output, "mix-output"));

			// Each change of node selection logs the tags in SelectionSet's order, or "none".
			mSchematic.SelectionChangedEvent += delegate
			{
				List<string> names = new List<string>();
				foreach (ASVNode node in mSchematic.SelectionSet)
					names.Add((string)node.Tag);
				Log("Selected nodes: " + (names.Count == 0 ? "none" : string.Join(", ", names.ToArray())));
			};
			// Of the node change events, only moves are logged, with the node's new graph
			// position.
			mSchematic.NodeChangedEvent += delegate(object sender, SchematicControl.NodeChangedEventArgs e)
			{
				if (e.Type == SchematicControl.NodeChangedEventArgs.EventType.NodeMoved)
					Log(string.Format("{0} moved to {1}, {2}", e.Node.Tag, e.Node.Position.X, e.Node.Position.Y));
			};
			mSchematic.MouseUp += delegate(object sender, MouseEventArgs e)
			{
				// Wire selection, pan and zoom raise no event of their own; read them back after the click.
				if (e.Button == MouseButtons.Middle || mSchematic.LeftCommandMode is PanCMode || mSchematic.LeftCommandMode is ZoomCMode)
					LogView();
				else if (mSchematic.LeftCommandMode is SelectWireCMode)
				{
					List<string> wires = new List<string>();
					foreach (ASVWire wire in SelectedWires())
						wires.Add(wire.Name);
					Log("Selected wires: " + (wires.Count == 0 ? "none" : string.Join(", ", wires.ToArray())));
				}
			};
			// Centre the graph once the page has its size.
			page.VisibleChanged += delegate
			{
				// VisibleChanged also fires when the page is hidden, and the schematic can still
				// have zero width before layout; both cases are skipped. The view is centred again
				// each time the page is shown, not only the first time.
				if (page.Visible && mSchematic.Width > 0)
					mSchematic.JumpToCenter(new Point(110, 45));
			};
			return page;
		}

		/// <summary>
		/// Copies the selection into a list, so callers can index it and can delete nodes while
		/// looping over the copy rather than over SelectionSet.
		/// </summary>
		private List<ASVNode> SelectedNodes()
		{
			List<ASVNode> nodes = new List<ASVNode>();
			foreach (ASVNode node in mSchematic.SelectionSet)
				nodes.Add(node);
			return nodes;
		}

		/// <summary>
		/// Each wire is listed once, among the input wires of its source node.
		/// </summary>
		private List<ASVWire> SelectedWires()
		{
			// Wires are reached only through each node's InputWires. A node whose InputWires is
			// null adds nothing.
			List<ASVWire> wires = new List<ASVWire>();
			foreach (ASVNode node in mSchematic.Nodes)
				if (node.InputWires != null)
					foreach (ASVWire wire in node.InputWires)
						if (wire.Selected)
							wires.Add(wire);
			return wires;
		}

		/// <summary>
		/// The zoom is shown to two decimals, for example 1.25, and the pan as the control reports
		/// it.
		/// </summary>
		private void LogView()
		{
			Log(string.Format("Zoom {0:0.00}, pan {1}, {2}", mSchematic.Zoom, mSchematic.Pan.X, mSchematic.Pan.Y));
		}

		private void AddModeButton(FlowLayoutPanel toolbar, string text, ASVCommandMode mode, bool active)
		{
			PushButton button = new PushButton();
			button.Text = text;
			button.Size = new Size(80, 26);
			toolbar.Controls.Add(button);
			// The mode is given the button through AttachButton.
			mode.AttachButton(button);
			// Only the call made with active true sets the left-button mode at start; on this page
			// that is Select.
			if (active)
				mSchematic.LeftCommandMode = mode;
		}

		#endregion

		#region Tab controls

		private Control BuildTabsPage()
		{
			Panel page = NewPage("Tab controls (CommonTabControl, OldCommonTabControl)",
				"Click a page header to switch; with more pages than fit, the marker at the right lists them all. Right-click a header for " +
				"Close / Move left / Move right. The old control below also reorders by dragging a header (not the first).");
			// Two rows of 50 percent each: the current control goes in the upper row and the older
			// one in the lower row.
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.RowCount = 2;
			table.ColumnCount = 1;
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			page.Controls.Add(table);
			table.BringToFront();

			// The current control: pages live in its TabPages list.
			GroupBox newBox = new GroupBox();
			newBox.Text = "CommonTabControl";
			newBox.Dock = DockStyle.Fill;
			CommonTabControl tabs = new CommonTabControl();
			tabs.Dock = DockStyle.Fill;
			// Nine starting pages, so the header row has more to hold than the older control's
			// five.
			string[] names = { "Layers", "Styles", "Symbols", "Colours", "Fonts", "Brushes", "Templates", "History", "Scripts" };
			foreach (string name in names)
				tabs.TabPages.Add(NewTabPage(name));
			// The log shows the index the event carries, and the selected page's text only when
			// SelectedTab is not null.
			tabs.SelectedIndexChanged += delegate(object sender, ItemSelectedEventArgs e)
			{
				Log("CommonTabControl: selected page " + e.Index + (tabs.SelectedTab != null ? " (" + tabs.SelectedTab.Text + ")" : ""));
			};
			// Each control offers Close, Move left and Move right for the right-clicked page.
			tabs.ContextMenu.MenuItems.AddRange(new MenuItem[] { tabs.CloseMenuItem, tabs.MoveLeftMenuItem, tabs.MoveRightMenuItem });
			// After each change the page list reports, the whole page order is logged, so closes
			// and moves show up as the new order.
			tabs.TabPages.BindingListChanged += delegate
			{
				List<string> order = new List<string>();
				foreach (CommonTabPage tabPage in tabs.TabPages)
					order.Add(tabPage.Text);
				Log("CommonTabControl pages: " + string.Join(", ", order.ToArray()));
			};
			FlowLayoutPanel newRow = new FlowLayoutPanel();
			newRow.Dock = DockStyle.Bottom;
			newRow.Height = 34;
			// Numbers new pages through the closure: New 1, New 2 and so on, independent of closed
			// pages.
			int added = 0;
			newRow.Controls.Add(NewButton("Add page", delegate
			{
				tabs.TabPages.Add(NewTabPage("New " + (++added)));
				// The new page is last, so Count - 1 selects it. With the nine starting pages, the
				// first added page is at index 9.
				tabs.SelectedIndex = tabs.TabPages.Count - 1;
			}));
			newBox.Controls.Add(tabs);
			newBox.Controls.Add(newRow);
			table.Controls.Add(newBox, 0, 0);

			// The older control: pages are child controls of its page container.
			GroupBox oldBox = new GroupBox();
			oldBox.Text = "OldCommonTabControl";
			oldBox.Dock = DockStyle.Fill;
			OldCommonTabControl oldTabs = new OldCommonTabControl();
			oldTabs.Dock = DockStyle.Fill;
			foreach (string name in new string[] { "General", "Display", "Files", "Units", "Advanced" })
				oldTabs.TabPages.Add(NewTabPage(name));
			// Reordering is switched on only for the older control. TabPageReordered passes the
			// old index and the target slot, and both are logged.
			oldTabs.IsAllowReorder = true;
			oldTabs.ContextMenu.MenuItems.AddRange(new MenuItem[] { oldTabs.CloseMenuItem, oldTabs.MoveLeftMenuItem, oldTabs.MoveRightMenuItem });
			oldTabs.SelectedIndexChanged += delegate(object sender, ItemSelectedEventArgs e)
			{
				Log("OldCommonTabControl: selected page " + e.Index);
			};
			// The handler takes the two ints directly, not an EventArgs.
			oldTabs.TabPageReordered += delegate(int from, int to)
			{
				Log("OldCommonTabControl: page moved from " + from + " to slot " + to);
			};
			oldBox.Controls.Add(oldTabs);
			table.Controls.Add(oldBox, 0, 1);
			return page;
		}

		/// <summary>
		/// Each page has a tooltip and one label at 12, 12 that names the page; both pages'
		/// controls use this helper.
		/// </summary>
		private static CommonTabPage NewTabPage(string name)
		{
			CommonTabPage page = new CommonTabPage(name);
			page.ToolTipContent = "The " + name + " page";
			Label label = new Label();
			label.Text = "This is the " + name + " page.";
			label.AutoSize = true;
			label.Location = new Point(12, 12);
			page.Controls.Add(label);
			return page;
		}

		#endregion

		#region Tri-state tree

		private Control BuildTreePage()
		{
			Panel page = NewPage("Tri-state tree (MultiStateTreeView)",
				"Click a check box: a group passes its state to all its items, and an item's change is folded back into its group " +
				"(some items checked gives the partial mark). Greyed items ignore clicks; items marked invalid are drawn grey.");
			MultiStateTreeView tree = new MultiStateTreeView();
			tree.Dock = DockStyle.Fill;
			tree.TitleNodeName = "Layers to import";
			// Each group's starting state matches its items. Walls has both items checked. Doors
			// and windows mixes checked and unchecked items and starts partial. Annotations and
			// Grid start unchecked.
			MultiStateTreeNode walls = new MultiStateTreeNode("Walls", CheckState.Checked);
			walls.Nodes.Add(new MultiStateTreeNode("Outer walls", CheckState.Checked));
			walls.Nodes.Add(new MultiStateTreeNode("Inner walls", CheckState.Checked));
			MultiStateTreeNode doors = new MultiStateTreeNode("Doors and windows", CheckState.PartiallyChecked);
			doors.Nodes.Add(new MultiStateTreeNode("Doors", CheckState.Checked));
			doors.Nodes.Add(new MultiStateTreeNode("Windows", CheckState.UnChecked));
			doors.Nodes.Add(new MultiStateTreeNode("Frames (invalid)", CheckState.UnChecked, false));
			MultiStateTreeNode notes = new MultiStateTreeNode("Annotations", CheckState.UnChecked);
			notes.Nodes.Add(new MultiStateTreeNode("Dimensions", CheckState.UnChecked));
			notes.Nodes.Add(new MultiStateTreeNode("Text", CheckState.UnChecked));
			notes.Nodes.Add(new MultiStateTreeNode("Locked (greyed)", CheckState.GreyChecked));
			MultiStateTreeNode grid = new MultiStateTreeNode("Grid", CheckState.UnChecked);
			tree.Nodes.Add(walls);
			tree.Nodes.Add(doors);
			tree.Nodes.Add(notes);
			tree.Nodes.Add(grid);
			// Expanded at start so every item's check box can be seen without opening the groups.
			tree.ExpandAll();
			// The cast holds because every node added to this tree is a MultiStateTreeNode. The
			// log shows the node's text and its CheckState name.
			tree.AfterCheck += delegate(object sender, TreeViewEventArgs e)
			{
				MultiStateTreeNode node = (MultiStateTreeNode)e.Node;
				Log(node.Text + ": " + node.CheckState);
			};
			page.Controls.Add(tree);
			tree.BringToFront();
			return page;
		}

		#endregion

		#region Time slider

		private Control BuildTimeSliderPage()
		{
			Panel page = NewPage("Time slider (V12TimeSlider)",
				"Click or drag in the slider to scrub; the number at the left is the current frame, the ruler counts frames. " +
				"The striped band at the top is the licence watermark: it shows because no licence is given.");
			FlowLayoutPanel row = AddRow(page, false);
			// The range is 0 to 4 seconds at 30 frames per second, so the ruler runs from frame 0
			// to frame 120.
			V12TimeSlider slider = new V12TimeSlider();
			slider.Dock = DockStyle.Top;
			slider.Height = 48;
			slider.Minimum = 0.0;
			slider.Maximum = 4.0;
			slider.FrameRate = 30.0;
			page.Controls.Add(slider);
			slider.BringToFront();
			Label value = NewLabel("");
			slider.ValueChanged += delegate
			{
				// The frame is seconds times the frame rate, cut to a whole number: 1.25 s at 30
				// fps gives 37.5, shown as frame 37.
				value.Text = string.Format("{0:0.000} s, frame {1}", slider.Value, (int)(slider.Value * slider.FrameRate));
			};
			slider.Scrubbing += delegate(object source, V12TimeSlider.ScrubEventArgs sea)
			{
				Log(sea.Scrubbing ? "Time slider: scrubbing" : "Time slider: scrubbing stopped");
			};
			// Both check boxes start from the slider's own settings, so they match it before any
			// click.
			CheckBox ruler = new CheckBox();
			ruler.Text = "Time ruler";
			ruler.Checked = slider.DisplayTimeRuler;
			ruler.CheckedChanged += delegate { slider.DisplayTimeRuler = ruler.Checked; };
			CheckBox current = new CheckBox();
			current.Text = "Current frame";
			current.Checked = slider.DisplayCurrentValue;
			current.CheckedChanged += delegate { slider.DisplayCurrentValue = current.Checked; };
			ComboBox rate = new ComboBox();
			rate.DropDownStyle = ComboBoxStyle.DropDownList;
			rate.Items.AddRange(new object[] { "12 fps", "24 fps", "30 fps", "60 fps" });
			// Index 2 is 30 fps, the same as the FrameRate set above. The handler maps each index
			// to the same position in its own array of rates.
			rate.SelectedIndex = 2;
			rate.SelectedIndexChanged += delegate { slider.FrameRate = new double[] { 12, 24, 30, 60 }[rate.SelectedIndex]; };
			// A Forms timer ticking about every 33 ms, close to 30 times a second. Each tick moves
			// one frame at the current rate, so 30 fps plays at about real speed, 12 fps about 2.5
			// times faster (1/12 s per tick) and 60 fps about half speed.
			Timer timer = new Timer();
			timer.Interval = 33;
			timer.Tick += delegate
			{
				double next = slider.Value + 1.0 / slider.FrameRate;
				// Past the end, playback wraps to the start. At 30 fps from 3.99 s the next value
				// is about 4.023, which is beyond 4.0, so the value goes back to 0.
				slider.Value = next > slider.Maximum ? slider.Minimum : next;
			};
			// play is declared before it is assigned so that its own click handler can change its
			// text between Play and Stop.
			Button play = null;
			play = NewButton("Play", delegate
			{
				timer.Enabled = !timer.Enabled;
				play.Text = timer.Enabled ? "Stop" : "Play";
			});
			// Leaving the page stops playback through the button itself, so the button's text goes
			// back to Play along with the timer.
			page.VisibleChanged += delegate
			{
				if (!page.Visible && timer.Enabled)
					play.PerformClick();
			};
			row.Controls.AddRange(new Control[] { play, ruler, current, rate, value });
			return page;
		}

		#endregion

		#region Opacity slider

		private Control BuildOpacityPage()
		{
			Panel page = NewPage("Opacity slider (OpacitySlider)",
				"Opens the small dialog that sets the opacity of a window, here of this main window, from 40 to 100 percent; " +
				"each step of the slider applies at once.");
			FlowLayoutPanel row = AddRow(page, false);
			// Reads this form's own Opacity, shown to two decimals: 1.00 before any change.
			Label value = NewLabel("Window opacity: " + Opacity.ToString("0.00"));
			row.Controls.Add(NewButton("Set opacity of this window...", delegate
			{
				// The dialog is given this form and is disposed when it closes. The label and the
				// log then read back whatever opacity it left.
				using (OpacitySlider dialog = new OpacitySlider(this))
					dialog.ShowDialog(this);
				value.Text = "Window opacity: " + Opacity.ToString("0.00");
				Log(value.Text);
			}));
			row.Controls.Add(NewButton("Reset to 100 %", delegate
			{
				Opacity = 1.0;
				value.Text = "Window opacity: " + Opacity.ToString("0.00");
			}));
			row.Controls.Add(value);
			return page;
		}

		#endregion

		#region Dynamic tooltip

		private Control BuildDynamicTooltipPage()
		{
			Panel page = NewPage("Dynamic tooltip (DynamicTooltip)",
				"A borderless window that holds any controls and closes itself once the pointer moves more than the dismiss border " +
				"outside it. Open it, use the button inside, then move the pointer away.");
			FlowLayoutPanel row = AddRow(page, false);
			// The border can be 0 to 200 pixels and starts at 25. It is read each time a tip
			// opens, so a change applies to the next tip only.
			NumericUpDown border = new NumericUpDown();
			border.Minimum = 0;
			border.Maximum = 200;
			border.Value = 25;
			border.Width = 60;
			// open is declared before it is assigned, so its handler can place the tip relative to
			// the button itself.
			Button open = null;
			open = NewButton("Show dynamic tooltip", delegate
			{
				// A new tip is made on each click and no field keeps it. Its FormClosed handler
				// logs when it goes away.
				DynamicTooltip tip = new DynamicTooltip();
				tip.Size = new Size(280, 90);
				tip.DismissBorder = (int)border.Value;
				Panel frame = new Panel();
				frame.Dock = DockStyle.Fill;
				frame.BorderStyle = BorderStyle.FixedSingle;
				Label text = new Label();
				text.Text = "A dynamic tooltip. It stays while the pointer is within " + tip.DismissBorder + " pixels of it.";
				text.Location = new Point(8, 8);
				text.Size = new Size(260, 36);
				Button inside = NewButton("Button in the tip", delegate { Log("Dynamic tooltip: its button was clicked"); });
				inside.Location = new Point(8, 50);
				frame.Controls.Add(text);
				frame.Controls.Add(inside);
				tip.Controls.Add(frame);
				tip.FormClosed += delegate { Log("Dynamic tooltip closed"); };
				// The position is given relative to the button: 2 pixels below its bottom edge, at
				// its left side.
				tip.Show(open, new Point(0, open.Height + 2));
				Log("Dynamic tooltip shown");
			});
			row.Controls.Add(open);
			row.Controls.Add(NewLabel("Dismiss border (pixels):"));
			row.Controls.Add(border);
			return page;
		}

		#endregion

		#region Balloon

		/// <summary>
		/// One balloon for the life of the form. It is made on the first Show and then reused, so
		/// its content label is made only once.
		/// </summary>
		private BalloonForm mBalloon;

		private Control BuildBalloonPage()
		{
			Panel page = NewPage("Balloon (BalloonForm)",
				"A stemmed balloon window whose stem tip points at the target box. Pick the side the stem is on and where along the side " +
				"it grips, then show it. It does not take the focus; hide it with the button or by clicking in it.");
			FlowLayoutPanel row = AddRow(page, false);
			ComboBox side = new ComboBox();
			side.DropDownStyle = ComboBoxStyle.DropDownList;
			// The items are the enum values themselves, so the Show handler reads them back by
			// casting SelectedItem.
			side.Items.AddRange(new object[] { AnchorSides.Top, AnchorSides.Bottom, AnchorSides.Left, AnchorSides.Right });
			side.SelectedIndex = 0;
			ComboBox grip = new ComboBox();
			grip.DropDownStyle = ComboBoxStyle.DropDownList;
			grip.Items.AddRange(new object[] { GripPositions.First, GripPositions.Middle, GripPositions.Last });
			grip.SelectedIndex = 0;
			NumericUpDown radius = new NumericUpDown();
			radius.Minimum = 4;
			radius.Maximum = 30;
			radius.Value = 16;
			radius.Width = 50;

			Label target = new Label();
			target.Text = "Target";
			target.TextAlign = ContentAlignment.MiddleCenter;
			target.BorderStyle = BorderStyle.FixedSingle;
			target.BackColor = Color.LightSteelBlue;
			target.Size = new Size(120, 40);
			// The target sits at a fixed place in the area; only its screen rectangle is used to
			// place the stem.
			target.Location = new Point(300, 150);
			Panel area = new Panel();
			area.Dock = DockStyle.Fill;
			area.Controls.Add(target);
			page.Controls.Add(area);
			area.BringToFront();

			row.Controls.Add(NewButton("Show balloon", delegate
			{
				// Only the first Show builds the balloon and its content. Later clicks only change
				// its side, grip, radius and stem point.
				if (mBalloon == null)
				{
					mBalloon = new BalloonForm();
					Label content = new Label();
					content.Text = "Balloon content: any control. This one is a label; click it to hide the balloon.";
					content.Size = new Size(220, 48);
					content.BackColor = SystemColors.Info;
					content.Click += delegate { mBalloon.Activate(false); Log("Balloon hidden"); };
					mBalloon.Content = content;
				}
				AnchorSides anchor = (AnchorSides)side.SelectedItem;
				mBalloon.AnchorSide = anchor;
				mBalloon.GripPosition = (GripPositions)grip.SelectedItem;
				mBalloon.Radius = (int)radius.Value;
				// The stem tip touches the middle of the target's edge that faces the balloon.
				Rectangle r = target.RectangleToScreen(target.ClientRectangle);
				Point tip;
				// For example, a target at screen point 400, 300 that is 120 by 40, with the stem
				// on Top, gives a tip at 460, 340: the middle of the target's bottom edge.
				switch (anchor)
				{
					case AnchorSides.Top: tip = new Point(r.Left + r.Width / 2, r.Bottom); break;
					case AnchorSides.Bottom: tip = new Point(r.Left + r.Width / 2, r.Top); break;
					case AnchorSides.Left: tip = new Point(r.Right, r.Top + r.Height / 2); break;
					// The default covers Right, the only value left: the tip goes to the middle of
					// the target's left edge.
					default: tip = new Point(r.Left, r.Top + r.Height / 2); break;
				}
				mBalloon.StemPoint = tip;
				mBalloon.Activate(true);
				Log("Balloon shown, stem " + anchor + " / " + mBalloon.GripPosition + " at " + tip.X + ", " + tip.Y);
			}));
			row.Controls.Add(NewButton("Hide balloon", delegate
			{
				if (mBalloon != null)
					mBalloon.Activate(false);
			}));
			row.Controls.Add(NewLabel("Stem side:"));
			row.Controls.Add(side);
			row.Controls.Add(NewLabel("Grip:"));
			row.Controls.Add(grip);
			row.Controls.Add(NewLabel("Radius:"));
			row.Controls.Add(radius);
			// Leaving the page hides the balloon, because it is a window of its own and would
			// otherwise stay on screen over other pages.
			page.VisibleChanged += delegate
			{
				if (!page.Visible && mBalloon != null)
					mBalloon.Activate(false);
			};
			return page;
		}

		#endregion

		#region Bitmap form

		private Control BuildBitmapFormPage()
		{
			Panel page = NewPage("Bitmap form (BitmapForm)",
				"Shows a picture in a small window with Print, Help and Close buttons (Print sends it to the default printer; " +
				"without one, the error is shown in a message box; Help asks the form's owner for help, logged here).");
			FlowLayoutPanel row = AddRow(page, false);
			row.Controls.Add(NewButton("Show bitmap form", delegate
			{
				// The picture and the form are both disposed when the modal dialog returns, so the
				// bitmap only has to live while it is shown.
				using (Bitmap picture = MakePicture())
				using (BitmapForm form = new BitmapForm(picture))
				{
					form.Text = "Bitmap form";
					form.HelpRequested += delegate { Log("Bitmap form: help requested"); };
					form.ShowDialog(this);
				}
				Log("Bitmap form closed");
			}));
			return page;
		}

		/// <summary>
		/// Draws a 420 by 300 landscape into a new bitmap. The caller owns the bitmap.
		/// </summary>
		private static Bitmap MakePicture()
		{
			Bitmap picture = new Bitmap(420, 300);
			using (Graphics g = Graphics.FromImage(picture))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// An angle of 90 degrees runs the gradient from top to bottom, sky blue above and
				// white below.
				using (LinearGradientBrush sky = new LinearGradientBrush(new Rectangle(0, 0, 420, 300), Color.SkyBlue, Color.White, 90.0f))
					g.FillRectangle(sky, 0, 0, 420, 300);
				g.FillEllipse(Brushes.Gold, 300, 30, 70, 70);
				// Shapes drawn later cover earlier ones. The ground strip from y 255 is drawn
				// last, over the bases of both hills, which end at 260.
				g.FillPolygon(Brushes.SeaGreen, new Point[] { new Point(0, 260), new Point(120, 120), new Point(240, 260) });
				g.FillPolygon(Brushes.DarkGreen, new Point[] { new Point(150, 260), new Point(290, 90), new Point(420, 260) });
				g.FillRectangle(Brushes.OliveDrab, 0, 255, 420, 45);
				using (Font font = new Font(FontFamily.GenericSansSerif, 14.0f, FontStyle.Bold))
					g.DrawString("BitmapForm", font, Brushes.Navy, 12, 12);
			}
			return picture;
		}

		#endregion

		#region Password dialog

		private Control BuildPasswordPage()
		{
			Panel page = NewPage("Password dialog (PasswordDialog)",
				"The prompt for a protected file: type a password and press OK or Enter; Cancel or Escape give up. " +
				"Tick \"Second try\" to open it with the wrong-password message.");
			FlowLayoutPanel row = AddRow(page, false);
			CheckBox again = new CheckBox();
			again.Text = "Second try";
			Label result = NewLabel("");
			row.Controls.Add(NewButton("Ask for a password...", delegate
			{
				using (PasswordDialog dialog = new PasswordDialog("Protected file"))
				{
					// When ticked, the dialog opens with the library's wrong-password message
					// instead of its default one.
					if (again.Checked)
						dialog.Message = PasswordDialog.PasswordTryAgainMessage;
					// Only the length of the password is shown, never its text.
					if (dialog.ShowDialog(this) == DialogResult.OK)
						result.Text = "OK: a password of " + dialog.Password.Length + " characters was entered.";
					else
						result.Text = "Cancelled.";
				}
				Log("Password dialog: " + result.Text);
			}));
			row.Controls.Add(again);
			row.Controls.Add(result);
			return page;
		}

		#endregion

		#region Help tips

		private Control BuildHelpTipsPage()
		{
			Panel page = NewPage("Help tips (MetaServe, MetaTip)",
				"Rest the pointer on a button: its text is looked up as a key in help\\metafile.xml and the description shows as a tip " +
				"(\"Apply\" has no entry, so it shows none). Below, look up any key to see the help set as MetaServe gives it.");
			FlowLayoutPanel row = AddRow(page, false);
			// PushButton is a V12Control: its text is its help key, and hovering shows the tip.
			foreach (string key in new string[] { "OK", "Cancel", "Help", "Close", "Print", "Apply" })
			{
				// Each key becomes a PushButton's text, and so its help key. The buttons have no
				// click handlers.
				PushButton button = new PushButton();
				button.Text = key;
				button.Size = new Size(80, 26);
				row.Controls.Add(button);
			}
			FlowLayoutPanel lookup = AddRow(page, false);
			TextBox keyBox = new TextBox();
			keyBox.Text = "Help";
			TreeView tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			page.Controls.Add(tree);
			tree.BringToFront();
			Button look = NewButton("Look up", delegate
			{
				// A new MetaServe is made on each lookup. The tree is refilled from TipsAsTreeNode
				// whether or not SetList found anything.
				MetaServe metaServe = new MetaServe();
				System.Xml.XmlNode helpSet = metaServe.SetList(keyBox.Text);
				tree.Nodes.Clear();
				tree.Nodes.Add(metaServe.TipsAsTreeNode(keyBox.Text));
				tree.ExpandAll();
				// A null help set is reported as the file not being read. Otherwise the log shows
				// the set's key attribute and its description with surrounding spaces trimmed.
				if (helpSet == null)
					Log("Help tips: help\\metafile.xml could not be read");
				else
					Log("Help tips: \"" + keyBox.Text + "\" gives help set \"" + helpSet.Attributes["key"].Value + "\": " +
						helpSet.SelectSingleNode("description").InnerText.Trim());
			});
			lookup.Controls.Add(NewLabel("Key:"));
			lookup.Controls.Add(keyBox);
			lookup.Controls.Add(look);
			return page;
		}

		#endregion
		#region Message box

		/// <summary>
		/// The ID that the "don't show again" choice is stored under. Show and CheckDontShow take
		/// it as it is, and "Ask again" removes a default named from it.
		/// </summary>
		private const string kDontShowID = "ExampleSaveQuestion";

		private Control BuildMessageBoxPage()
		{
			Panel page = NewPage("Message box (V12MessageBox)",
				"The library's message box: standard or own button labels, and a \"don't show again\" box. Once that box is ticked, " +
				"the question is answered without showing until \"Ask again\" clears the stored choice.");
			FlowLayoutPanel row = AddRow(page, false);
			row.Controls.Add(NewButton("Yes / No with \"don't show again\"...", delegate
			{
				DialogResult result = V12MessageBox.Show(this, "Save the changes to the drawing before closing?", "Message box",
					MessageBoxButtons.YesNo, kDontShowID, MessageBoxIcon.Question);
				// The log adds "not shown again" when CheckDontShow reports a stored choice for
				// this ID. Once the choice is stored, later clicks get the answer without the box
				// showing.
				Log("Message box answered " + result + (V12MessageBox.CheckDontShow(kDontShowID) ? " (not shown again)" : ""));
			}));
			row.Controls.Add(NewButton("Own button labels...", delegate
			{
				DialogResult result = V12MessageBox.Show(this, "A file of this name already exists.", "Message box",
					new string[] { "Replace", "Keep both", "Skip" }, 0, 2);
				// Next to the DialogResult, the log shows the name the box reports for the pressed
				// button.
				Log("Message box answered " + result + ", button \"" + V12MessageBox.ClickedButtonName + "\"");
			}));
			row.Controls.Add(NewButton("Ask again", delegate
			{
				// The stored default's name is DontShowAgain_ followed by the ID, here
				// DontShowAgain_ExampleSaveQuestion. With it removed, the next question shows the
				// box again.
				CustomControlDefaults.Manager.RemoveDefault("DontShowThisToMeAgain", typeof(V12MessageBox), "DontShowAgain_" + kDontShowID);
				Log("The stored \"don't show again\" choice is cleared");
			}));
			return page;
		}

		#endregion

		#region Wizard

		private Control BuildWizardPage()
		{
			Panel page = NewPage("Wizard (WizardForm, SimplePathModel)",
				"A three-step wizard: Next checks the step (the name must not be empty), Back returns, the list on the left jumps " +
				"to a step (the steps before it are checked first) and Finish closes it with the values entered.");
			FlowLayoutPanel row = AddRow(page, false);
			row.Controls.Add(NewButton("Run the wizard...", delegate
			{
				// A fresh model and steps are made on each run. The steps keep the order they are
				// added in, and the last step has no input control.
				SimplePathModel model = new SimplePathModel();
				ExampleStep name = new ExampleStep("Name", "Name the new layer.", new TextBox());
				ExampleStep kind = new ExampleStep("Kind", "Pick what the layer holds.", new CheckBox());
				ExampleStep done = new ExampleStep("Done", "Press Finish to make the layer.", null);
				// The inputs start filled, so the name step passes its check without typing. On
				// the check box, Text sets the label that is shown.
				name.Input.Text = "Layer 1";
				kind.Input.Text = "Printable";
				model.Steps.Add(name);
				model.Steps.Add(kind);
				model.Steps.Add(done);
				using (WizardForm wizard = new WizardForm(model))
				{
					wizard.Text = "New layer";
					// ShowWizard blocks until the wizard closes. On OK, the values are read
					// straight from the step inputs, which still exist inside the using block.
					DialogResult result = wizard.ShowWizard(this);
					Log("Wizard closed with " + result + (result == DialogResult.OK ? ": layer \"" + name.Input.Text + "\", printable " +
						((CheckBox)kind.Input).Checked : ""));
				}
			}));
			return page;
		}

		#endregion

		#region List view

		private Control BuildListViewPage()
		{
			Panel page = NewPage("List view (CommonListView, ComboDropDownMenu)",
				"Click an item to select it, Ctrl+click or drag on empty space to select more, arrow keys move the selection. " +
				"F2 (or a second slow click) renames the selected item; a name that is already taken is refused. The menu picks the view " +
				"(one-row views scroll sideways; the button view has a button on each row); its last entry is a command that switches the icon size.");
			FlowLayoutPanel row = AddRow(page, false);
			CommonListView list = new CommonListView();
			list.Dock = DockStyle.Fill;
			list.BackColor = Color.White;
			list.MultiSelect = true;
			list.LabelEdit = true;
			list.ViewModes.Add(new IconTextModeDesc());
			list.ViewModes.Add(new OneColumnIconTextModeDesc());
			list.ViewModes.Add(new MultiColumnIconTextModeDesc());
			list.ViewModes.Add(new IconOnlyModeDesc());
			list.ViewModes.Add(new OneRowIconTextModeDesc());
			list.ViewModes.Add(new IconOnlyOneRowDesc());
			// Seven view modes, added in the order the menu lists them. The last is the button
			// view, whose row buttons log their tooltip text.
			list.ViewModes.Add(new ExampleButtonModeDesc(delegate(object sender, ListViewButtonClickEventArgs e) { Log(e.ButtonInfo.ToolTipText); }));
			// A press on an item's button is taken by the button: it neither selects nor renames the item.
			list.SpecialRegionMouseDown += delegate { };
			list.IconSizes.Add(new Size(32, 32));
			list.IconSizes.Add(new Size(48, 48));
			// Both selections are made after all the modes and sizes are added. Index 0 means the
			// first view mode and icons of 32 by 32.
			list.IconSizes.SelectedIndex = 0;
			list.ViewModes.SelectedIndex = 0;
			// The loop below runs i from 0 to 19: i = 3 gives Furniture and i = 13 gives Furniture
			// 2, both with the same colour.
			string[] names = { "Walls", "Doors", "Windows", "Furniture", "Dimensions", "Text", "Grid", "Plants", "Lights", "Pipes" };
			Color[] colors = { Color.SteelBlue, Color.Peru, Color.SkyBlue, Color.OliveDrab, Color.Crimson, Color.DimGray, Color.Silver, Color.ForestGreen, Color.Gold, Color.Teal };
			// Each name twice, for two floors: more items than one row holds.
			for (int i = 0; i < 2 * names.Length; i++)
				list.Items.Add(new ExampleItem(list, names[i % names.Length] + (i < names.Length ? "" : " 2"), colors[i % names.Length]));
			list.SelectedIndexChanged += delegate
			{
				List<string> selected = new List<string>();
				foreach (ICommonListViewItem item in list.SelectedItems)
					selected.Add(item.ItemName);
				Log("Selected items: " + (selected.Count == 0 ? "none" : string.Join(", ", selected.ToArray())));
			};
			// A new name already used by another item is refused with RenameAction.BackEdit. The
			// comparison is ordinal and case-sensitive, so "walls" differs from "Walls".
			list.ItemRenaming += delegate(CommonListViewRenameEventArgs e)
			{
				// The item being renamed is skipped, so keeping its own name is not counted as a
				// clash.
				foreach (ICommonListViewItem item in list.Items)
					if (item != e.Item && item.ItemName == e.NewName)
					{
						e.RenameAction = RenameAction.BackEdit;
						Log("\"" + e.NewName + "\" is taken; pick another name");
						return;
					}
				Log("Renamed \"" + e.OriginalName + "\" to \"" + e.NewName + "\"");
			};
			// A menu in a combo box: choosing an entry runs it; the separator is skipped and the command
			// entry runs without staying chosen.
			ComboDropDownMenu mode = new ComboDropDownMenu();
			mode.Width = 220;
			mode.MaxDropDownItems = 10;
			for (int i = 0; i < list.ViewModes.Count; i++)
			{
				// index keeps this pass's number, so each Click sets its own view. Menu item i
				// matches ViewModes entry i, because the separator and the command come after
				// them.
				int index = i;
				ComboDropdownMenuItem item = new ComboDropdownMenuItem(list.ViewModes[i].UIName);
				item.Click += delegate
				{
					list.ViewModes.SelectedIndex = index;
					Log("View: " + list.ViewModes[index].UIName);
				};
				mode.CommonItems.Add(item);
			}
			mode.CommonItems.Add(new ComboDropDownMenuSeparatorItem());
			ComboDropDownCommandMenuItem iconSize = new ComboDropDownCommandMenuItem("Switch the icon size");
			// Flips between the two icon sizes: 1 - 0 is 1 and 1 - 1 is 0. This only works because
			// exactly two sizes were added.
			iconSize.Click += delegate { list.IconSizes.SelectedIndex = 1 - list.IconSizes.SelectedIndex; };
			mode.CommonItems.Add(iconSize);
			// The menu starts on its first entry, the view selected above.
			mode.SelectedIndex = 0;
			row.Controls.Add(NewLabel("View:"));
			row.Controls.Add(mode);
			page.Controls.Add(list);
			list.BringToFront();
			return page;
		}

		#endregion

		#region Boxes and buttons

		private Control BuildBoxesPage()
		{
			Panel page = NewPage("Boxes and buttons (SearchTextBox, ResetTextBox, SliderButton, VariationButton, ...)",
				"Type a search: the V12ComboBox lists the layers that start with it. The name box's button empties it. Drag across the " +
				"slider button or type a number and Enter. The bolt turns variation on and off. V12RichTextBox text shows in the RTFTextEntry " +
				"below; the buttons bold it or show it in a CustomMessageBox, the label shows the name in a V12ToolTipWindow. The " +
				"AutoLayoutVScrollBar scrolls rows that do not fit.");
			WidgetPanel widgets = AddWidgets(page);
			string[] layers = { "Walls", "Doors", "Windows", "Furniture", "Dimensions", "Text", "Grid", "Plants" };

			SearchTextBox search = new SearchTextBox();
			search.BackgroundString = "Search layers";
			V12ComboBox found = new V12ComboBox();
			found.DropDownStyle = ComboBoxStyle.DropDownList;
			search.SearchStringChanged += delegate
			{
				// A search string ends with "*": it asks for the names that start with the text.
				string start = search.SearchString.TrimEnd('*');
				// For example, "do*" becomes "do" and matches Doors whatever the case. A lone "*"
				// leaves an empty start, which every layer matches.
				found.Items.Clear();
				foreach (string layer in layers)
					if (layer.StartsWith(start, StringComparison.OrdinalIgnoreCase))
						found.Items.Add(layer);
				// When nothing matches, the list is left empty with no item selected.
				if (found.Items.Count > 0)
					found.SelectedIndex = 0;
				Log("Search \"" + search.SearchString + "\": " + found.Items.Count + " layers");
			};
			// Append puts the controls on one row with these widths: 90, 170 and 170 pixels.
			widgets.Append(new Control[] { NewLabel("Search:"), search, found }, new int[] { 90, 170, 170 });

			ResetTextBox name = new ResetTextBox();
			name.Text = "Layer 1";
			name.TextChanged += delegate { Log("Name: \"" + name.Text + "\""); };
			widgets.Append(new Control[] { NewLabel("Name:"), name }, new int[] { 90, 200 });

			SliderButton slider = new SliderButton();
			slider.Text = "Opacity %";
			slider.Minimum = 0;
			slider.Maximum = 100;
			slider.Value = 50;
			slider.ValueChanged += delegate { Log("Slider button: " + slider.Value); };
			// A single control is given only a width; the rich text box and summary below also get
			// a height.
			widgets.Append(slider, 290);

			VariationButton variation = new VariationButton();
			// One handler serves both events, so a change of state or of value logs the same line.
			// The value is shown only while variation is on.
			EventHandler logVariation = delegate { Log("Variation " + (variation.VariationState ? "on, " + variation.Value + " %" : "off")); };
			variation.VariationStateChanged += logVariation;
			variation.ValueChanged += logVariation;
			widgets.Append(variation, 120);

			V12RichTextBox rich = new V12RichTextBox();
			SummaryPanel summary = new SummaryPanel();
			RTFTextEntry entry = summary.AddRtfText();
			// Copies the rich box's RTF into the entry. It runs on each text change and is called
			// directly by the Bold button.
			EventHandler copy = delegate { entry.RTFText = rich.Rtf; };
			rich.TextChanged += copy;
			widgets.Append(rich, 430, 70);
			widgets.Append(summary, 430, 30);

			Button bold = NewButton("Bold", delegate
			{
				// Toggles bold on the selection. A new font is made from the box's base font,
				// regular if the selection is already bold and bold if not.
				rich.SelectionFont = new Font(rich.Font, rich.SelectionFont.Bold ? FontStyle.Regular : FontStyle.Bold);
				// A change of format raises no TextChanged, so the entry takes the text here.
				copy(rich, EventArgs.Empty);
			});
			Button message = NewButton("Message box", delegate
			{
				using (CustomMessageBox box = new CustomMessageBox())
				{
					box.Caption = "CustomMessageBox";
					box.Message = rich.Text;
					box.ShowDialog(this);
				}
			});
			// A new tip window each time, so that it opens above the main window.
			Label hover = NewLabel("Rest the pointer here");
			// Shared by the two handlers: entering makes and shows a new window, and leaving hides
			// it and disposes it.
			V12ToolTipWindow tip = null;
			hover.MouseEnter += delegate
			{
				tip = new V12ToolTipWindow(hover);
				tip.ToolTip = "Name: " + name.Text;
				// The window is sized to its content's preferred size plus its padding, and placed
				// in screen coordinates just under the label.
				tip.ClientSize = tip.Content.PreferredSize + tip.Padding.Size;
				tip.SetLocation(hover.PointToScreen(new Point(0, hover.Height)));
				tip.ShowFlyout(hover);
			};
			hover.MouseLeave += delegate
			{
				tip.HideFlyout();
				tip.Dispose();
			};
			widgets.Append(new Control[] { bold, message, hover }, new int[] { 90, 120, 170 });
			return page;
		}

		#endregion

		#region Panels and menus

		private Control BuildPanelsPage()
		{
			Panel page = NewPage("Panels and menus (CommonGroupBox, MenuPanel, VisualMenuPanel, ResizablePanel, ...)",
				"The CommonGroupBox's list picks the menu it shows (MenuPanel or VisualMenuPanel) and its button folds it up or opens it; " +
				"click a menu entry to choose it. Drag the right or bottom edge (the blue band) of the ResizablePanel to resize it: the " +
				"RoundRectPanel's border and the V12PictureBox follow.");
			WidgetPanel widgets = AddWidgets(page);

			MenuPanel menu = new MenuPanel();
			menu.Name = "Menu panel";
			foreach (string text in new string[] { "Copy", "Paste", "Delete" })
			{
				// Each handler captures its own entry, so each menu entry logs its own text.
				string entry = text;
				menu.Items.Add(new MenuPanelItem(text, null, delegate { Log("Menu panel: " + entry); }, Keys.None));
			}
			// The visual menu panel takes in its items when it loads; the layout after that shares its height among them.
			VisualMenuPanel visual = new VisualMenuPanel();
			visual.Name = "Visual menu panel";
			visual.Load += delegate { visual.PerformLayout(); };
			foreach (string[] entry in new string[][] { new string[] { "New drawing", "Start from an empty page." },
				new string[] { "Open drawing", "Open a drawing file." }, new string[] { "Recent drawing", "Open the last drawing again." } })
			{
				VisualMenuPanelItem item = new VisualMenuPanelItem();
				item.MenuName = entry[0];
				item.MenuDescription = entry[1];
				item.ItemClick += delegate { Log("Visual menu panel: " + item.MenuName); };
				visual.MenuItems.Add(item);
			}
			CommonGroupBox group = new CommonGroupBox();
			group.Caption = "Menus";
			group.AddPanel(menu);
			group.AddPanel(visual);
			group.SelectedIndexChanged += delegate
			{
				// The log names whichever of the two panels has the lower child index in the group
				// box.
				Log("Group box shows the " + (group.Controls.GetChildIndex(menu) < group.Controls.GetChildIndex(visual) ? menu.Name : visual.Name));
			};
			// In the layout panel the group box keeps the height the panel gives it, so a fold or unfold hands the panel its new height.
			group.HeightChanging += delegate(object sender, CommonGroupBox.HeightChangingEventArgs e)
			{
				group.SizeHintHeight = e.TargetHeight;
				Log("Group box: " + e.HeightChangingReason + " to height " + e.TargetHeight);
			};
			widgets.Append(group, 320, 170);

			ResizablePanel resizable = new ResizablePanel();
			resizable.BackColor = Color.LightSteelBlue;
			resizable.Padding = new Padding(8);
			resizable.BorderWidth = new BorderWidth(8);
			resizable.ResizeCapabilities = ResizeCapabilities.Right | ResizeCapabilities.Bottom;
			resizable.MinimumWidth = 80;
			resizable.MinimumHeight = 60;
			// holder stays null until Append returns below. Until then, size changes are only
			// logged.
			IAutoLayoutControl holder = null;
			// The layout panel holds the panel in a box of the size it was given, so the box takes each new size.
			resizable.SizeChanged += delegate
			{
				// Only a size that differs from the hint is passed on, and only then is the widget
				// panel laid out again.
				if (holder != null && holder.SizeHint != resizable.Size)
				{
					holder.SizeHint = resizable.Size;
					widgets.PerformLayout();
				}
				Log("Resizable panel: " + resizable.Width + " x " + resizable.Height);
			};
			RoundRectPanel frame = new RoundRectPanel(Pens.SteelBlue, 14);
			frame.Dock = DockStyle.Fill;
			frame.Padding = new Padding(5);
			frame.BackColor = SystemColors.Control;
			V12PictureBox picture = new V12PictureBox();
			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.Image = MakePicture();
			frame.Controls.Add(picture);
			resizable.Controls.Add(frame);
			// Append returns the layout box that holds the panel; from now on the SizeChanged
			// handler keeps that box's hint equal to the panel's size.
			holder = widgets.Append(resizable, 420, 240);
			return page;
		}

		#endregion

		#region Palette

		/// <summary>
		/// The older palette while it is open. It is set by Open and cleared by its own Closed
		/// handler, so the next Open builds a new one.
		/// </summary>
		private PaletteForm mOldPalette;

		private Control BuildPalettePage()
		{
			Panel page = NewPage("Palettes (DockPanel, DummyPaletteContent; PaletteForm, Palette)",
				"Opens the library's test palette floating over the window. Drag it by its title onto the left or right edge of the area " +
				"below to dock it there; drag its edges to resize it (not below its minimum size). The two buttons at the right end of the older " +
				"palette's header roll it up (as a double click does) and close it; the tab at its right opens and closes its drawer; Maximize " +
				"grows it to the bottom of the screen and back.");
			FlowLayoutPanel row = AddRow(page, false);
			DockPanel dock = new DockPanel();
			dock.Dock = DockStyle.Fill;
			page.Controls.Add(dock);
			dock.BringToFront();
			row.Controls.Add(NewButton("Open test palette", delegate
			{
				// The test palette is internal to the library, so it is made by its type name.
				Type testPalette = typeof(PaletteContentBase).Assembly.GetType("LANDEFEN.UI.CustomControls.DummyPaletteContent");
				// The true argument lets Activator use a constructor that is not public.
				PaletteContentBase palette = (PaletteContentBase)Activator.CreateInstance(testPalette, true);
				// The location is in screen coordinates: the middle of the dock area's width, 20
				// pixels below its top. A new palette is made on each click.
				palette.StateInfo.Location = dock.PointToScreen(new Point(dock.Width / 2, 20));
				dock.OpenPalette(palette);
				Log("Test palette opened");
			}));
			row.Controls.Add(NewButton("Open older palette", delegate
			{
				// Only the first click, or the first click after a close, builds, places and opens
				// the palette.
				if (mOldPalette == null)
				{
					mOldPalette = NewOldPalette(dock.PointToScreen(new Point(20, 20)));
					mOldPalette.Owner = this;
					mOldPalette.Palette.OpenPalette();
					Log("Older palette opened");
				}
				// Every click brings the palette to the front, whether or not it was just made.
				mOldPalette.Activate();
			}));
			row.Controls.Add(NewButton("Maximize older palette", delegate
			{
				if (mOldPalette == null)
					return;
				// As the program's Maximize action: the content grows down to the bottom of the screen's work area, or back.
				Palette palette = mOldPalette.Palette;
				// For example, content 200 pixels high, a palette bottom at 700 and a work area
				// bottom at 1040 give Maximize 540, which grows the palette by 340 down to the
				// work area's bottom. When the palette is compact, the compact height is used
				// instead.
				if (palette.Maximized)
					palette.RestoreContentHeight();
				else
					palette.Maximize((palette.InCompactState ? palette.CompactContentHeight : palette.ContentHeight) +
						Screen.FromControl(mOldPalette).WorkingArea.Bottom - mOldPalette.Bottom);
				Log("Older palette " + (palette.Maximized ? "maximized: " : "restored: ") + mOldPalette.Width + " x " + mOldPalette.Height);
			}));
			return page;
		}

		/// <summary>
		/// The older floating palette: a list of layers as its content and a drawer of layer options.
		/// </summary>
		private PaletteForm NewOldPalette(Point location)
		{
			// StartPosition is set to Manual so the form opens at the given screen point.
			PaletteForm form = new PaletteForm();
			form.StartPosition = FormStartPosition.Manual;
			form.Location = location;
			form.Palette.Text = "Layers (older palette)";
			ListBox layers = new ListBox();
			layers.Size = new Size(220, 130);
			layers.Items.AddRange(new object[] { "Walls", "Doors", "Windows", "Furniture", "Dimensions", "Text" });
			layers.SelectedIndexChanged += delegate { Log("Older palette: layer " + layers.SelectedItem); };
			form.Contents = layers;
			Panel drawer = new Panel();
			drawer.Size = new Size(130, 100);
			CheckBox visible = new CheckBox();
			visible.Text = "Visible";
			visible.Checked = true;
			visible.Location = new Point(8, 8);
			CheckBox locked = new CheckBox();
			locked.Text = "Locked";
			locked.Location = new Point(8, 36);
			drawer.Controls.Add(visible);
			drawer.Controls.Add(locked);
			// The drawer has two check boxes with no handlers; only its opening and closing are
			// logged.
			form.Palette.DrawerDockedToContents = true;
			form.Palette.DrawerControl = drawer;
			form.Palette.CompactStateChanged += delegate { Log("Older palette " + (form.Palette.RolledUp ? "rolled up" : "rolled down")); };
			form.Palette.DrawerClosedChanged += delegate { Log("Older palette drawer " + (form.Palette.DrawerClosed ? "closed" : "opened")); };
			// Closing clears mOldPalette, so Maximize then does nothing and Open builds a fresh
			// palette.
			form.Closed += delegate { mOldPalette = null; Log("Older palette closed"); };
			return form;
		}

		#endregion
	}
}
