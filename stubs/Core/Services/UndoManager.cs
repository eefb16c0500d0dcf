// Stand-in for the application core (LANDEFEN.CoreApi undo); not part of the product.
using System;
using System.Collections.Generic;

namespace LANDEFEN.CoreApi
{
	/// <summary>
	/// One undoable change. Restore puts the state before the change back, Redo applies the change
	/// again.
	/// </summary>
	public abstract class RestoreObject
	{
		public abstract void Restore();
		public abstract void Redo();
	}

	/// <summary>
	/// Undo and redo. Changes are recorded between Begin and Accept (or Cancel) as restore
	/// objects; transactions nest, and an inner Accept joins its records to the outer one.
	/// </summary>
	public class UndoManager
	{
		private class Entry
		{
			public string Name;
			public List<RestoreObject> Records;

			public Entry(string name, List<RestoreObject> records)
			{
				Name = name;
				Records = records;
			}
		}

		private Stack<List<RestoreObject>> mOpen = new Stack<List<RestoreObject>>();
		private Stack<Entry> mUndo = new Stack<Entry>();
		private Stack<Entry> mRedo = new Stack<Entry>();
		private bool mInUndoOrRedo;

		/// <summary>True while a transaction is open (and no undo or redo is running).</summary>
		public bool IsRecording
		{
			get { return mOpen.Count > 0 && !mInUndoOrRedo; }
		}

		public bool IsInUndoOrRedo
		{
			get { return mInUndoOrRedo; }
		}

		public void Begin()
		{
			mOpen.Push(new List<RestoreObject>());
		}

		/// <summary>Records a change in the innermost open transaction; ignored when not recording.</summary>
		public void Put(RestoreObject record)
		{
			if (IsRecording)
				mOpen.Peek().Add(record);
		}

		/// <summary>
		/// Closes the innermost transaction. The outermost becomes one undo step named name (if it
		/// recorded anything), which clears the redo list.
		/// </summary>
		public void Accept(string name)
		{
			List<RestoreObject> records = mOpen.Pop();
			if (mOpen.Count > 0)
			{
				mOpen.Peek().AddRange(records);
			}
			else if (records.Count > 0)
			{
				mUndo.Push(new Entry(name, records));
				mRedo.Clear();
			}
		}

		/// <summary>Closes the innermost transaction and restores what it recorded.</summary>
		public void Cancel()
		{
			Restore(mOpen.Pop());
		}

		/// <summary>Restores what the innermost transaction recorded so far; it stays open.</summary>
		public void Rollback()
		{
			List<RestoreObject> records = mOpen.Peek();
			Restore(records);
			records.Clear();
		}

		public void Undo()
		{
			if (mUndo.Count == 0)
				return;
			Entry e = mUndo.Pop();
			Restore(e.Records);
			mRedo.Push(e);
		}

		public void Redo()
		{
			if (mRedo.Count == 0)
				return;
			Entry e = mRedo.Pop();
			mInUndoOrRedo = true;
			try
			{
				foreach (RestoreObject r in e.Records)
				{
					r.Redo();
				}
			}
			finally
			{
				mInUndoOrRedo = false;
			}
			mUndo.Push(e);
		}

		private void Restore(List<RestoreObject> records)
		{
			mInUndoOrRedo = true;
			try
			{
				for (int i = records.Count - 1; i >= 0; i--)
				{
					records[i].Restore();
				}
			}
			finally
			{
				mInUndoOrRedo = false;
			}
		}

		[ActionDesc(ID = "Action.UndoManager.Undo", UIName = "Undo", Description = "Undoes the last change",
			CategoryID = "Category.Actions.Edit")]
		private static void UndoAction()
		{
			Core.UndoManager.Undo();
			LANDEFEN.AppApi.App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Invalidate);
		}

		[ActionDesc(ID = "Action.UndoManager.Redo", UIName = "Redo", Description = "Redoes the last undone change",
			CategoryID = "Category.Actions.Edit")]
		private static void RedoAction()
		{
			Core.UndoManager.Redo();
			LANDEFEN.AppApi.App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Invalidate);
		}
	}
}
