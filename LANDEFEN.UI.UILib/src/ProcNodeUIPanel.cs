/*
 * Builds a scrollable column of parameter panels for a processing node and, optionally, for the
 * nodes that feed it, with tabs to switch between input branches. Setting ProcNode runs BuildUI.
 * BuildUI walks the graph with TraverseProcNodes into a stack of ProcNodeUI entries, each holding
 * its generated control and its Branch list, and then UpdateUI lays them out through
 * ShowStackInUI, which follows the selected tab into a branch's stack. Dependency notifiers on the
 * node's out sockets report structure changes, which wait for key or mouse release and are
 * coalesced by a 100 ms timer before BuildUI runs again. Selected tab names persist per node type
 * in mSelectedTabs across rebuilds, and ProcNodeForm hosts one panel in a window that closes when
 * the scene file closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Column-style panel that hosts the inner panel mUI and replaces it whenever the node changes
	/// or its structure changes.
	/// </summary>
	public class ProcNodeUIPanel : AutoLayoutPanel
	{
		/// <summary>
		/// When showWholeNetwork is false, traversal never descends into inputs, so only the root
		/// node's own entry is built, with no branches.
		/// </summary>
		public ProcNodeUIPanel(bool showWholeNetwork) : 	base(AutoLayoutPanelStyle.Column)
		{
			mShowWholeNetwork = showWholeNetwork;
		}
		
		public AProcNode ProcNode
		{
			get
			{
				return mProcNode;
			}
			set
			{
				// Assigning the same node again still tears down and rebuilds the whole UI.
				mProcNode = value;
				BuildUI();
				OnProcNodeChanged(new EventArgs());
			}
		}
		
		/// <summary>
		/// Runs after BuildUI, so an override already sees the new mUI.
		/// </summary>
		protected virtual void OnProcNodeChanged(EventArgs e)
		{
		}
	
		/// <summary>
		/// Calling this again once the notifiers are gone does nothing.
		/// </summary>
		private void RemoveNotifier()
		{
			if(mNotifiers != null)
			{
				DisposeNotifiers();
				mNotifiers = null;
			}
		}
		
		private void DisposeNotifiers()
		{
			foreach(DependencyNotifier notifier in mNotifiers)
			{
				notifier.Dispose();
			}
		}
		
		protected override void OnResize(EventArgs e)
		{
			if(mUI != null)
				mUI.Size = ClientSize;
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				RemoveNotifier();
				// Removing a handler that was never added has no effect, so this clears any
				// pending UIDone subscription on the static MessageFilter whether or not one
				// exists.
				MessageFilter.KeyUpEvent -= new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
				MessageFilter.MouseUpEvent -= new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
				// Stopping the pending timer keeps ReInitUI from rebuilding a disposed panel.
				if(msTimer != null)
				{
					msTimer.Dispose();
					msTimer = null;
				}
				mProcNode = null;
			}
			base.Dispose(disposing);
		}
		
		private void BuildUI()
		{
			// Old notifiers go first and new ones are made only after the new stack exists, so
			// NotifyProc is not wired to a half-built UI.
			RemoveNotifier();
			FreezePainting = true;
			Controls.Remove(mUI);
			if(mUI != null)
			{
				// Disposing mUI raises UIDisposedHander, which disposes every ProcNodeUI in
				// mStack, including panels not currently shown in mUI.
				mUI.Dispose();
				mUI = null;
			}
			if(mProcNode == null)
			{
				FreezePainting = false;
				return;
			}
			mUI = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			mUI.Scrollable = true;
			mUI.Disposed += new EventHandler(UIDisposedHander);
			Hashtable alreadySeen = new Hashtable();
			// The stack is filled upstream-first, so the root node's entry is added last and
			// ShowStackInUI reads it from the end.
			ArrayList stack = new ArrayList();
			TraverseProcNodes(mProcNode, alreadySeen, stack, null);
			mStack = stack;
			UpdateUI();
			MakeDependencyNotifiers();
			mUI.Size = ClientSize;
			AddControlLeftRightTop(mUI, mUI.TotalGridHeight);
			FreezePainting = false;
		}
		
		private void MakeDependencyNotifiers()
		{
			mNotifiers = new ArrayList();
			foreach(OutSocket outSock in mProcNode.OutSockets)
			{
				DependencyNotifier notifier = DependencyNotifier.MakeNotifier(outSock, new DependencyCallback(NotifyProc));
				mNotifiers.Add(notifier);
			}
		}
		
		private bool AlreadySeen(EvalNode node, ArrayList list)
		{
			foreach(ProcNodeUI pnui in list)
			{
				if(pnui.ProcNode == node)
				{
					return true;
				}
			}
			return false;
		}
		
		private void TraverseProcNodes(EvalNode node, Hashtable alreadySeen, ArrayList stack, OutSocket outSock)
		{
			// Each node is visited at most once per path, which also stops the walk from looping
			// around a cycle.
			if(alreadySeen[node] != null)
			{
				return;
			}
			alreadySeen[node] = node;
			// The nearest out socket on the path decides which inputs of the next upstream node
			// are shown and which input continues the current stack.
			OutSocket parentOutSock = node as OutSocket;
			if(parentOutSock != null)
			{
				outSock = parentOutSock;
			}
			AProcNode pn = node as AProcNode;
			if(pn != null)
			{
				Control control = UIManager.GenerateUI(null, pn);
				ArrayList ownBranches = new ArrayList();
				ArrayList envelopeBranches = new ArrayList();
				foreach(InSocket inSock in pn.InSockets)
				{
					InSocketDesc inSockDesc = inSock.InSocketDesc;
					// Each input gets its own copy of the visited set, so sibling inputs may reach
					// the same node; only the sets of kept branches are merged back at the end.
					Hashtable childAlreadySeen = (Hashtable)alreadySeen.Clone();
					if(inSockDesc.AutoUI)
					{
						if(outSock == null || (outSock.DependsOnInSocket(inSock)))
						{
							// The out socket's primary input continues the caller's own stack, so
							// its Branch shares that same list rather than a new one.
							if(mShowWholeNetwork && outSock != null && (outSock.OutSocketDesc.PrimaryInSocketID == inSock.ID))
							{
								TraverseProcNodes(inSock, childAlreadySeen, stack, outSock);
								if((stack.Count > 0) || (control != null))
								{
									ownBranches.Add(new Branch(inSock, stack));
									envelopeBranches.Add(childAlreadySeen);
								}
							}
							else
							{
								// Every other input, and every input of the root, where outSock is
								// still null, gets a separate stack and so a separate tab.
								ArrayList branchStack = new ArrayList();
								if(mShowWholeNetwork)
								{
									TraverseProcNodes(inSock, childAlreadySeen, branchStack, outSock);
								}
								if(branchStack.Count > 0)
								{
									// A side branch is kept only if some entry in it has a
									// generated control or further branches, so a chain of nodes
									// with no UI adds no tab.
									bool worthy = false;
									foreach(ProcNodeUI item in branchStack)
									{
										if(item.OrigControl != null || item.Branches.Count > 0)
										{
											worthy = true;
											break;
										}
									}
									if(worthy)
									{
										ownBranches.Add(new Branch(inSock, branchStack));
										envelopeBranches.Add(childAlreadySeen);
									}
								}
							}
						}
					}
				}
				stack.Add(new ProcNodeUI(control, ownBranches, pn));
				foreach(Hashtable ht in envelopeBranches)
				{
					foreach(DictionaryEntry de in ht)
					{
						alreadySeen[de.Key] = de.Value;
					}
				}
				return;
			}
			// Nodes that are not processing nodes add no entry; their sub-elements are walked with
			// the same stack and out socket.
			if(mShowWholeNetwork)
			{
				foreach(EvalNode child in node.SubElements)
				{
					TraverseProcNodes(child, alreadySeen, stack, outSock);
				}
			}
		}
		
		/// <summary>
		/// Only structure changes lead to a rebuild. While a key or mouse button is held, the
		/// rebuild waits for the matching release through UIDone.
		/// </summary>
		private NotificationResult NotifyProc(ref NotificationPackage np)
		{
			if(np.IsStructureChangeMessage)
			{
				if(MessageFilter.IsKeyDown)
				{
					MessageFilter.KeyUpEvent += new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
					return NotificationResult.Success;
				}
				else if(MessageFilter.IsMouseDown)
				{
					MessageFilter.MouseUpEvent += new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
					return NotificationResult.Success;
				}
				
				FireRebuildTimer();
			}
			return NotificationResult.Success;
		}
		
		private void FireRebuildTimer()
		{
			// Invoke runs MakeTimer on the top-level form's thread, and a Windows Forms timer
			// ticks on the thread that created it.
			if(mProcNode != null)
				App.TopLevelForm.Invoke(new MethodInvoker(MakeTimer));
		}

		private void MakeTimer()
		{
			// Restarting the running timer coalesces bursts; for example, messages at 0, 50 and
			// 120 ms give a single rebuild at about 220 ms.
			if(msTimer != null)
			{
				msTimer.Stop();
				msTimer.Start();
				return;
			}
			msTimer = new Timer();
			msTimer.Interval = 100;
			msTimer.Tick += new EventHandler(ReInitUI);
			msTimer.Start();
		}
		
		private void UIDone(object sender, EventArgs e)
		{
			MessageFilter.KeyUpEvent -= new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
			MessageFilter.MouseUpEvent -= new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
			FireRebuildTimer();
		}
		

		/// <summary>
		/// Acts as a one-shot timer that is discarded on its first tick. If input is held again by
		/// then, the wait for release and the 100 ms delay repeat.
		/// </summary>
		private void ReInitUI(object sender, EventArgs e)
		{
			if(msTimer == null)
			{
				return;
			}
			msTimer.Stop();
			msTimer.Dispose();
			msTimer = null;
			if(MessageFilter.IsKeyDown)
			{
				MessageFilter.KeyUpEvent += new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
				return;
			}
			else if(MessageFilter.IsMouseDown)
			{
				MessageFilter.MouseUpEvent += new LANDEFEN.Kernel.V12Interfaces.MessageEventHandler(UIDone);
				return;
			}
			BuildUI();
		}
		
		private void UIDisposedHander(object sender, EventArgs args)
		{
			// ProcNodeUI.Dispose guards against repeats, so entries reached both here and through
			// a Branch are disposed once.
			foreach(ProcNodeUI pnui in mStack)
			{
				pnui.Dispose();
			}
		}
		
		private void ColumnsChangeHandler(object sender, EventArgs args)
		{
			UpdateUI();
		}
		
		/// <summary>
		/// Re-lays out the existing entries without rebuilding them. Clearing mUI.Controls only
		/// detaches controls, which stay owned by their ProcNodeUI entries.
		/// </summary>
		private void UpdateUI()
		{
			FreezePainting = true;
			mUI.Controls.Clear();
			ShowStackInUI(mUI, mStack);
			mUI.PerformLayout();
			FreezePainting = false;
		}
		
		/// <summary>
		/// False for an empty tab set. True only when every tab came from AddCustomTabs, which
		/// means the node has no branch tabs.
		/// </summary>
		private bool AllCustomTabs(TabSwitch ts)
		{
			if(ts.Tabs.Count == 0)
			{
				return false;
			}
			for(int i = 0; i < ts.Tabs.Count; i++)
			{
				if(!(ts.Tabs[i] is CustomTabEntry))
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Starts at the root entry and walks toward upstream entries. The panel shows each entry's
		/// shelf and then its tab switch, and when the selected tab is a side branch the walk jumps
		/// to the end of that branch's stack. The walk stops at the first entry whose selected tab
		/// is a custom tab.
		/// </summary>
		private void ShowStackInUI(AutoLayoutPanel ui, ArrayList stack)
		{
			int si = stack.Count - 1;
			while(si >= 0)
			{
				ProcNodeUI pnui = (ProcNodeUI)stack[si];
				ArrayList branches = pnui.Branches;
				AddTabSwitch(pnui);
				TabSwitch ts = pnui.TabSwitch;
				AutoLayoutPanel alp = (AutoLayoutPanel)pnui.Control;
				bool allCustomTabs = AllCustomTabs(pnui.TabSwitch);
				if(alp != null)
				{
					ui.AddControlLeftRightTop(alp, alp.TotalGridHeight + UIInfo.RollupMargin);
				}
				// An entry with no branches and no custom-only tabs just passes on to the next
				// entry in the same stack.
				if((branches.Count == 0) && (allCustomTabs == false))
				{
					--si;
					continue;
				}
				bool showSelfPanel = true;
				int i = 0;
				// Branch tabs are added before custom tabs, so tab i matches branch i here. If no
				// branch tab is selected, the selected tab is a custom one.
				foreach(Branch branch in branches)
				{
					TabEntry te = ts.Tabs[i++];
					if(te == ts.SelectedTab)
					{
						showSelfPanel = false;
						// The primary branch shares this stack, so selecting it simply continues
						// with the next entry down.
						if(branch.Stack == stack)
						{
							--si;
							break;
						}
						stack = branch.Stack;
						si = stack.Count - 1;
						break;
					}
				}
				// A lone tab gives no choice, so the switch is shown only for two or more tabs.
				if(ts != null && ts.Tabs.Count > 1)
				{
					ts.MarginLeft = 13;
					ui.AddControlLeftRightTop(ts, 30);
				}
				if(showSelfPanel)
				{
					ShowCustomTab(pnui.ProcNode, ui, pnui.TabSwitch.SelectedTab as CustomTabEntry);
					break;
				}
			}
		}
		
		private void ShowCustomTab(AProcNode node, AutoLayoutPanel ui, CustomTabEntry cte)
		{
			AutoLayoutPanel alp = (AutoLayoutPanel)cte.Cont;
			if(alp != null)
			{
				ui.AddControlLeftRightTop(alp, alp.TotalGridHeight + UIInfo.RollupMargin);
			}
		}
		
		/// <summary>
		/// Runs once per entry, guarded by ButtonsAdded, so re-layout after a tab change reuses the
		/// same shelf and tab switch. Control becomes the shelf while OrigControl keeps the
		/// generated control.
		/// </summary>
		private void AddTabSwitch(ProcNodeUI pnui)
		{
			ArrayList branches = pnui.Branches;
			if(pnui.ButtonsAdded == true)
			{
				return;
			}
			AutoLayoutPanel control = (AutoLayoutPanel)pnui.OrigControl;
			ColumnShelfPanel shelf = new ColumnShelfPanel();
			shelf.SuspendLayout();
			shelf.Text = pnui.ProcNode.ClassDesc.Name;
			shelf.UseRollupTitle = true;
			shelf.NumColumns = 2;
			shelf.ColumnWidth = 5;
			shelf.Disposed += new EventHandler(PanelDisposed);
			TabSwitch ts = new TabSwitch();
			ts.Tag = pnui;
			ts.MarginTop = 10;
			pnui.TabSwitch = ts;
			// The tab text is the input socket's name, which is also the key that SetSelectedTab
			// later matches.
			for(int i = 0; i < branches.Count; i++)
			{
				Branch branch = (Branch)branches[i];
				TabEntry te = new TabEntry();
				te.Text = branch.Socket.Name;
				te.Tag = new BranchTag(branch, branches);
				ts.Tabs.Add(te);
			}
			AddCustomTabs(ts, pnui);
			SetSelectedTab(ts, pnui);
			// Subscribed only after the first selection is set, so choosing the initial tab does
			// not trigger a re-layout.
			ts.SelectedTabChanged += new EventHandler(SelectBranchTab);
			// When all tabs are custom, the generated controls are not moved, and the custom tab's
			// panel is shown instead.
			if(control != null && !AllCustomTabs(ts))
			{
				bool firstComp = true;
				if(pnui.Controls == null && control.Controls.Count > 0)
				{
					// The first child is skipped, so the array holds one fewer; a control with 4
					// children yields its last 3. Collecting them first means control.Controls is
					// not changed while it is being enumerated, since adding a child to the shelf
					// removes it from its old parent.
					Control[] envelopeControls = new Control[control.Controls.Count - 1];
					int i = 0;
					foreach(Control child in control.Controls)
					{
						if(firstComp)
						{
							firstComp = false;
							continue;
						}
						envelopeControls[i++] = child;
					}
					pnui.Controls = envelopeControls;
				}
				if(pnui.Controls != null)
				{
					foreach(Control child in pnui.Controls)
					{
						shelf.Controls.Add(child);
						SetOwningPanel(child, shelf);
						
					}
				}
			}
			
			pnui.Control = shelf;
			pnui.ButtonsAdded = true;
			shelf.ResumeLayout();
		}
		
		/// <summary>
		/// Recurses into children until it reaches an IWidget, which takes the panel; an IWidget's
		/// own children are not visited.
		/// </summary>
		private static void SetOwningPanel(Control cont, AutoLayoutPanel panel)
		{
			IWidget iw = cont as IWidget;
			if(iw != null)
			{
				iw.OwningPanel = panel;
			}
			else
			{
				foreach(Control child in cont.Controls)
				{
					SetOwningPanel(child, panel);
				}
			}
		}
		
		private static void PanelDisposed(object sender, EventArgs args)
		{
			ColumnShelfPanel shelf = (ColumnShelfPanel)sender;
			UIManager.HandlerInfo hi = shelf.Tag as UIManager.HandlerInfo;
			if(hi != null)
			{
				hi.mHandler.DestroyUI(hi.mObj, shelf);
				// Clearing Tag keeps a repeated Disposed event from calling DestroyUI twice.
				shelf.Tag = null;
			}
		}
		
		private void SetSelectedTab(TabSwitch ts, ProcNodeUI pnui)
		{
			// The remembered tab is keyed by the node's runtime type name, so all nodes of one
			// type share a selection. It is matched by tab text, and if no tab has that text the
			// default is used.
			object o = mSelectedTabs[pnui.ProcNode.GetType().FullName];
			if(o == null)
			{
				SelectDefaultTab(ts, pnui);
				return;
			}
			string tagName = (string)o;
			for(int i = 0; i < ts.Tabs.Count; i++)
			{
				TabEntry te = ts.Tabs[i];
				if(te.Text == tagName)
				{
					ts.SelectedIndex = i;
					return;
				}
			}
			SelectDefaultTab(ts, pnui);
		}
		
		/// <summary>
		/// For a modifier class, picks the branch of the first modifier out socket's primary input,
		/// or else its first listed input; otherwise index 0. With branch socket IDs "a" and "b"
		/// and primary "b", the index is 1. If the ID is not found, i ends equal to Branches.Count
		/// and the index stays 0.
		/// </summary>
		private void SelectDefaultTab(TabSwitch ts, ProcNodeUI pnui)
		{
			if(pnui.ProcNode == null)
			{
				return;
			}
			string outSockName = null;
			ProcNodeClassDesc pnClsDesc = pnui.ProcNode.ClassDesc as ProcNodeClassDesc;
			ModifierClassDesc modClsDesc = pnClsDesc as ModifierClassDesc;
			if(modClsDesc != null)
			{
				outSockName = modClsDesc.ModifierOutSockets[0];
			}
			else if(pnClsDesc != null)
			{
				outSockName = null;
			}
			int selectedIndex = 0;
			if(outSockName != null)
			{
				OutSocketDesc outSockDesc = pnui.ProcNode.OutSockets[outSockName].OutSocketDesc;
				string id = outSockDesc.PrimaryInSocketID;
				if(id == null && outSockDesc.InSocketIDs != null && outSockDesc.InSocketIDs.Length > 0)
				{
					id = outSockDesc.InSocketIDs[0];
				}
				if(id != null)
				{
					int i = 0;
					foreach(Branch br in pnui.Branches)
					{
						if(br.Socket.ID == id)
						{
							break;
						}
						i++;
					}
					if(i < pnui.Branches.Count)
					{
						selectedIndex = i;
					}
				}
			}
			ts.SelectedIndex = selectedIndex;
			// The choice is stored only when a tab exists at that index.
			if(ts.Tabs.Count > selectedIndex)
			{
				mSelectedTabs[pnui.ProcNode.GetType().FullName] = ts.SelectedTab.Text;
			}
		}
		
		/// <summary>
		/// Walks from the runtime type up its base types, and only the first type with a registered
		/// list is used. Non-static handlers get a fresh instance per node, while static ones are
		/// shared. A handler that returns false from GenerateUI adds no tab, and its panel is
		/// disposed.
		/// </summary>
		private bool AddCustomTabs(TabSwitch ts, ProcNodeUI pnui)
		{
			if(UIManager.CustomTabHandlers == null)
			{
				return false;
			}
			AProcNode node = pnui.ProcNode;
			Type type = node.GetType();
			ArrayList handlers = null;
			for(; type != null; type = type.BaseType)
			{
				handlers = (ArrayList)UIManager.CustomTabHandlers[type.FullName];
				if(handlers != null)
				{
					break;
				}
			}
			if(handlers == null)
			{
				return false;
			}
			foreach(AUIHandler registeredHandler in handlers)
			{
				AUIHandler handler = registeredHandler;
				if(handler.Static == false)
				{
					handler = (AUIHandler)Activator.CreateInstance(registeredHandler.GetType());
				}
				ColumnShelfPanel sp;
				sp = new ColumnShelfPanel(true);
				sp.NumColumns = 2;
				sp.ColumnWidth = 5;
				bool addTab = handler.GenerateUI(node, sp);
				if(addTab)
				{
					CustomTabEntry cte = new CustomTabEntry(handler);
					cte.Text = registeredHandler.TabName;
					cte.ForeColor = UIColorManager.GetColor("SpecialTabTextColor");
					cte.SelectedTabTextColor = UIColorManager.GetColor("SpecialSelectedTabTextColor");
					cte.Tag = pnui.Branches;
					cte.Cont = sp;
					ts.Tabs.Add(cte);
				}
				else
				{
					sp.Dispose();
				}
			}
			return true;
		}
		
		private int GetNumColumns(Control ui)
		{
			return 2;
		}
		
		/// <summary>
		/// Remembers the new tab for this node type and re-lays out the existing entries.
		/// </summary>
		private void SelectBranchTab(object sender, EventArgs args)
		{
			TabSwitch ts = (TabSwitch)sender;
			ProcNodeUI pnui = (ProcNodeUI)ts.Tag;
			mSelectedTabs[pnui.ProcNode.GetType().FullName] = ts.SelectedTab.Text;
			UpdateUI();
		}
		
		private AutoLayoutPanel mUI;
		private Timer msTimer;
		private bool mShowWholeNetwork;
		private AProcNode mProcNode;
		private ArrayList mNotifiers;
		/// <summary>
		/// The root's stack; its last element is mProcNode's own entry.
		/// </summary>
		private ArrayList mStack;
		/// <summary>
		/// Kept across BuildUI calls, so rebuilds keep the user's tab choices.
		/// </summary>
		private Hashtable mSelectedTabs = new Hashtable();
			
		#region Private classes
		
		/// <summary>
		/// Layout entry for one processing node: its controls, its input branches and its tab
		/// switch.
		/// </summary>
		private class ProcNodeUI
		{
			public ProcNodeUI(Control c, ArrayList branches, AProcNode pn)
			{
				mControl = c;
				mOrigControl = c;
				mBranches = branches;
				mProcNode = pn;
			}
			
			public void Dispose()
			{
				// Needed because the primary Branch shares the stack that holds this entry, so
				// disposal can come back here through mBranches.
				if(mDisposed)
				{
					return;
				}
				mDisposed = true;
				if(mControl != null)
				{
					mControl.Dispose();
				}
				if(mOrigControl != null && mOrigControl != mControl)
				{
					mOrigControl.Dispose();
				}
				foreach(Branch b in mBranches)
				{
					b.Dispose();
				}
			}

			public Control Control
			{
				get
				{
					return mControl;
				}
				set
				{
					mControl = value;
				}
			}

			public Control[] Controls
			{
				get
				{
					return mControls;
				}
				set
				{
					mControls = value;
				}
			}

			public Control OrigControl
			{
				get
				{
					return mOrigControl;
				}
			}
			
			public ArrayList Branches
			{
				get
				{
					return mBranches;
				}
			}
			

			public AProcNode ProcNode
			{
				get
				{
					return mProcNode;
				}
			}
			
			public bool ButtonsAdded
			{
				get
				{
					return mButtonsAdded;
				}
				set
				{
					mButtonsAdded = value;
				}
			}
			
			public TabSwitch TabSwitch
			{
				get
				{
					return mTabSwitch;
				}
				set
				{
					mTabSwitch = value;
				}
			}

			private Control mControl;
			private Control mOrigControl;
			private ArrayList mBranches;
			private AProcNode mProcNode;
			private bool mButtonsAdded;
			private Control[] mControls;
			private bool mDisposed;
			private TabSwitch mTabSwitch;
		}
		
		/// <summary>
		/// An input socket and the stack of entries reached through it. For a primary input this is
		/// the parent's own stack list.
		/// </summary>
		private class Branch
		{
			public Branch(InSocket socket, ArrayList stack)
			{
				mSocket = socket;
				mStack = stack;
			}

			public void Dispose()
			{
				if(mDisposed)
				{
					return;
				}
				mDisposed = true;
				foreach(ProcNodeUI child in mStack)
				{
					child.Dispose();
				}
			}

			public ArrayList Stack
			{
				get
				{
					return mStack;
				}
			}
			
			public InSocket Socket
			{
				get
				{
					return mSocket;
				}
			}


			private static Hashtable msActiveFlags = new Hashtable();
			
			private InSocket mSocket;
			private ArrayList mStack;
			private bool mDisposed;
		}
		
		/// <summary>
		/// Tab added by a registered handler; Cont holds the panel that handler filled.
		/// </summary>
		private class CustomTabEntry : TabEntry
		{
			public CustomTabEntry(AUIHandler handler)
			{
				mHandler = handler;
			}

			public Control Cont
			{
				get
				{
					return mCont;
				}
				set
				{
					mCont = value;
				}
			}
			
			public AUIHandler Handler
			{
				get
				{
					return mHandler;
				}
			}
			
			private AUIHandler mHandler;
			private Control mCont;
		}
		
		private class BranchTag
		{
			public BranchTag(Branch active, ArrayList branches)
			{
				mActive = active;
				mBranches = branches;
			}
			
			public ArrayList Branches
			{
				get
				{
					return mBranches;
				}
			}
			
			public Branch Branch
			{
				get
				{
					return mActive;
				}
			}

			private Branch mActive;
			private ArrayList mBranches;
		}
		
		#endregion
	}
	
	/// <summary>
	/// Window showing one ProcNodeUIPanel for a node, titled with the node's name.
	/// </summary>
	public class ProcNodeForm : SmartForm
	{
		private bool mShowWholeNetwork;
		private ProcNodeUIPanel mPanel;
		
		public ProcNodeForm(AProcNode node, bool showWholeNetwork)
		{
			mShowWholeNetwork = showWholeNetwork;
			mPanel = new ProcNodeUIPanel(showWholeNetwork);
			if(node != null)
			{
				Name = node.Name;
				Text = node.Name;
			}
			Owner = App.TopLevelForm;
			mPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			mPanel.Location = new Point(0, 0);
			mPanel.ProcNode = node;
			mPanel.Size = this.ClientSize;
			V12TextBox dummyTextBox = new V12TextBox();
			dummyTextBox.Location = new Point(0, 0);
			dummyTextBox.Size = new Size(1, 1);
			Controls.Add(dummyTextBox);
			Controls.Add(mPanel);
			// Set after the panel is added, so its four-side anchor resizes it with the form.
			this.ClientSize = new Size(UIInfo.ParamPanelWidth, 600);
			
			Core.Scene.SceneEvent += new SceneEventHandler(CloseHandler);
		}
		
		private void CloseHandler(object source, SceneEventArgs e)
		{
			// Closes the window when the scene file is closing.
			if(e.Type == SceneEventArgs.EventType.FILE_CLOSING)
			{
				Close();
			}
		}
		
		public AProcNode ProcNode
		{
			get
			{
				return mPanel.ProcNode;
			}
			set
			{
				mPanel.ProcNode = value;
			}
		}
	}
}
