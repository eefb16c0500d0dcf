// Stand-in for the application core (scene undo records); not part of the product.
using System;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>Puts an undo record for a scene change while the undo manager is recording.</summary>
	internal static class SceneUndo
	{
		/// <summary>Above 0 while a document is being cleared or read; nothing is recorded then.</summary>
		public static int Suspended;

		public static void Record(Action undo, Action redo)
		{
			UndoManager undoManager = Core.UndoManager;
			if (Suspended == 0 && undoManager.IsRecording && !undoManager.IsInUndoOrRedo)
			{
				undoManager.Put(new ActionRestore(undo, redo));
			}
		}

		private class ActionRestore : RestoreObject
		{
			private readonly Action mUndo;
			private readonly Action mRedo;

			public ActionRestore(Action undo, Action redo)
			{
				mUndo = undo;
				mRedo = redo;
			}

			public override void Restore()
			{
				mUndo();
			}

			public override void Redo()
			{
				mRedo();
			}
		}
	}
}
