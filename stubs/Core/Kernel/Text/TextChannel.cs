// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>
	/// The formatted content of a text object: its paragraphs, plus the caret (EditPosition)
	/// and the selection (SelectStart to SelectEnd) while it is being edited. Moving the caret or
	/// the selection raises EditingEvent; a change made between BeforeChannelChange and
	/// AfterChannelChange is recorded for undo and raises ChannelChangeEvent.
	/// </summary>
	public class TextChannel
	{
		private List<Paragraph> mParagraphs = new List<Paragraph>();
		private TextPosition mEditPosition;
		private TextPosition mSelectStart;
		private TextPosition mSelectEnd;
		private bool mVerticalDirection;
		private bool mAlignCenter;
		private int mEditingEventSuspended;

		public event EventHandler ChannelChangeEvent;
		public event EventHandler EditingEvent;

		public Paragraph this[int index]
		{
			get { return mParagraphs[index]; }
		}

		/// <summary>The number of paragraphs.</summary>
		public int Count
		{
			get { return mParagraphs.Count; }
		}

		public void Add(Paragraph paragraph)
		{
			mParagraphs.Add(paragraph);
		}

		public void RemoveAt(int index)
		{
			mParagraphs.RemoveAt(index);
		}

		public TextPosition EditPosition
		{
			get { return mEditPosition; }
			set
			{
				mEditPosition = value;
				OnEditing();
			}
		}

		public TextPosition SelectStart
		{
			get { return mSelectStart; }
			set
			{
				mSelectStart = value;
				OnEditing();
			}
		}

		public TextPosition SelectEnd
		{
			get { return mSelectEnd; }
			set
			{
				mSelectEnd = value;
				OnEditing();
			}
		}

		/// <summary>
		/// The character whose formatting new typing takes: the one before the caret, or the
		/// first one of the paragraph (its mark when empty) at the paragraph's start.
		/// </summary>
		private Char CaretChar
		{
			get
			{
				Paragraph p = mParagraphs[mEditPosition.ParagraphIndex];
				return p[mEditPosition.CharIndex > 0 ? mEditPosition.CharIndex - 1 : 0];
			}
		}

		public V12Font EditFont
		{
			get { return CaretChar.Font; }
		}

		public TextColor EditColor
		{
			get { return CaretChar.Color; }
		}

		public float EditTracking
		{
			get { return CaretChar.Tracking; }
		}

		public bool VerticalDirection
		{
			get { return mVerticalDirection; }
			set { mVerticalDirection = value; }
		}

		/// <summary>Lays stacked characters out centred on the line.</summary>
		public bool AlignCenter
		{
			get { return mAlignCenter; }
			set { mAlignCenter = value; }
		}

		public void SuspendEditingEvent()
		{
			mEditingEventSuspended++;
		}

		public void ResumeEditingEvent()
		{
			if (mEditingEventSuspended > 0)
				mEditingEventSuspended--;
		}

		/// <summary>Records the content, caret and selection for undo before a change.</summary>
		public void BeforeChannelChange()
		{
			if (Core.UndoManager.IsRecording)
				Core.UndoManager.Put(new ChannelRestore(this));
		}

		/// <summary>Announces a change made since BeforeChannelChange.</summary>
		public void AfterChannelChange()
		{
			if (ChannelChangeEvent != null)
				ChannelChangeEvent(this, EventArgs.Empty);
		}

		private void OnEditing()
		{
			if (mEditingEventSuspended == 0 && EditingEvent != null)
				EditingEvent(this, EventArgs.Empty);
		}

		/// <summary>Swaps the channel's content with the recorded one, so undo and redo alternate.</summary>
		private class ChannelRestore : RestoreObject
		{
			private readonly TextChannel mChannel;
			private List<Paragraph> mParagraphs;
			private TextPosition mEditPosition, mSelectStart, mSelectEnd;
			private bool mAlignCenter;

			public ChannelRestore(TextChannel channel)
			{
				mChannel = channel;
				mParagraphs = channel.mParagraphs.ConvertAll(p => p.Copy());
				mEditPosition = channel.mEditPosition;
				mSelectStart = channel.mSelectStart;
				mSelectEnd = channel.mSelectEnd;
				mAlignCenter = channel.mAlignCenter;
			}

			private void Swap()
			{
				List<Paragraph> paragraphs = mChannel.mParagraphs;
				mChannel.mParagraphs = mParagraphs;
				mParagraphs = paragraphs;
				TextPosition t = mChannel.mEditPosition; mChannel.mEditPosition = mEditPosition; mEditPosition = t;
				t = mChannel.mSelectStart; mChannel.mSelectStart = mSelectStart; mSelectStart = t;
				t = mChannel.mSelectEnd; mChannel.mSelectEnd = mSelectEnd; mSelectEnd = t;
				bool b = mChannel.mAlignCenter; mChannel.mAlignCenter = mAlignCenter; mAlignCenter = b;
				mChannel.AfterChannelChange();
			}

			public override void Restore()
			{
				Swap();
			}

			public override void Redo()
			{
				Swap();
			}
		}
	}
}
