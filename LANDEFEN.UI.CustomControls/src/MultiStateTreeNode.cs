/*
 * Tree node that carries its own check state, a validity flag and the point where it was last
 * drawn, for use inside a MultiStateTreeView. Its level properties sort it into the title row, a
 * root row or a second-level row by reading the owning view's TitleNodeName. Setting CheckState
 * stores the value and copies it into StateImageIndex once the control has a window handle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
	public class MultiStateTreeNode : TreeNode
	{
		#region constructors ---------------------------------------------

		public				MultiStateTreeNode(string text) : base(text) {
			mCheckState		= CheckState.UnChecked;
			mValid			= true;
		}
		
		public				MultiStateTreeNode(string text, CheckState state) : base(text) {
			mCheckState		= state;
			mValid			= true;
		}

		public				MultiStateTreeNode(string text, CheckState state, bool valid) : base(text) {
			mCheckState		= state;
			mValid			= valid;
		}

		#endregion
		// ------------------------------------------------------------------
	

		#region public members -------------------------------------------

		public bool IsTitleNode {
			get {
				// True only for the first root node, and only when the view has a title name set.
				// The cast requires the node to sit in a MultiStateTreeView and throws for any
				// other TreeView type.
				if (TreeView                            != null &&
					((MultiStateTreeView)TreeView).TitleNodeName != null &&
					Level                               == 0    && 
					PrevNode                            == null)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsZeroLevelNode {
			get {
				if (TreeView != null)
				{
					if (((MultiStateTreeView)TreeView).TitleNodeName == null)
					{
						if (Level == 0)
						{
							return true;
						}
						return false;
					}
					else if (Level == 0 && PrevNode != null)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsOneLevelNode {
			get {
				if (TreeView != null && Level == 1)
				{
					return true;
				}
				return false;
			}
		}

		public CheckState CheckState {
			get {
				return mCheckState;
			}
			set {
				// SetState is skipped when the value is unchanged, so assigning the same state
				// leaves StateImageIndex alone.
				if (mCheckState != value)
				{
					SetState(value);
				}
			}
		}

		public bool Valid {
			get {
				return mValid;
			}
			set {
				mValid = value;
			}
		}

		public Point NodeDrawnLocation {
			get {
				return mNodeDrawnLocation;
			}
			set {
				mNodeDrawnLocation = value;
			}
		}

		#endregion
		// ------------------------------------------------------------------

		#region private members ------------------------------------------

		private Point				mNodeDrawnLocation;
		private CheckState			mCheckState;
		private bool				mValid;
			
		private void SetState(CheckState state) {
			mCheckState				= state;
			// Before the view's handle exists only the field changes and the state image index is
			// left as it was.
			if (TreeView != null && TreeView.IsHandleCreated && Handle != IntPtr.Zero)
			{
				StateImageIndex = (int)state;
			}
		}

		#endregion
		// ------------------------------------------------------------------
	}
}
